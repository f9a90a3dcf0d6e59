/*
 * The developer console is exercised two ways. In a booted game, Play's console line opens the
 * canvas and type submits a line; while open it pauses time and input, frees the cursor and
 * focuses the field, and a handled command closes it and restores them. DeveloperConsole is also
 * built directly from fake commands that record their arguments and return a fixed answer, and the
 * real commands are called directly with argument arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The developer console, from the start's scene and through its parsing and commands.
/// </summary>
public class ConsoleTests
{
    /// <summary>
    /// Records each argument array it receives and returns the fixed answer it was built with, so
    /// the test can see which commands ran and where processing stopped.
    /// </summary>
    private class Command : ConsoleInterface
    {
        private readonly bool handles;
        public readonly List<string[]> calls = new List<string[]>();

        public Command(string word, bool handles)
        {
            CommandWord = word;
            this.handles = handles;
        }

        public string CommandWord { get; }

        public bool Process(string[] args)
        {
            calls.Add(args);
            return handles;
        }
    }

    [Fact]
    public void ConsoleOpensRunsACommandAndClosesWithTimeBack()
    {
        Program.Boot(11);
        GameObject crosshair = Assets.Get<GameObject>(Play.Component<PauseGame>(), "crosshair");
        // With the console open, held aim and fire give no player shots.
        Play.Lines("console", "aim on", "fire on");
        Assert.True(Scenes.consoleCanvas.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Play.PlayerShots());
        Assert.True(Play.Component<TMPro.TMP_InputField>().isFocused);
        Assert.False(crosshair.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        // /level 2 loads that level, puts the player on its start, closes the console and clears
        // the field. Shots resume because aim and fire are still held.
        Assert.Contains("Loaded: Level 2", Play.Lines("type /level 2"));
        Assert.Equal("Level 2", Scenes.levelGenerator.levelDefinition.name);
        Assert.Equal(Scenes.levelGenerator.miscMapInformation.levelStart.transform.position, Scenes.player.transform.position);
        Assert.False(Scenes.consoleCanvas.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.PlayerShots() > 0);
        Assert.True(crosshair.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("", Assets.Get<TMPro.TMP_InputField>(Play.Component<DeveloperConsoleBehaviour>(), "inputField").text);

        // Opening and closing the console while paused leaves time at 0, not 1.
        Play.Lines("pause", "console", "console");
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ConsoleParsesPrefixWordAndArgumentsAndStopsAtTheFirstThatHandles()
    {
        var declines = new Command("echo", false);
        var handles = new Command("Echo", true);
        var later = new Command("echo", true);
        var console = new DeveloperConsole("/", new[] { declines, handles, later });
        // A line without the / prefix reaches no command.
        console.ProcessCommand("echo a");
        Assert.Empty(declines.calls);

        // Prefix and word match regardless of case. Arguments split on single spaces, so the
        // double space gives an empty argument. The first command declines and the second handles,
        // so the third is never called.
        console.ProcessCommand("/ECHO a  b");
        Assert.Equal(new[] { "a", "", "b" }, declines.calls[0]);
        Assert.Single(handles.calls);
        Assert.Empty(later.calls);
    }

    [Fact]
    public void LevelCommandTakesNextOrAValidNumberInTheGameScene()
    {
        Program.Boot(12);
        var command = new LevelCommand();
        // No argument or a non-number is rejected. 9 is accepted but leaves Level 1, and 2.7 gives
        // Level 2.
        Assert.False(command.Process(new string[0]));
        Assert.False(command.Process(new[] { "abc" }));
        Assert.True(command.Process(new[] { "9" }));
        Assert.Equal("Level 1", Scenes.levelGenerator.levelDefinition.name);
        Assert.True(command.Process(new[] { "2.7" }));
        Assert.Equal("Level 2", Scenes.levelGenerator.levelDefinition.name);
        // NEXT is accepted in any case and leaves currentMapLevel at 2.
        Assert.True(command.Process(new[] { "NEXT" }));
        Assert.Equal(2, GameManager.instance.currentMapLevel);

        Play.Lines("console", "type /changescene MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Outside the game scene, even a valid number is rejected.
        Assert.False(command.Process(new[] { "1" }));
    }

    [Fact]
    public void ChangeSceneCommandLoadsTheNamedSceneOnly()
    {
        Program.Boot(13);
        var command = new ChangeSceneCommand();
        // No argument or an unknown name such as Credits is rejected. Names match regardless of
        // case, and after the load exactly one GameManager exists.
        Assert.False(command.Process(new string[0]));
        Assert.False(command.Process(new[] { "Credits" }));
        Assert.True(command.Process(new[] { "gamescene" }));
        Play.Lines("wait 0.1");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.True(command.Process(new[] { "MainMenu" }));
        Play.Lines("wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LogAndHelpCommandsLog()
    {
        Program.Boot(14);
        // Each command closes the console, so it is opened again before /help. The log must hold
        // the /log words and every usage line from /help.
        string log = Play.Lines("console", "type /log some words here", "console", "type /help");
        Assert.Contains("some words here", log);
        Assert.Contains("/level <int>", log);
        Assert.Contains("/level next", log);
        Assert.Contains("/changescene <string>", log);
        Assert.Contains("/log <string>", log);
    }
}
