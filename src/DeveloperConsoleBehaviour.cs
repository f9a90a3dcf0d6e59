using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DeveloperConsoleBehaviour : MonoBehaviour
{
    private DeveloperConsole DeveloperConsole
    {
        get
        {
            if (developerConsole != null)
            {
                return developerConsole;
            }

            // Built lazily because Unity fills serialized fields such as prefix after field
            // initializers run; building it in an initializer would capture the unset prefix.
            return developerConsole = new DeveloperConsole(prefix, commands);
        }
    }
    private DeveloperConsole developerConsole;

    private List<ConsoleCommand> commands = new List<ConsoleCommand>
    {
        new ChangeSceneCommand(),
        new LevelCommand(),
        new LogCommand(),
        new HelpCommand()
    };

    [SerializeField] private string prefix = string.Empty;

    [Header("UI")]
    [SerializeField] private GameObject uiCanvas;
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private GameObject crosshair;
    private float pausedTimeScale;
    private PlayerInputController playerInput;

    private static DeveloperConsoleBehaviour instance;

    /// <summary>
    /// gets player input controller
    /// </summary>
    private void Awake()
    {
        playerInput = GetComponentInParent<PlayerInputController>();
    }

    /// <summary>
    /// Closes console if console input from playerinput controller and console ui is already active else if ui is not activated 
    /// and console input trigger, call OpenConsole
    /// </summary>
    private void Update()
    {
        // The first branch wins, so one press either closes or opens the console, never both.
        if(playerInput.consoleInput && uiCanvas.activeSelf)
        {
            CloseConsole();
        }
        else if(playerInput.consoleInput && !uiCanvas.activeSelf)
        {
            OpenConsole();

        }
    }

    /// <summary>
    /// Resumes the game, draws the crosshair, lets the player shoot again and locks the cursor.
    /// </summary>
    private void CloseConsole()
    {
        // Restores the time scale saved on opening, so a game that was already paused stays
        // paused.
        Time.timeScale = pausedTimeScale;
        uiCanvas.SetActive(false);
        FindObjectOfType<PlayerAimingAndShooting>().EnableAimingAndShooting();
        crosshair.SetActive(true);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Activates the developer console and stops the game
    /// </summary>
    private void OpenConsole()
    {
        // Must be saved before timeScale is set to 0, or closing would restore 0.
        pausedTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        uiCanvas.SetActive(true);
        FindObjectOfType<PlayerAimingAndShooting>().DisableAimingAndShooting();
        // Focuses the field so typing goes straight into the console.
        inputField.ActivateInputField();
        crosshair.SetActive(false);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Clears the input field and processs the command with DeveloperConsole
    /// </summary>
    /// <param name="inputValue"></param>
    public void ProcessCommand(string inputValue)
    {
        DeveloperConsole.ProcessCommand(inputValue);
        // The console closes after every submission, whether or not a command ran.
        inputField.text = string.Empty;
        CloseConsole();
    }
}
