// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the kinds of
// lobby, with the protocol's values.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum LobbyType : byte
    {
        Default = 0,
        SqlLobby = 2
    }
}
