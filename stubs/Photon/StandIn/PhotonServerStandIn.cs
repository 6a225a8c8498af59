// Stand-in for the game's server behind the Photon load-balancing protocol (ExitGames.Client.Photon):
// a plain in-process stand-in, NOT the game's server. The stand-in LoadBalancingPeer "connects" to it
// without opening a socket. It answers the load-balancing operations as a master server and game
// server do: authentication (a user id is given when the client has none), joining a lobby (the room
// list follows as a GameList event, and changes as GameListUpdate events), lobby statistics, create
// room, join room, join random room (expected properties among those listed for the lobby, the
// matchmaking mode, room for the expected users; the "no match found" return code when no room fits),
// leave room, and the hand-over from the master server to the game server, whose address is the
// master server's host with port 5056. Rooms live while a client is in them. Each custom operation
// (LoadBalancingPeer.OpCustom) is recorded in CustomOperations and answered with success. Of the
// game's own protocol it answers the two requests that let a client into a match (MatchRequests.cs);
// it sends no other match events of its own: a run hands a client an event with SendEvent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;

namespace ExitGames.Client.Photon.StandIn
{
    public static partial class PhotonServerStandIn
    {
        private const int GameServerPort = 5056;
        private const short OperationNotAllowedInCurrentState = -3;

        private sealed class Connection
        {
            public LoadBalancingPeer Peer;
            public string Address;
            public bool OnGameServer;
            public bool Authenticated;
            public string UserId;
            public bool InLobby;
            public string LobbyName;
            public byte LobbyType;
            public ServerRoom Room;
            public int ActorNr;
            // The game server's record of the player that this connection's init request made, while it is in the room.
            public MatchPlayer Match;
        }

        private sealed class ServerRoom
        {
            public string Name;
            public Hashtable CustomProperties = new Hashtable();
            public byte MaxPlayers;
            public bool IsOpen = true;
            public bool IsVisible = true;
            public string[] PropsListedInLobby = new string[0];
            public string LobbyName;
            public byte LobbyType;
            public readonly List<Connection> Actors = new List<Connection>();
            public int NextActorNr = 1;

            public bool HasSpaceFor(int players)
            {
                return MaxPlayers == 0 || Actors.Count + players <= MaxPlayers;
            }
        }

        private static readonly object s_lock = new object();
        private static readonly Dictionary<LoadBalancingPeer, Connection> s_connections = new Dictionary<LoadBalancingPeer, Connection>();
        private static readonly List<ServerRoom> s_rooms = new List<ServerRoom>();
        private static readonly HashSet<string> s_gameServerAddresses = new HashSet<string>();
        private static readonly Dictionary<string, int> s_serialMatchingTurn = new Dictionary<string, int>();
        /// <summary>
        /// Seeded with zero, so random matching picks rooms in the same order on every run, unlike
        /// a real server, whose choice varies.
        /// </summary>
        private static readonly System.Random s_random = new System.Random(0);

        /// <summary>Every custom operation the clients sent, in order: its code and a copy of its parameters.</summary>
        public static readonly List<(byte Code, Dictionary<byte, object> Parameters)> CustomOperations = new List<(byte Code, Dictionary<byte, object> Parameters)>();

        /// <summary>
        /// Hands every connected client an event, as the game's server would send it. Each client
        /// gets its own copy of the parameters, dispatched to its OnEvent at its next Service().
        /// </summary>
        public static void SendEvent(byte code, Dictionary<byte, object> parameters)
        {
            lock (s_lock)
            {
                foreach (Connection connection in s_connections.Values)
                {
                    SendEventTo(connection, code, CopyParameters(parameters));
                }
            }
        }

        internal static void Connect(LoadBalancingPeer peer, string address)
        {
            lock (s_lock)
            {
                Connection connection = new Connection();
                connection.Peer = peer;
                connection.Address = address;
                connection.OnGameServer = s_gameServerAddresses.Contains(address);
                s_connections[peer] = connection;
            }
            peer.Deliver(StatusCode.Connect);
        }

        internal static void Disconnect(LoadBalancingPeer peer)
        {
            lock (s_lock)
            {
                Connection connection;
                if (s_connections.TryGetValue(peer, out connection))
                {
                    if (connection.Room != null)
                    {
                        LeaveRoom(connection);
                    }
                    s_connections.Remove(peer);
                }
            }
            peer.Deliver(StatusCode.Disconnect);
        }

        internal static void Receive(LoadBalancingPeer peer, byte operationCode, Dictionary<byte, object> parameters, bool custom)
        {
            lock (s_lock)
            {
                Connection connection;
                if (!s_connections.TryGetValue(peer, out connection))
                {
                    return;
                }

                Dictionary<byte, object> copy = CopyParameters(parameters);
                if (custom)
                {
                    CustomOperations.Add((operationCode, copy));
                    Respond(connection, operationCode, ProtocolCodes.Ok, null, null, true);
                    AnswerMatchRequest(connection, operationCode, copy);
                    return;
                }

                if (operationCode != ProtocolCodes.Authenticate && !connection.Authenticated)
                {
                    Respond(connection, operationCode, OperationNotAllowedInCurrentState, "Operation not allowed before authentication.", null);
                    return;
                }

                switch (operationCode)
                {
                    case ProtocolCodes.Authenticate:
                        Authenticate(connection, copy);
                        break;
                    case ProtocolCodes.JoinLobby:
                        if (CheckServer(connection, operationCode, false))
                        {
                            JoinLobby(connection, copy);
                        }
                        break;
                    case ProtocolCodes.GetLobbyStats:
                        if (CheckServer(connection, operationCode, false))
                        {
                            GetLobbyStats(connection);
                        }
                        break;
                    case ProtocolCodes.CreateGame:
                        if (connection.OnGameServer)
                        {
                            CreateGameOnGameServer(connection, copy);
                        }
                        else
                        {
                            CreateGameOnMaster(connection, copy);
                        }
                        break;
                    case ProtocolCodes.JoinGame:
                        if (connection.OnGameServer)
                        {
                            JoinGameOnGameServer(connection, copy);
                        }
                        else
                        {
                            JoinGameOnMaster(connection, copy);
                        }
                        break;
                    case ProtocolCodes.JoinRandomGame:
                        if (CheckServer(connection, operationCode, false))
                        {
                            JoinRandomGame(connection, copy);
                        }
                        break;
                    case ProtocolCodes.Leave:
                        if (CheckServer(connection, operationCode, true))
                        {
                            Leave(connection);
                        }
                        break;
                    default:
                        Respond(connection, operationCode, ProtocolCodes.InvalidOperation, "Unknown operation code " + operationCode + ".", null);
                        break;
                }
            }
        }

        private static bool CheckServer(Connection connection, byte operationCode, bool gameServer)
        {
            if (connection.OnGameServer == gameServer)
            {
                return true;
            }
            Respond(connection, operationCode, ProtocolCodes.InvalidOperation, "Operation " + operationCode + " is not handled by the " + (connection.OnGameServer ? "game" : "master") + " server.", null);
            return false;
        }

        private static void Authenticate(Connection connection, Dictionary<byte, object> parameters)
        {
            Dictionary<byte, object> answer = new Dictionary<byte, object>();
            string userId = GetParameter(parameters, ProtocolCodes.UserId) as string;
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString();
                answer[ProtocolCodes.UserId] = userId;
            }
            connection.UserId = userId;
            connection.Authenticated = true;
            Respond(connection, ProtocolCodes.Authenticate, ProtocolCodes.Ok, null, answer);
        }

        private static void JoinLobby(Connection connection, Dictionary<byte, object> parameters)
        {
            ReadLobby(parameters, out connection.LobbyName, out connection.LobbyType);
            connection.InLobby = true;
            Respond(connection, ProtocolCodes.JoinLobby, ProtocolCodes.Ok, null, null);

            if (connection.LobbyType == (byte)LobbyType.Default)
            {
                Hashtable games = new Hashtable();
                foreach (ServerRoom room in s_rooms)
                {
                    if (room.IsVisible && InLobby(room, connection.LobbyName, connection.LobbyType))
                    {
                        games[room.Name] = LobbyEntry(room);
                    }
                }
                Dictionary<byte, object> eventParameters = new Dictionary<byte, object>();
                eventParameters[ProtocolCodes.GameList] = games;
                SendEventTo(connection, ProtocolCodes.GameListEvent, eventParameters);
            }
        }

        private static void GetLobbyStats(Connection connection)
        {
            List<KeyValuePair<string, byte>> lobbies = new List<KeyValuePair<string, byte>>();
            lobbies.Add(new KeyValuePair<string, byte>(string.Empty, (byte)LobbyType.Default));
            foreach (ServerRoom room in s_rooms)
            {
                AddLobby(lobbies, room.LobbyName, room.LobbyType);
            }
            foreach (Connection other in s_connections.Values)
            {
                if (other.InLobby)
                {
                    AddLobby(lobbies, other.LobbyName, other.LobbyType);
                }
            }

            string[] names = new string[lobbies.Count];
            byte[] types = new byte[lobbies.Count];
            int[] peerCounts = new int[lobbies.Count];
            int[] gameCounts = new int[lobbies.Count];
            for (int i = 0; i < lobbies.Count; i++)
            {
                string name = lobbies[i].Key;
                byte type = lobbies[i].Value;
                names[i] = name;
                types[i] = type;
                peerCounts[i] = s_connections.Values.Count(c => c.InLobby && !c.OnGameServer && c.LobbyName == name && c.LobbyType == type)
                    + s_rooms.Where(r => InLobby(r, name, type)).Sum(r => r.Actors.Count);
                gameCounts[i] = s_rooms.Count(r => InLobby(r, name, type));
            }

            Dictionary<byte, object> answer = new Dictionary<byte, object>();
            answer[ProtocolCodes.LobbyName] = names;
            answer[ProtocolCodes.LobbyType] = types;
            answer[ProtocolCodes.PeerCount] = peerCounts;
            answer[ProtocolCodes.GameCount] = gameCounts;
            Respond(connection, ProtocolCodes.GetLobbyStats, ProtocolCodes.Ok, null, answer);
        }

        private static void AddLobby(List<KeyValuePair<string, byte>> lobbies, string name, byte type)
        {
            if (!lobbies.Any(l => l.Key == name && l.Value == type))
            {
                lobbies.Add(new KeyValuePair<string, byte>(name, type));
            }
        }

        private static void CreateGameOnMaster(Connection connection, Dictionary<byte, object> parameters)
        {
            string roomName = GetParameter(parameters, ProtocolCodes.RoomName) as string;
            if (string.IsNullOrEmpty(roomName))
            {
                roomName = Guid.NewGuid().ToString();
            }
            if (FindRoom(roomName) != null)
            {
                Respond(connection, ProtocolCodes.CreateGame, ProtocolCodes.GameIdAlreadyExists, "A game with the specified id already exist.", null);
                return;
            }
            RespondWithGameServer(connection, ProtocolCodes.CreateGame, roomName);
        }

        private static void JoinGameOnMaster(Connection connection, Dictionary<byte, object> parameters)
        {
            string roomName = GetParameter(parameters, ProtocolCodes.RoomName) as string;
            ServerRoom room = FindRoom(roomName);
            if (CheckCanJoin(connection, ProtocolCodes.JoinGame, room))
            {
                RespondWithGameServer(connection, ProtocolCodes.JoinGame, room.Name);
            }
        }

        private static void JoinRandomGame(Connection connection, Dictionary<byte, object> parameters)
        {
            string lobbyName;
            byte lobbyType;
            ReadLobby(parameters, out lobbyName, out lobbyType);
            Hashtable expected = GetParameter(parameters, ProtocolCodes.GameProperties) as Hashtable ?? new Hashtable();
            object mode = GetParameter(parameters, ProtocolCodes.MatchMakingType);
            MatchmakingMode matchmakingMode = mode == null ? MatchmakingMode.FillRoom : (MatchmakingMode)(byte)mode;
            string[] expectedUsers = GetParameter(parameters, ProtocolCodes.ExpectedUsers) as string[];
            int players = Math.Max(1, expectedUsers == null ? 0 : expectedUsers.Length);

            List<ServerRoom> candidates = new List<ServerRoom>();
            foreach (ServerRoom room in s_rooms)
            {
                if (InLobby(room, lobbyName, lobbyType) && room.IsOpen && room.IsVisible && room.HasSpaceFor(players) && MatchesExpected(room, expected))
                {
                    candidates.Add(room);
                }
            }

            if (candidates.Count == 0)
            {
                Respond(connection, ProtocolCodes.JoinRandomGame, ProtocolCodes.NoRandomMatchFound, "No match found", null);
                return;
            }

            ServerRoom chosen;
            if (matchmakingMode == MatchmakingMode.RandomMatching)
            {
                chosen = candidates[s_random.Next(candidates.Count)];
            }
            else if (matchmakingMode == MatchmakingMode.SerialMatching)
            {
                string key = lobbyName + "/" + lobbyType;
                int turn;
                s_serialMatchingTurn.TryGetValue(key, out turn);
                chosen = candidates[turn % candidates.Count];
                s_serialMatchingTurn[key] = turn + 1;
            }
            else
            {
                chosen = candidates[0];
            }
            RespondWithGameServer(connection, ProtocolCodes.JoinRandomGame, chosen.Name);
        }

        private static bool MatchesExpected(ServerRoom room, Hashtable expected)
        {
            foreach (DictionaryEntry entry in expected)
            {
                if (entry.Key is byte && (byte)entry.Key == ProtocolCodes.MaxPlayers)
                {
                    if (!Equals(room.MaxPlayers, Convert.ToByte(entry.Value)))
                    {
                        return false;
                    }
                    continue;
                }

                string key = entry.Key as string;
                if (key == null || !room.PropsListedInLobby.Contains(key) || !room.CustomProperties.ContainsKey(key) || !Equals(room.CustomProperties[key], entry.Value))
                {
                    return false;
                }
            }
            return true;
        }

        private static void CreateGameOnGameServer(Connection connection, Dictionary<byte, object> parameters)
        {
            string roomName = GetParameter(parameters, ProtocolCodes.RoomName) as string;
            if (string.IsNullOrEmpty(roomName))
            {
                roomName = Guid.NewGuid().ToString();
            }
            if (FindRoom(roomName) != null)
            {
                Respond(connection, ProtocolCodes.CreateGame, ProtocolCodes.GameIdAlreadyExists, "A game with the specified id already exist.", null);
                return;
            }

            ServerRoom room = new ServerRoom();
            room.Name = roomName;
            ReadLobby(parameters, out room.LobbyName, out room.LobbyType);
            Hashtable properties = GetParameter(parameters, ProtocolCodes.GameProperties) as Hashtable;
            if (properties != null)
            {
                foreach (DictionaryEntry entry in properties)
                {
                    if (entry.Key is string)
                    {
                        room.CustomProperties[entry.Key] = entry.Value;
                    }
                }
                if (properties.ContainsKey(ProtocolCodes.MaxPlayers))
                {
                    room.MaxPlayers = Convert.ToByte(properties[ProtocolCodes.MaxPlayers]);
                }
                if (properties.ContainsKey(ProtocolCodes.IsOpen))
                {
                    room.IsOpen = (bool)properties[ProtocolCodes.IsOpen];
                }
                if (properties.ContainsKey(ProtocolCodes.IsVisible))
                {
                    room.IsVisible = (bool)properties[ProtocolCodes.IsVisible];
                }
                if (properties[ProtocolCodes.PropsListedInLobby] is string[])
                {
                    room.PropsListedInLobby = (string[])properties[ProtocolCodes.PropsListedInLobby];
                }
            }
            s_rooms.Add(room);
            EnterRoom(connection, room, ProtocolCodes.CreateGame);
        }

        private static void JoinGameOnGameServer(Connection connection, Dictionary<byte, object> parameters)
        {
            string roomName = GetParameter(parameters, ProtocolCodes.RoomName) as string;
            ServerRoom room = FindRoom(roomName);
            if (CheckCanJoin(connection, ProtocolCodes.JoinGame, room))
            {
                EnterRoom(connection, room, ProtocolCodes.JoinGame);
            }
        }

        private static bool CheckCanJoin(Connection connection, byte operationCode, ServerRoom room)
        {
            if (room == null)
            {
                Respond(connection, operationCode, ProtocolCodes.GameDoesNotExist, "Game does not exist", null);
                return false;
            }
            if (!room.IsOpen)
            {
                Respond(connection, operationCode, ProtocolCodes.GameClosed, "Game closed", null);
                return false;
            }
            if (!room.HasSpaceFor(1))
            {
                Respond(connection, operationCode, ProtocolCodes.GameFull, "Game full", null);
                return false;
            }
            return true;
        }

        private static void EnterRoom(Connection connection, ServerRoom room, byte operationCode)
        {
            if (connection.Room != null)
            {
                LeaveRoom(connection);
            }
            connection.Room = room;
            connection.ActorNr = room.NextActorNr++;
            room.Actors.Add(connection);
            int[] actorList = room.Actors.Select(a => a.ActorNr).ToArray();

            // The join response and Join events carry only actor numbers here, and any player
            // properties a client sends are ignored; a real Photon game server also sends each
            // actor's player properties.
            Dictionary<byte, object> answer = new Dictionary<byte, object>();
            answer[ProtocolCodes.ActorNr] = connection.ActorNr;
            answer[ProtocolCodes.GameProperties] = GameProperties(room);
            answer[ProtocolCodes.ActorList] = actorList;
            Respond(connection, operationCode, ProtocolCodes.Ok, null, answer);

            foreach (Connection actor in room.Actors)
            {
                Dictionary<byte, object> joinEvent = new Dictionary<byte, object>();
                joinEvent[ProtocolCodes.ActorNr] = connection.ActorNr;
                joinEvent[ProtocolCodes.ActorList] = (int[])actorList.Clone();
                SendEventTo(actor, ProtocolCodes.JoinEvent, joinEvent);
            }
            NotifyLobby(room, false);
        }

        private static void Leave(Connection connection)
        {
            if (connection.Room == null)
            {
                Respond(connection, ProtocolCodes.Leave, OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            LeaveRoom(connection);
            Respond(connection, ProtocolCodes.Leave, ProtocolCodes.Ok, null, null);
        }

        private static void LeaveRoom(Connection connection)
        {
            ServerRoom room = connection.Room;
            room.Actors.Remove(connection);
            connection.Room = null;
            connection.Match = null;

            foreach (Connection actor in room.Actors)
            {
                Dictionary<byte, object> leaveEvent = new Dictionary<byte, object>();
                leaveEvent[ProtocolCodes.ActorNr] = connection.ActorNr;
                SendEventTo(actor, ProtocolCodes.LeaveEvent, leaveEvent);
            }

            if (room.Actors.Count == 0)
            {
                s_rooms.Remove(room);
                NotifyLobby(room, true);
            }
            else
            {
                NotifyLobby(room, false);
            }
        }

        /// <summary>
        /// Each change goes at once to each matching lobby member as its own GameListUpdate event,
        /// whereas a real master server collects list changes and sends them at intervals.
        /// </summary>
        private static void NotifyLobby(ServerRoom room, bool removed)
        {
            if (room.LobbyType != (byte)LobbyType.Default)
            {
                return;
            }

            foreach (Connection connection in s_connections.Values)
            {
                if (connection.OnGameServer || !connection.InLobby || !InLobby(room, connection.LobbyName, connection.LobbyType))
                {
                    continue;
                }

                Hashtable entry;
                if (removed || !room.IsVisible)
                {
                    entry = new Hashtable();
                    entry[ProtocolCodes.Removed] = true;
                }
                else
                {
                    entry = LobbyEntry(room);
                }
                Hashtable games = new Hashtable();
                games[room.Name] = entry;
                Dictionary<byte, object> eventParameters = new Dictionary<byte, object>();
                eventParameters[ProtocolCodes.GameList] = games;
                SendEventTo(connection, ProtocolCodes.GameListUpdateEvent, eventParameters);
            }
        }

        private static Hashtable LobbyEntry(ServerRoom room)
        {
            Hashtable entry = new Hashtable();
            entry[ProtocolCodes.MaxPlayers] = room.MaxPlayers;
            entry[ProtocolCodes.IsOpen] = room.IsOpen;
            entry[ProtocolCodes.PlayerCount] = (byte)Math.Min(room.Actors.Count, byte.MaxValue);
            foreach (string key in room.PropsListedInLobby)
            {
                if (room.CustomProperties.ContainsKey(key))
                {
                    entry[key] = Copy(room.CustomProperties[key]);
                }
            }
            return entry;
        }

        private static Hashtable GameProperties(ServerRoom room)
        {
            Hashtable properties = (Hashtable)Copy(room.CustomProperties);
            properties[ProtocolCodes.MaxPlayers] = room.MaxPlayers;
            properties[ProtocolCodes.IsOpen] = room.IsOpen;
            properties[ProtocolCodes.IsVisible] = room.IsVisible;
            properties[ProtocolCodes.PropsListedInLobby] = (string[])room.PropsListedInLobby.Clone();
            return properties;
        }

        private static void RespondWithGameServer(Connection connection, byte operationCode, string roomName)
        {
            string host = connection.Address;
            int colon = host.LastIndexOf(':');
            if (colon >= 0)
            {
                host = host.Substring(0, colon);
            }
            string gameServerAddress = host + ":" + GameServerPort;
            s_gameServerAddresses.Add(gameServerAddress);

            Dictionary<byte, object> answer = new Dictionary<byte, object>();
            answer[ProtocolCodes.RoomName] = roomName;
            answer[ProtocolCodes.Address] = gameServerAddress;
            Respond(connection, operationCode, ProtocolCodes.Ok, null, answer);
        }

        private static ServerRoom FindRoom(string roomName)
        {
            if (roomName == null)
            {
                return null;
            }
            return s_rooms.FirstOrDefault(r => r.Name == roomName);
        }

        private static void ReadLobby(Dictionary<byte, object> parameters, out string lobbyName, out byte lobbyType)
        {
            lobbyName = GetParameter(parameters, ProtocolCodes.LobbyName) as string ?? string.Empty;
            object type = GetParameter(parameters, ProtocolCodes.LobbyType);
            lobbyType = string.IsNullOrEmpty(lobbyName) || type == null ? (byte)LobbyType.Default : Convert.ToByte(type);
        }

        private static bool InLobby(ServerRoom room, string lobbyName, byte lobbyType)
        {
            return room.LobbyName == lobbyName && room.LobbyType == lobbyType;
        }

        private static object GetParameter(Dictionary<byte, object> parameters, byte key)
        {
            object value;
            parameters.TryGetValue(key, out value);
            return value;
        }

        private static void Respond(Connection connection, byte operationCode, short returnCode, string debugMessage, Dictionary<byte, object> parameters, bool custom = false)
        {
            OperationResponse response = new OperationResponse();
            response.OperationCode = operationCode;
            response.ReturnCode = returnCode;
            response.DebugMessage = debugMessage;
            response.Parameters = parameters ?? new Dictionary<byte, object>();
            response.AnswersCustomOperation = custom;
            connection.Peer.Deliver(response);
        }

        private static void SendEventTo(Connection connection, byte code, Dictionary<byte, object> parameters)
        {
            EventData eventData = new EventData();
            eventData.Code = code;
            eventData.Parameters = parameters ?? new Dictionary<byte, object>();
            connection.Peer.Deliver(eventData);
        }

        private static Dictionary<byte, object> CopyParameters(Dictionary<byte, object> parameters)
        {
            return parameters == null ? new Dictionary<byte, object>() : (Dictionary<byte, object>)Copy(parameters);
        }

        /// <summary>Copies what a message carries, as sending it over the wire would: tables, dictionaries and arrays are new.</summary>
        private static object Copy(object value)
        {
            if (value is Hashtable)
            {
                Hashtable copy = new Hashtable();
                foreach (DictionaryEntry entry in (Hashtable)value)
                {
                    copy[entry.Key] = Copy(entry.Value);
                }
                return copy;
            }
            if (value is Dictionary<byte, object>)
            {
                Dictionary<byte, object> copy = new Dictionary<byte, object>();
                foreach (KeyValuePair<byte, object> pair in (Dictionary<byte, object>)value)
                {
                    copy[pair.Key] = Copy(pair.Value);
                }
                return copy;
            }
            if (value != null && value.GetType() == typeof(object[]))
            {
                return ((object[])value).Select(Copy).ToArray();
            }
            if (value is Array)
            {
                return ((Array)value).Clone();
            }
            return value;
        }
    }
}
