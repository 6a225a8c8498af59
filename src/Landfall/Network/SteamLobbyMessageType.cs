namespace Landfall.Network
{
    /// <summary>
    /// First byte of a Steam lobby chat message, telling what the rest of it holds.
    /// </summary>
    public enum SteamLobbyMessageType : byte
    {
        JoinedRoom,
        RequestStart
    }
}
