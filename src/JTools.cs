using UnityEngine;

/// <summary>
/// Chat commands: a chat message starting with '/' is a command, its first word naming it.
/// </summary>
public static class JTools
{
    /// <summary>
    /// Returns whether the text is a command. The game defines no command, so every command is
    /// reported as unknown.
    /// </summary>
    public static bool HandleCommand(string text)
    {
        if (!text.StartsWith("/"))
        {
            return false;
        }
        string command = text.Substring(1).Split(' ')[0];
        Debug.Log("Unknown chat command: " + command);
        return true;
    }
}
