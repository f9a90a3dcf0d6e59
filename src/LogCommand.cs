using UnityEngine;

public class LogCommand : ConsoleCommand
{
    public LogCommand()
    {
        commandWord = "log";
    }
    /// <summary>
    /// Logs any string of input to the console. Useful for debugging and testing.
    /// </summary>
    /// <param name="args"></param> 
    /// <returns></returns>
    public override bool Process(string[] args)
    {
        // The input was split on every space with empty entries kept, so joining restores the
        // typed text.
        Debug.Log(string.Join(" ", args));
        return true;
    }
}
