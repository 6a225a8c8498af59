// Stand-in for the Photon client library (ExitGames.Client.Photon): the transport a peer uses. The
// stand-in's peer talks to the in-process server whatever the value.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0
    }
}
