/*
 * Checks how the level flow, the pause menu and the scene changes alter time scale, cursor state,
 * the loading screen and the level counter. LoadingScreenOpen reads the text from Program.Status
 * rather than any scene object. Each test boots the game, issues typed lines or direct GameManager
 * calls, and then waits in simulated seconds for asynchronous loads to finish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

/// <summary>
/// Level flow, the pause menu, the loading screen and the scenes.
/// </summary>
public class FlowTests
{
    private static bool LoadingScreenOpen() => Program.Status().Contains("loading screen open");

    [Fact]
    public void NextLevelLoadsBehindTheLoadingScreenAndWrapsAround()
    {
        Program.Boot(51);
        // The game is left paused with aim and fire held, so the test can check that NextLevel
        // unpauses it and that firing resumes afterwards.
        Lines("aim on", "fire on", "pause");
        // A tagged body is created here so the cleanup can be shown to remove dead bodies along
        // with enemies and projectiles.
        new GameObject("Body") { tag = "Dead Body" };
        Log(() => GameManager.instance.NextLevel());
        Assert.False(Scenes.pauseCanvas.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(LoadingScreenOpen());
        // The counter rises at once, before the new level has loaded behind the loading screen.
        Assert.Equal(2, GameManager.instance.currentMapLevel);
        Lines("wait 0.3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Dead Body"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));

        Assert.Contains("Loaded: Level 2", Lines("wait 1.5"));
        // After loading, the player is moved onto the new level's start marker. Fire stays held,
        // so shots appear while the screen is still up.
        Assert.Equal(Scenes.levelGenerator.miscMapInformation.levelStart.transform.position, Scenes.player.transform.position);
        Assert.True(PlayerShots() > 0);
        Assert.True(LoadingScreenOpen());
        // The loading screen stays open about 0.5 s past the load message before it closes.
        Lines("wait 0.5");
        Assert.False(LoadingScreenOpen());

        Log(() => GameManager.instance.NextLevel());
        // The counter keeps rising to 3, but the loaded definition is Level 1 again, so level
        // definitions cycle while the counter does not.
        Assert.Contains("Loaded: Level 1", Lines("wait 2"));
        Assert.Equal(3, GameManager.instance.currentMapLevel);
    }

    [Fact]
    public void PauseMenuStopsTheGameAndRetryRebuildsLevelOne()
    {
        Program.Boot(52);
        GameObject crosshair = Assets.Get<GameObject>(Component<PauseGame>(), "crosshair");
        GameObject cameraControls = Assets.Get<GameObject>(Component<PauseGame>(), "cameraControls");
        // Aim and fire given while paused must produce no shots, because the time scale is 0.
        Lines("pause", "aim on", "fire on");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, PlayerShots());
        Assert.False(crosshair.activeSelf || cameraControls.activeSelf);
        Assert.True(Scenes.pauseCanvas.activeSelf && Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Lines("pause");
        Assert.Equal(1, Time.timeScale);
        Assert.True(PlayerShots() > 0 && crosshair.activeSelf && cameraControls.activeSelf);
        Assert.False(Scenes.pauseCanvas.activeSelf || Cursor.visible);
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

        // The console level change and the direct write of 4 move the counter away from 1, which
        // shows that Retry resets both the counter and the level definition.
        Lines("console", "type /level 2");
        GameManager.instance.currentMapLevel = 4;
        Lines("pause", "click Retry");
        Assert.Equal(1, GameManager.instance.currentMapLevel);
        Assert.True(LoadingScreenOpen());
        Assert.Contains("Loaded: Level 1", Lines("wait 2"));
        Assert.Equal("Level 1", Scenes.levelGenerator.levelDefinition.name);
    }

    [Fact]
    public void MainMenuDropsThePersistedObjectsAndPlayStartsANewGame()
    {
        Program.Boot(53);
        Lines("pause", "click MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Null(Component<PlayerCharacter>());
        // Outside the game scene, NextLevel only logs a message and does not load anything.
        Assert.Contains("Not in Game Scene", Log(() => GameManager.instance.NextLevel()));
        Lines("wait 0.1");
        // The persisted GameManager and header objects are gone one short wait after the switch.
        Assert.True(GameManager.instance == null);
        Assert.Null(Component<DestroyAllHeaderObjects>());
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Lines("click Play", "wait 0.1");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // After Play there must be exactly one GameManager, with no duplicate carried over from
        // the earlier game.
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Equal(1, GameManager.instance.currentMapLevel);
        Assert.Equal("Level 1", Scenes.levelGenerator.levelDefinition.name);
    }
}
