namespace Landfall.Network
{
    /// <summary>
    /// What a sent marker message asks of the server.
    /// </summary>
    public enum MarkerAction : byte
    {
        Request,
        Remove
    }
}
