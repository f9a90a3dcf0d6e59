/*
 * Console command "help", which writes usage lines for the level, changescene and log commands to
 * the Unity log and ignores any arguments.
 */
using UnityEngine;

public class HelpCommand : ConsoleCommand
{
    public HelpCommand()
    {
        commandWord = "help";
    }

    /// <summary>
    /// Writes a description of commands to the console
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override bool Process(string[] args)
    {
        Debug.Log("\n/level <int> : brings the user to the indicated map level (must enter a valid level number)");
        Debug.Log("\n/level next : brings the user to the next map level");
        Debug.Log("\n/changescene <string> :  changes the scene to the desired scene (currently only either GameScene or MainMenu)");
        Debug.Log("\n/log <string> : logs a string in the console");
        // Returning true makes the console stop trying other commands with the same word.
        return true;
    }
}
