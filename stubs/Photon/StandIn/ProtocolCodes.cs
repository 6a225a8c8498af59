// Stand-in for the Photon load-balancing protocol (ExitGames.Client.Photon): the operation, event,
// parameter, room-property and return codes that the stand-in client and the stand-in server
// exchange, with the protocol's values. Internal to the stand-in: the game declares its own
// OperationCode, EventCode and ParameterCode.
namespace ExitGames.Client.Photon.StandIn
{
    internal static class ProtocolCodes
    {
        // Operations.
        public const byte Authenticate = 230;
        public const byte JoinLobby = 229;
        public const byte CreateGame = 227;
        public const byte JoinGame = 226;
        public const byte JoinRandomGame = 225;
        public const byte GetLobbyStats = 221;
        public const byte Leave = 254;

        // Events.
        public const byte JoinEvent = 255;
        public const byte LeaveEvent = 254;
        public const byte GameListEvent = 230;
        public const byte GameListUpdateEvent = 229;

        // Parameters.
        public const byte RoomName = 255;
        public const byte ActorNr = 254;
        public const byte ActorList = 252;
        public const byte GameProperties = 248;
        public const byte SqlLobbyFilter = 245;
        public const byte ExpectedUsers = 238;
        public const byte Address = 230;
        public const byte PeerCount = 229;
        public const byte GameCount = 228;
        public const byte UserId = 225;
        public const byte ApplicationId = 224;
        public const byte MatchMakingType = 223;
        public const byte GameList = 222;
        public const byte AppVersion = 220;
        public const byte ClientAuthenticationParams = 216;
        public const byte LobbyName = 213;
        public const byte LobbyType = 212;

        // Room properties with byte keys.
        public const byte MaxPlayers = 255;
        public const byte IsVisible = 254;
        public const byte IsOpen = 253;
        public const byte PlayerCount = 252;
        public const byte Removed = 251;
        public const byte PropsListedInLobby = 250;

        // Return codes.
        public const short Ok = 0;
        public const short InvalidOperation = -2;
        public const short GameIdAlreadyExists = 32766;
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short NoRandomMatchFound = 32760;
        public const short GameDoesNotExist = 32758;
    }
}
