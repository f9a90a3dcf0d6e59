/// <summary>
/// A command the developer console can run: its word, and Process, which returns true when it
/// handled the arguments.
/// </summary>
public interface ConsoleInterface
{
    string CommandWord { get; }

    bool Process(string[] args);
}
