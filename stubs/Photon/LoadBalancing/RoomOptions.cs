// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the options
// of a room to create. MaxPlayers 0 means no limit; only the custom properties named in
// CustomRoomPropertiesForLobby are shown in the lobby and can be matched by OpJoinRandomRoom.
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class RoomOptions
    {
        public byte MaxPlayers { get; set; }

        public Hashtable CustomRoomProperties { get; set; }

        public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
    }
}
