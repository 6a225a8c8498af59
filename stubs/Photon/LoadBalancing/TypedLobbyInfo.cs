// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): a lobby's
// statistics as the master server reports them (players in the lobby and its rooms, rooms).
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class TypedLobbyInfo : TypedLobby
    {
        public int PlayerCount { get; private set; }

        public int RoomCount { get; private set; }

        internal TypedLobbyInfo(string name, LobbyType type, int playerCount, int roomCount) : base(name, type)
        {
            PlayerCount = playerCount;
            RoomCount = roomCount;
        }

        public override string ToString()
        {
            return string.Format("TypedLobbyInfo '{0}'[{1}] rooms: {2} players: {3}", Name, Type, RoomCount, PlayerCount);
        }
    }
}
