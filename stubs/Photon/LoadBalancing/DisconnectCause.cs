// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): why a
// LoadBalancingClient was disconnected. The in-process server never drops a client, so the only
// cause is None (the client left by itself).
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum DisconnectCause
    {
        None
    }
}
