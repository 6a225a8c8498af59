// Stand-in for the game's server behind the Photon load-balancing protocol (ExitGames.Client.Photon):
// a plain in-process stand-in, NOT the game's server. Of the game's own protocol it answers only the
// two requests that let a client into a match, each computed from the request: the init request with
// the HANDSHAKE_INIT event that accepts the player (the room's next free player index, and the group
// of a player from the same Steam lobby or else the next free group), and the world-state request
// with the PLAYER_JOIN event that holds the joiner's own world state in its plainest form (a spawn
// point, no other players, loot or cars, waiting for players). A run may hold the init answers
// (AnswersInitRequests) and hand the client the server's answers itself. The stand-in cannot see the
// game's enums, so the numbers are kept here, each named after the game's value it is.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ExitGames.Client.Photon.StandIn
{
    public static partial class PhotonServerStandIn
    {
        // The init request: operation TABGPhoton.Common.EventCode.Init, with OperationCode.Init under ParameterKey.OpCode.
        private const byte InitRequest = 0;
        private const byte InitOperation = 0;
        // The world-state request: operation 212 with sub-code 218 under key 19.
        private const byte WorldStateRequest = 212;
        private const byte WorldStateSubCode = 218;
        private const byte SubCodeKey = 19;  // ParameterKey.OpCode, ParameterCode.SubOperation
        private const byte SubscribedPlayersKey = 18;
        // TABGPhoton.Common.EventCode.HANDSHAKE_INIT and PLAYER_JOIN.
        private const byte HandshakeInitEvent = 2;
        private const byte PlayerJoinEvent = 3;
        // TABGPhoton.Common.ParameterKey.UserID (the user an event is for) and ParameterKey.Data.
        private const byte TargetUserKey = 14;
        private const byte DataKey = 17;
        // TABGPhoton.Common.ServerResponse.Accepted.
        private const byte Accepted = 0;
        // GameState.WaitingForPlayers.
        private const byte WaitingForPlayers = 0;
        // The room property TABGKeys.GAMEMODE_KEY and GameMode.Deception, whose world state carries a bounty.
        private const string GameModeProperty = "GameMode";
        private const byte DeceptionMode = 4;

        private const float StartHealth = 100f;
        private const float SpawnSpacing = 2f;
        private const float MiddayTimeOfDay = 0.5f;
        private const int StartLives = 1;

        private sealed class MatchPlayer
        {
            public byte Index;
            public byte Group;
            public string Name;
            public string UserId;
            public ulong SteamLobby;
        }

        /// <summary>
        /// While false, init requests go unanswered, as by a game server that is busy: a run then
        /// hands the client the server's answer with SendEvent, or none.
        /// </summary>
        public static bool AnswersInitRequests = true;

        private static void AnswerMatchRequest(Connection connection, byte operationCode, Dictionary<byte, object> parameters)
        {
            if (connection.Room == null)
            {
                return;
            }
            object subCode = GetParameter(parameters, SubCodeKey);
            if (operationCode == InitRequest && subCode is byte && (byte)subCode == InitOperation)
            {
                if (!AnswersInitRequests)
                {
                    return;
                }
                AcceptPlayer(connection, GetParameter(parameters, DataKey) as byte[]);
            }
            else if (operationCode == WorldStateRequest && subCode is byte && (byte)subCode == WorldStateSubCode)
            {
                byte[] subscribed = GetParameter(parameters, SubscribedPlayersKey) as byte[];
                MatchPlayer player = connection.Match;
                if (player != null && subscribed != null && subscribed.Length > 0 && player.Index == subscribed[0])
                {
                    SendWorldState(connection, player);
                }
            }
        }

        /// <summary>Reads the init request as the client writes it and accepts the player into the room.</summary>
        private static void AcceptPlayer(Connection connection, byte[] data)
        {
            if (data == null)
            {
                return;
            }
            MatchPlayer player = new MatchPlayer();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                player.Name = reader.ReadString();
                player.UserId = reader.ReadString();
                reader.ReadString();
                player.SteamLobby = reader.ReadUInt64();
            }
            List<MatchPlayer> inRoom = PlayersIn(connection.Room, connection);
            player.Index = FirstFree(inRoom.Select(p => p.Index));
            MatchPlayer partyMember = inRoom.FirstOrDefault(p => player.SteamLobby != 0 && p.SteamLobby == player.SteamLobby);
            player.Group = partyMember != null ? partyMember.Group : FirstFree(inRoom.Select(p => p.Group));
            connection.Match = player;
            string master = inRoom.Count > 0 ? inRoom[0].UserId : player.UserId;

            MemoryStream payload = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(payload))
            {
                writer.Write(Accepted);
                writer.Write(player.Index);
                writer.Write(player.Group);
                writer.Write(master);
                writer.Write(player.UserId);
            }
            Dictionary<byte, object> eventParameters = new Dictionary<byte, object>();
            eventParameters[TargetUserKey] = player.UserId;
            eventParameters[DataKey] = payload.ToArray();
            foreach (Connection actor in connection.Room.Actors)
            {
                SendEventTo(actor, HandshakeInitEvent, CopyParameters(eventParameters));
            }
        }

        /// <summary>The joiner's own world state: its spawn point in the lobby, full health, nothing else in the world, waiting for players.</summary>
        private static void SendWorldState(Connection connection, MatchPlayer player)
        {
            object gameMode = connection.Room.CustomProperties[GameModeProperty];
            MemoryStream payload = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(payload))
            {
                writer.Write(player.Index);
                writer.Write(player.Group);
                writer.Write(player.Name);
                writer.Write(player.UserId);
                writer.Write(false);
                writer.Write(player.Index * SpawnSpacing);
                writer.Write(0f);
                writer.Write(0f);
                writer.Write(0f);
                writer.Write(false);
                writer.Write(false);
                writer.Write(StartHealth);
                writer.Write(false);
                if (gameMode is byte && (byte)gameMode == DeceptionMode)
                {
                    writer.Write(0);
                }
                writer.Write((byte)0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(MiddayTimeOfDay);
                writer.Write(0f);
                writer.Write(0f);
                writer.Write((byte)0);
                writer.Write(StartLives);
                writer.Write((ushort)0);
                writer.Write(WaitingForPlayers);
            }
            Dictionary<byte, object> eventParameters = new Dictionary<byte, object>();
            eventParameters[TargetUserKey] = player.UserId;
            eventParameters[DataKey] = payload.ToArray();
            SendEventTo(connection, PlayerJoinEvent, eventParameters);
        }

        /// <summary>The accepted players in the room in the order they joined, leaving out the given connection's own earlier record.</summary>
        private static List<MatchPlayer> PlayersIn(ServerRoom room, Connection except)
        {
            return room.Actors.Where(a => a != except && a.Match != null).Select(a => a.Match).ToList();
        }

        private static byte FirstFree(IEnumerable<byte> used)
        {
            HashSet<byte> taken = new HashSet<byte>(used);
            byte free = 0;
            while (taken.Contains(free))
            {
                free++;
            }
            return free;
        }
    }
}
