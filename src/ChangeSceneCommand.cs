using UnityEngine.SceneManagement;

public class ChangeSceneCommand : ConsoleCommand
{
    public ChangeSceneCommand()
    {
        commandWord = "changescene";
    }

    /// <summary>
    /// Changes scene to either main menu or game scene depending on argument
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override bool Process(string[] args)
    {
        // A missing or unknown scene name returns false, which lets the console try any other
        // command with the same word.
        if (args.Length == 0)
        {
            return false;
        }
        if (args[0].Equals("GameScene", System.StringComparison.OrdinalIgnoreCase))
        {
            GameManager.instance.ChangeScene(GameManager.Scene.GameScene);
            return true;
        }
        if (args[0].Equals("MainMenu", System.StringComparison.OrdinalIgnoreCase))
        {
            // MainMenu goes through ReturnToMenu, so the level and player are reset as well as the
            // scene changed.
            GameManager.instance.ReturnToMenu();
            return true;
        }
        return false;
    }
}
