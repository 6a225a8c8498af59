namespace TABGPhoton.Common
{
    /// <summary>
    /// Operation codes. Init to RpcSendMessageToOthers are the game's own operations; the rest
    /// carry Photon's load-balancing operation codes, so their responses can be told apart.
    /// </summary>
    public enum OperationCode : byte
    {
        Init = 0,
        PlayerDied = 1,
        RouteToServer = 2,
        RequestPingServer = 3,
        RpcSendMessageToOthers = 4,
        LOBBY_STATS = 221,
        JOIN_OR_CREATE_ROOM = 224,
        JoinRandomRoom = 225,
        RejoinRoom = 226,
        CreateRoom = 227,
        LeaveLobby = 228,
        CREATE_LOBBY = 229,
        Leave = 254,
        Join = 255
    }
}
