using System.Collections.Generic;
using System.Linq;

public class DeveloperConsole
{
    private readonly string prefix;
    private readonly IEnumerable<ConsoleInterface> commands;

    public DeveloperConsole(string prefix, IEnumerable<ConsoleInterface> commands)
    {
        this.prefix = prefix;
        this.commands = commands;
    }

    /// <summary>
    /// Processes input into command. Everything after first space is added to array of strings
    /// and the rest is processed into a command
    /// </summary>
    /// <param name="inputValue"></param>
    public void ProcessCommand(string inputValue)
    {
        // Input that does not start with the prefix is ignored.
        if (!inputValue.StartsWith(prefix))
        {
            return;
        }

        inputValue = inputValue.Remove(0, prefix.Length);

        // Splits on every single space and keeps empty entries, so a double space gives an empty
        // argument and a space right after the prefix gives an empty command word.
        string[] inputSplit = inputValue.Split(' ');

        string commandInput = inputSplit[0];
        string[] args = inputSplit.Skip(1).ToArray();
        ProcessCommand(commandInput, args);
    }

    /// <summary>
    /// Processes commands with only one argument/word
    /// </summary>
    /// <param name="commandInput"></param>
    /// <param name="args"></param>
    public void ProcessCommand(string commandInput, string[] args)
    {
        // Commands are tried in list order, and the first match that returns true stops the
        // search. If none succeeds, the input is dropped without a message.
        foreach (ConsoleInterface command in commands)
        {
            if (!commandInput.Equals(command.CommandWord, System.StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            if (command.Process(args))
            {
                return;
            }
        }
    }
}
