/*
 * Console command "level": "next" advances through the game manager, and a number sends the level
 * generator to that level only while the game scene is active.
 */
using UnityEngine.SceneManagement;

public class LevelCommand : ConsoleCommand
{
    private LevelGenerator levelGen;

    public LevelCommand()
    {
        commandWord = "level";
    }

    /// <summary>
    /// Changes level if in the game scene.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override bool Process(string[] args)
    {
        if (args.Length == 0)
        {
            return false;
        }
        if(args[0].Equals("next", System.StringComparison.OrdinalIgnoreCase))
        {
            GameManager.instance.NextLevel();
            return true;
        }
        // Parsed as a float and truncated by the cast below, so "3.7" selects level 3.
        if(!float.TryParse(args[0], out float level))
        {
            return false;           
        }
        levelGen = FindObjectOfType<LevelGenerator>();
        if (SceneManager.GetActiveScene().name == GameManager.Scene.GameScene.ToString())
        {
            levelGen.SetLevel((int) level);
            return true;
        }
        // False lets the console try any other command sharing this word.
        return false;
    }
}
