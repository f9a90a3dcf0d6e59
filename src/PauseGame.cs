/*
 * Toggles a pause menu from the player's pause input. Opening freezes time, disables the player's
 * shooting and movement, hides the camera controls and crosshair, and frees the cursor; closing
 * undoes each step. PlayerInputController, PlayerAimingAndShooting and PlayerMovement are found
 * with GetComponent, so they must be on this same object.
 */
using UnityEngine;

using UnityEngine.InputSystem;

public class PauseGame : MonoBehaviour
{
    [SerializeField] GameObject pauseCanvas;
    [SerializeField] GameObject cameraControls;
    [SerializeField] GameObject crosshair;

    private LevelGenerator levelGen;

    private PlayerAimingAndShooting shooting;
    private PlayerMovement movement;

    private bool UIOpen = false;

    float time;

    private PlayerInputController playerInput;

    // Start is called before the first frame update
    void Start()
    {
        playerInput = GetComponent<PlayerInputController>();
        // This value is read once here, so CloseUI restores the time scale as it was at Start.
        time = Time.timeScale;
        levelGen = FindObjectOfType<LevelGenerator>();
        shooting = GetComponent<PlayerAimingAndShooting>();
        movement = GetComponent<PlayerMovement>();
    }

    // Update is called once per frame
    void Update()
    {
        if (playerInput.pauseInput && !UIOpen)
        {
            OpenUI();
        }
        else if (playerInput.pauseInput && UIOpen)
        {
            CloseUI();
        }
    }

    public void OpenUI()
    {
        UIOpen = true;
        Time.timeScale = 0;
        shooting.DisableAimingAndShooting();
        movement.DisableMovement();
        cameraControls.SetActive(false);
        crosshair.SetActive(false);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        pauseCanvas.SetActive(true);
    }
    public void CloseUI()
    {
        UIOpen = false;
        Time.timeScale = time;
        shooting.EnableAimingAndShooting();
        movement.EnableMovement();
        cameraControls.SetActive(true);
        crosshair.SetActive(true);
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        pauseCanvas.SetActive(false);
    }


    public void Retry()
    {
        // Closing first restores the time scale and player controls before the level is rebuilt.
        CloseUI();
        GameManager.instance.currentMapLevel = 1;
        GameManager.instance.ResetLevel();
    }
    public void MainMenu()
    {
        CloseUI();
        GameManager.instance.ReturnToMenu();
    }
}
