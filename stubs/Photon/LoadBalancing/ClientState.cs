// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the states a
// LoadBalancingClient goes through, from the master server to a room on the game server and back.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        PeerCreated,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        Joining,
        Joined,
        Leaving,
        DisconnectingFromGameserver,
        ConnectingToMasterserver,
        Disconnecting,
        Disconnected,
        ConnectedToMaster,
        Authenticating
    }
}
