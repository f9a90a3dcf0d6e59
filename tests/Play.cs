using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Typed lines through the start, as a player gives them.
/// </summary>
public static class Play
{
    /// <summary>
    /// Runs the lines and returns what the game logged meanwhile.
    /// </summary>
    public static string Lines(params string[] lines)
    {
        TextWriter screen = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            foreach (string line in lines)
            {
                Assert.Null(Program.Handle(line));
            }
        }
        finally
        {
            Console.SetOut(screen);
        }
        Assert.Empty(FrameLoop.Errors);
        return log.ToString();
    }

    public static T Component<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
