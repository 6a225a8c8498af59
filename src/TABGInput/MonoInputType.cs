namespace TABGInput
{
    /// <summary>
    /// The kind of device the player's input comes from.
    /// </summary>
    public enum MonoInputType
    {
        MouseAndKeyboard,
        Controller
    }
}
