/// <summary>
/// Chat commands: TABGChat hands it every message before filtering and sends the message on
/// whatever it does. The game defines no command, so it acts on none.
/// </summary>
public static class JTools
{
    public static void HandleCommand(string text)
    {
    }
}
