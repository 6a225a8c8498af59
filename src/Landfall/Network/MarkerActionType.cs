namespace Landfall.Network
{
    /// <summary>
    /// What a received marker message does; Add is followed by position, normal and MarkerType.
    /// </summary>
    public enum MarkerActionType : byte
    {
        Add,
        Remove
    }
}
