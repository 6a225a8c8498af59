// Stand-in for the Photon client library (ExitGames.Client.Photon): the status changes of a peer's
// connection, with the library's values.
namespace ExitGames.Client.Photon
{
    public enum StatusCode
    {
        Connect = 1024,
        Disconnect = 1025,
        TimeoutDisconnect = 1040,
        DisconnectByServerTimeout = 1041,
        DisconnectByServerUserLimit = 1042
    }
}
