/*
 * Base asset for console commands, each selected by its command word and handed arguments.
 */
using UnityEngine;

public abstract class ConsoleCommand : ScriptableObject, ConsoleInterface
{
    [SerializeField] protected string commandWord = string.Empty;
    public string CommandWord => commandWord;

    public abstract bool Process(string[] args);
}
