// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): which kind of
// server a LoadBalancingClient is (or was last) connected to.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ServerConnection
    {
        MasterServer,
        GameServer
    }
}
