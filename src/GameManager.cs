using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DorsaFen.Audio;

/// <summary>
/// Controls most functionality of game including buffs, level progression, scene changing, entering game scene, etc
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Scenes. Order must match order in build
    /// </summary>
    public enum Scene { MainMenu, Lobby, GameScene, Credits }
    /// <summary>
    /// FindGameSceneObjects writes index 0, so this list needs at least one entry before the game
    /// scene is active.
    /// </summary>
    public List<GameObject> Players;

    [Header("Experience")]
    public uint currentLevel;
    public uint starterExperience;
    public uint experienceCounter;

    [Header("Settings")]
    public float loadingTime;

    [Header("Modifiers")]
    public List<Buff> allBuffs = new List<Buff>();

    [SerializeField] private AudioEvent oneEnemyLeftSFX;
    
    public GameEvents events;

    /// <summary>
    /// Advanced by NextLevel; ReturnToMenu resets currentLevel, not this counter.
    /// </summary>
    public int currentMapLevel = 1;

    private PlayerAimingAndShooting shootingControls;
    private LevelGenerator levelGenerator;
    private LoadingScreen loadingScreen;

    /// <summary>
    /// Unity event that gets called when the player reaches a new level
    /// </summary>
    [System.Serializable]
    public struct GameEvents
    {
        public UnityEngine.Events.UnityEvent OnLevelUp;
    }

    // Game manager is a singleton, lasts through duration of game. Contains a list of game objects that will be persistent throughout game
    public static GameManager instance;

    private void Awake()
    {
        MakeSingleton();
    }
    /// <summary>
    /// checks if instance variable current exists. If so, then destroys game object ( a canvas that enabled persistent console, name is Console in Editor)
    /// Otherwise, instance is assigned to be this instance and duplicates are destroyed with make singleton pattern
    /// Can't swap order since base.game obj might be destroyed.
    /// </summary>
    private void MakeSingleton()
    {                
        // The first manager is kept. Any later copy, such as one in a scene loaded again, destroys
        // its own object.
        if (instance != null)
        {
            Destroy(gameObject);
            Debug.LogWarning("Duplicate Game Manager");
            return;
        }
        else
        {
            instance = this;
        }
        // Only the kept instance reaches this line, so it is the only one that survives scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }
    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Start()
    {
        // Makes sure time is running when the manager first starts.
        Time.timeScale = 1f;
        ResetBuffs();
    }
    /// <summary>
    /// Ensures mouse is usable in main menu, also finds game scene objects to move a player to their starting spot.
    /// </summary>
    private void Update()
    {
        // Applied every frame, so anything that locks the cursor in the menu is overridden.
        if (SceneManager.GetActiveScene().name == Scene.MainMenu.ToString())
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        if(SceneManager.GetActiveScene().name == Scene.GameScene.ToString())
        {
            // Unity reports destroyed objects as null after a scene load, so references are looked
            // up again whenever the game scene is active and one is missing.
            if(levelGenerator == null || loadingScreen == null)
            {
                FindGameSceneObjects();
            }            
        }
    }
    /// <summary>
    /// sets level back to 1, searches for the player object and destroys it, changes scene to main menu and enables mouse usage
    /// </summary>
    public void ReturnToMenu()
    {
        currentLevel = 1;
        if (Players != null)
        {
            Destroy(FindObjectOfType<PlayerCharacter>().gameObject);
        }
        ChangeScene(Scene.MainMenu);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// increments the current level, calls the loading screen, generate next level, and move the player to their initial
    /// position in the next level
    /// </summary>
    public void NextLevel()
    {
        if (SceneManager.GetActiveScene().name == Scene.GameScene.ToString())
        {
            // Order: the pause UI is closed and leftovers destroyed before the new map is built.
            // The counter rises at once, even though the map is created only after the delay.
            FindObjectOfType<PauseGame>().CloseUI();
            DestroyUnwantedObjects();
            // The coroutine runs up to its first yield right here, so aiming is disabled before
            // the loading screen shows.
            StartCoroutine(GenerateLevel());
            loadingScreen.PresentLoadingScreen();
            currentMapLevel++;
            
        }
        else
        {
            Debug.LogWarning("Not in Game Scene");
        }
    }

    /// <summary>
    /// called when the player dies; currently does nothing
    /// </summary>
    public void OnPlayerDeath()
    {
        
    }

    /// <summary>
    /// changes the scene to that scene. uses enum
    /// </summary>
    /// <param name="scene"></param>
    public void ChangeScene(Scene scene)
    {
        // Loads by enum name, so every build scene name must match its enum member exactly.
        SceneManager.LoadScene(scene.ToString());
    }

    /// <summary>
    /// Finds game scene objects: level generator and loading screen
    /// </summary>
    private void FindGameSceneObjects()
    {
        levelGenerator = FindObjectOfType<LevelGenerator>();
        loadingScreen = FindObjectOfType<LoadingScreen>();
        // Overwrites entry 0 with the player found in the loaded scene, and needs a
        // PlayerCharacter to be present.
        Players[0] = FindObjectOfType<PlayerCharacter>().gameObject;
        shootingControls = Players[0].GetComponent<PlayerAimingAndShooting>();
    }

    /// <summary>
    /// destroys of enemies, dead bodies and projectiles for the respective tags
    /// </summary>
    private void DestroyUnwantedObjects()
    {
        // FindGameObjectsWithTag throws if a tag is not defined in the project, so all three tags
        // must exist.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach(GameObject enemy in enemies)
        {
            Destroy(enemy);
        }

        GameObject[] bodies = GameObject.FindGameObjectsWithTag("Dead Body");
        foreach(GameObject body in bodies)
        {
            Destroy(body);
        }

        GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Projectile");
        foreach (GameObject projectile in projectiles)
        {
            Destroy(projectile);
        }
    }

    /// <summary>
    ///  disables player aiming + shooting, waits a set amount of time, then calls the method to actually generate the new level
    ///  and re-enables player functionality
    /// </summary>
    private IEnumerator GenerateLevel()
    {
        shootingControls.DisableAimingAndShooting();
        // Uses real time so a zero timeScale cannot stall it. The map is built 0.5 s before
        // loadingTime ends: loadingTime 2 gives 1.5 s. Values below 0.5 build it at once.
        yield return new WaitForSecondsRealtime(loadingTime - 0.5f);
        levelGenerator.CreateNewMap();
        FindObjectOfType<MovePlayerOnAwake>().Move();
        shootingControls.EnableAimingAndShooting();
    }

    /// <summary>
    /// same as GenerateLevel, but resets the current level instead of generating a new one
    /// </summary>
    public IEnumerator Reset()
    {
        shootingControls.DisableAimingAndShooting();
        yield return new WaitForSecondsRealtime(loadingTime - 0.5f);
        levelGenerator.ResetLevel();
        FindObjectOfType<MovePlayerOnAwake>().Move();
        shootingControls.EnableAimingAndShooting();
    }

    /// <summary>
    /// loading screen, call reset function
    /// </summary>
    public void ResetLevel()
    {
        // Same sequence as NextLevel, except the current map is rebuilt and the level counter does
        // not change.
        if (SceneManager.GetActiveScene().name == Scene.GameScene.ToString())
        {
            DestroyUnwantedObjects();
            StartCoroutine(Reset());
            loadingScreen.PresentLoadingScreen();

        }
        else
        {
            Debug.LogWarning("Not in Game Scene");
        }
    }

    /// <summary>
    /// sets every buff back to inactive
    /// </summary>
    public void ResetBuffs()
    {
        for (int i = 0; i < allBuffs.Count; i++)
        {
            // Buff assets keep their runtime state across scene loads, so every buff is cleared
            // when the manager starts.
            allBuffs[i].active = false;
        }
    }

    /// <summary>
    /// whenever an enemy dies, check how many are left and plays a SFX if there is only one enemy left in the level
    /// </summary>
    public void EnemyDied()
    {
        // The count is treated as still including the enemy that just died: 2 children means one
        // survivor, and 1 or fewer clears the level.
        int enemyLeft = levelGenerator.miscMapInformation.enemyParent.transform.childCount;
        if (enemyLeft == 2)
        {
            Debug.Log("One Enemy Remains");
            oneEnemyLeftSFX.PostWwiseEvent(gameObject);
        }
        else if (enemyLeft <= 1)
        {
            Debug.Log("Level Cleared");
            NextLevel();
        }
    }
}
