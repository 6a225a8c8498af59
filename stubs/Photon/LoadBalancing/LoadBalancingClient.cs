// Stand-in for the Photon LoadBalancing client (ExitGames.Client.Photon.LoadBalancing): the client of
// the load-balancing protocol, talking through its peer to the in-process stand-in server
// (ExitGames.Client.Photon.StandIn.PhotonServerStandIn); no socket is opened. It goes through the
// states of the real client: Connect() reaches the master server and authenticates (the server gives
// a user id when none is set), joins the default lobby (the room list arrives as events) and then
// asks for the lobby statistics. Creating or joining a room asks the master server for the room's
// game server, disconnects from the master server, connects and authenticates to the game server and
// creates or joins the room there (CurrentRoom is set only then). Leaving the room goes back to the
// master server. Every response, event and status change is dispatched at Service() to the virtual
// OnOperationResponse, OnEvent and OnStatusChanged, which do this bookkeeping.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.StandIn;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingClient
    {
        private enum JoinType
        {
            CreateRoom,
            JoinRoom,
            JoinRandomRoom
        }

        private JoinType m_lastJoinType;
        private string m_enterRoomName;
        private RoomOptions m_enterRoomOptions;
        private TypedLobby m_enterRoomLobby;
        private string m_authenticationTicket;

        public LoadBalancingClient(ConnectionProtocol protocol)
        {
            loadBalancingPeer = new LoadBalancingPeer(this, protocol);
            State = ClientState.PeerCreated;
            Server = ServerConnection.MasterServer;
            RoomInfoList = new Dictionary<string, RoomInfo>();
            LobbyStatistics = new List<TypedLobbyInfo>();
        }

        public LoadBalancingPeer loadBalancingPeer { get; private set; }

        public string AppId { get; set; }

        public string AppVersion { get; set; }

        public string MasterServerAddress { get; set; }

        /// <summary>The address of the game server the master server sent this client to.</summary>
        public string GameServerAddress { get; private set; }

        /// <summary>Set by the game or, when empty, given by the server at authentication.</summary>
        public string UserId { get; set; }

        public ClientState State { get; private set; }

        public ServerConnection Server { get; private set; }

        public DisconnectCause DisconnectedCause { get; private set; }

        /// <summary>The room on the game server; null until the game server has answered the create or join.</summary>
        public Room CurrentRoom { get; private set; }

        /// <summary>The rooms of the current lobby, by name, from the room-list events.</summary>
        public Dictionary<string, RoomInfo> RoomInfoList { get; set; }

        public List<TypedLobbyInfo> LobbyStatistics { get; private set; }

        /// <summary>
        /// Connects to the master server. The fourth argument goes to the server as the
        /// authentication value. False when the peer is not disconnected or the address is empty.
        /// </summary>
        public virtual bool Connect(string masterServerAddress, string appId, string appVersion, string ticket)
        {
            if (!loadBalancingPeer.IsDisconnected)
            {
                DebugReturn(DebugLevel.WARNING, "Connect() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
                return false;
            }

            MasterServerAddress = masterServerAddress;
            AppId = appId;
            AppVersion = appVersion;
            m_authenticationTicket = ticket;
            DisconnectedCause = DisconnectCause.None;
            CurrentRoom = null;

            if (!loadBalancingPeer.Connect(masterServerAddress, appId))
            {
                return false;
            }
            Server = ServerConnection.MasterServer;
            State = ClientState.ConnectingToMasterserver;
            return true;
        }

        public void Disconnect()
        {
            if (loadBalancingPeer.IsDisconnected)
            {
                return;
            }
            State = ClientState.Disconnecting;
            loadBalancingPeer.Disconnect();
        }

        /// <summary>Sends what is queued and dispatches what has come back.</summary>
        public void Service()
        {
            loadBalancingPeer.Service();
        }

        /// <summary>
        /// Asks the master server for a new room (a null name lets the server make one up) and then
        /// creates it on the game server. The result arrives as CreateRoom responses.
        /// </summary>
        public bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!CheckOnMasterServer("OpCreateRoom"))
            {
                return false;
            }

            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            if (roomName != null)
            {
                parameters[ProtocolCodes.RoomName] = roomName;
            }
            AddLobbyParameters(parameters, typedLobby);

            if (!loadBalancingPeer.SendOperation(ProtocolCodes.CreateGame, parameters))
            {
                return false;
            }
            m_lastJoinType = JoinType.CreateRoom;
            m_enterRoomName = roomName;
            m_enterRoomOptions = roomOptions ?? new RoomOptions();
            m_enterRoomLobby = typedLobby;
            return true;
        }

        public bool OpJoinRoom(string roomName)
        {
            if (!CheckOnMasterServer("OpJoinRoom"))
            {
                return false;
            }

            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ProtocolCodes.RoomName] = roomName;

            if (!loadBalancingPeer.SendOperation(ProtocolCodes.JoinGame, parameters))
            {
                return false;
            }
            m_lastJoinType = JoinType.JoinRoom;
            m_enterRoomName = roomName;
            m_enterRoomOptions = null;
            m_enterRoomLobby = null;
            return true;
        }

        /// <summary>
        /// Asks the master server for an open, visible room of the lobby with space for the expected
        /// users, whose lobby-listed properties equal the expected ones (and whose MaxPlayers equals
        /// expectedMaxPlayers unless that is 0). When none fits, the response carries the "no match
        /// found" return code.
        /// </summary>
        public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
        {
            if (!CheckOnMasterServer("OpJoinRandomRoom"))
            {
                return false;
            }

            Hashtable expectedProperties = new Hashtable();
            if (expectedCustomRoomProperties != null)
            {
                foreach (System.Collections.DictionaryEntry entry in expectedCustomRoomProperties)
                {
                    if (entry.Key is string)
                    {
                        expectedProperties[entry.Key] = entry.Value;
                    }
                }
            }
            if (expectedMaxPlayers > 0)
            {
                expectedProperties[ProtocolCodes.MaxPlayers] = expectedMaxPlayers;
            }

            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            if (expectedProperties.Count > 0)
            {
                parameters[ProtocolCodes.GameProperties] = expectedProperties;
            }
            if (matchingType != MatchmakingMode.FillRoom)
            {
                parameters[ProtocolCodes.MatchMakingType] = (byte)matchingType;
            }
            AddLobbyParameters(parameters, typedLobby);
            if (!string.IsNullOrEmpty(sqlLobbyFilter))
            {
                parameters[ProtocolCodes.SqlLobbyFilter] = sqlLobbyFilter;
            }
            if (expectedUsers != null && expectedUsers.Length > 0)
            {
                parameters[ProtocolCodes.ExpectedUsers] = expectedUsers;
            }

            if (!loadBalancingPeer.SendOperation(ProtocolCodes.JoinRandomGame, parameters))
            {
                return false;
            }
            m_lastJoinType = JoinType.JoinRandomRoom;
            m_enterRoomName = null;
            m_enterRoomOptions = null;
            m_enterRoomLobby = null;
            return true;
        }

        /// <summary>Leaves the room on the game server; the client then goes back to the master server.</summary>
        public bool OpLeaveRoom()
        {
            if (Server != ServerConnection.GameServer || CurrentRoom == null || !loadBalancingPeer.IsConnected)
            {
                DebugReturn(DebugLevel.WARNING, "OpLeaveRoom() not sent: the client is not in a room. State: " + State);
                return false;
            }

            if (!loadBalancingPeer.SendOperation(ProtocolCodes.Leave, new Dictionary<byte, object>()))
            {
                return false;
            }
            State = ClientState.Leaving;
            return true;
        }

        public virtual void DebugReturn(DebugLevel level, string message)
        {
            if (level == DebugLevel.ERROR)
            {
                UnityEngine.Debug.LogError(message);
            }
            else
            {
                UnityEngine.Debug.LogWarning(message);
            }
        }

        /// <summary>
        /// Only Connect and Disconnect are acted on in this stub, so the timeout and
        /// server-user-limit codes change nothing. The library's client records such codes as the
        /// DisconnectedCause.
        /// </summary>
        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    SendAuthenticate();
                    break;
                case StatusCode.Disconnect:
                    CurrentRoom = null;
                    if (State == ClientState.DisconnectingFromMasterserver)
                    {
                        ConnectToServer(ServerConnection.GameServer, GameServerAddress);
                    }
                    else if (State == ClientState.DisconnectingFromGameserver)
                    {
                        ConnectToServer(ServerConnection.MasterServer, MasterServerAddress);
                    }
                    else
                    {
                        State = ClientState.Disconnected;
                    }
                    break;
            }
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            if (operationResponse.AnswersCustomOperation)
            {
                return;
            }

            switch (operationResponse.OperationCode)
            {
                case ProtocolCodes.Authenticate:
                    OnAuthenticated(operationResponse);
                    break;
                case ProtocolCodes.JoinLobby:
                    if (operationResponse.ReturnCode == ProtocolCodes.Ok)
                    {
                        if (State == ClientState.ConnectedToMaster)
                        {
                            State = ClientState.JoinedLobby;
                        }
                        loadBalancingPeer.SendOperation(ProtocolCodes.GetLobbyStats, new Dictionary<byte, object>());
                    }
                    break;
                case ProtocolCodes.GetLobbyStats:
                    if (operationResponse.ReturnCode == ProtocolCodes.Ok)
                    {
                        ReadLobbyStatistics(operationResponse);
                    }
                    break;
                case ProtocolCodes.CreateGame:
                case ProtocolCodes.JoinGame:
                case ProtocolCodes.JoinRandomGame:
                    if (Server == ServerConnection.GameServer)
                    {
                        OnRoomEnteredOnGameServer(operationResponse);
                    }
                    else
                    {
                        OnRoomFoundOnMasterServer(operationResponse);
                    }
                    break;
                case ProtocolCodes.Leave:
                    CurrentRoom = null;
                    if (State == ClientState.Leaving)
                    {
                        State = ClientState.DisconnectingFromGameserver;
                        loadBalancingPeer.Disconnect();
                    }
                    break;
            }
        }

        /// <summary>
        /// Events other than the room list, room-list update, join and leave are ignored in this
        /// stub. The library's client also applies others, such as the room property-change events.
        /// </summary>
        public virtual void OnEvent(EventData photonEvent)
        {
            switch (photonEvent.Code)
            {
                case ProtocolCodes.GameListEvent:
                case ProtocolCodes.GameListUpdateEvent:
                    if (photonEvent.Code == ProtocolCodes.GameListEvent)
                    {
                        RoomInfoList = new Dictionary<string, RoomInfo>();
                    }
                    Hashtable games = photonEvent[ProtocolCodes.GameList] as Hashtable;
                    if (games == null)
                    {
                        break;
                    }
                    foreach (System.Collections.DictionaryEntry entry in games)
                    {
                        string roomName = (string)entry.Key;
                        RoomInfo info = new RoomInfo(roomName, entry.Value as Hashtable);
                        if (info.removedFromList)
                        {
                            RoomInfoList.Remove(roomName);
                        }
                        else
                        {
                            RoomInfoList[roomName] = info;
                        }
                    }
                    break;
                case ProtocolCodes.JoinEvent:
                    if (CurrentRoom != null && photonEvent[ProtocolCodes.ActorList] is int[])
                    {
                        CurrentRoom.SetActors((int[])photonEvent[ProtocolCodes.ActorList]);
                    }
                    break;
                case ProtocolCodes.LeaveEvent:
                    if (CurrentRoom != null && photonEvent[ProtocolCodes.ActorNr] is int)
                    {
                        CurrentRoom.RemoveActor((int)photonEvent[ProtocolCodes.ActorNr]);
                    }
                    break;
            }
        }

        private bool CheckOnMasterServer(string operationName)
        {
            if (Server == ServerConnection.MasterServer && loadBalancingPeer.IsConnected && (State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby))
            {
                return true;
            }
            DebugReturn(DebugLevel.ERROR, operationName + "() not sent: the client must be on the master server. State: " + State);
            return false;
        }

        private static void AddLobbyParameters(Dictionary<byte, object> parameters, TypedLobby typedLobby)
        {
            if (typedLobby != null && !typedLobby.IsDefault)
            {
                parameters[ProtocolCodes.LobbyName] = typedLobby.Name;
                parameters[ProtocolCodes.LobbyType] = (byte)typedLobby.Type;
            }
        }

        private void ConnectToServer(ServerConnection server, string address)
        {
            Server = server;
            if (loadBalancingPeer.Connect(address, AppId))
            {
                State = server == ServerConnection.GameServer ? ClientState.ConnectingToGameserver : ClientState.ConnectingToMasterserver;
            }
            else
            {
                State = ClientState.Disconnected;
            }
        }

        private void SendAuthenticate()
        {
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ProtocolCodes.ApplicationId] = AppId;
            parameters[ProtocolCodes.AppVersion] = AppVersion;
            if (!string.IsNullOrEmpty(UserId))
            {
                parameters[ProtocolCodes.UserId] = UserId;
            }
            if (m_authenticationTicket != null)
            {
                parameters[ProtocolCodes.ClientAuthenticationParams] = m_authenticationTicket;
            }
            if (loadBalancingPeer.SendOperation(ProtocolCodes.Authenticate, parameters))
            {
                State = ClientState.Authenticating;
            }
        }

        private void OnAuthenticated(OperationResponse operationResponse)
        {
            if (operationResponse.ReturnCode != ProtocolCodes.Ok)
            {
                DebugReturn(DebugLevel.ERROR, "Authentication failed: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);
                Disconnect();
                return;
            }

            string userId = operationResponse[ProtocolCodes.UserId] as string;
            if (!string.IsNullOrEmpty(userId))
            {
                UserId = userId;
            }

            if (Server == ServerConnection.MasterServer)
            {
                State = ClientState.ConnectedToMaster;
                loadBalancingPeer.SendOperation(ProtocolCodes.JoinLobby, new Dictionary<byte, object>());
                return;
            }

            State = ClientState.Joining;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ProtocolCodes.RoomName] = m_enterRoomName;
            if (m_lastJoinType == JoinType.CreateRoom)
            {
                parameters[ProtocolCodes.GameProperties] = BuildGameProperties(m_enterRoomOptions);
                AddLobbyParameters(parameters, m_enterRoomLobby);
                loadBalancingPeer.SendOperation(ProtocolCodes.CreateGame, parameters);
            }
            else
            {
                loadBalancingPeer.SendOperation(ProtocolCodes.JoinGame, parameters);
            }
        }

        private static Hashtable BuildGameProperties(RoomOptions options)
        {
            Hashtable properties = new Hashtable();
            if (options.CustomRoomProperties != null)
            {
                foreach (System.Collections.DictionaryEntry entry in options.CustomRoomProperties)
                {
                    if (entry.Key is string)
                    {
                        properties[entry.Key] = entry.Value;
                    }
                }
            }
            properties[ProtocolCodes.MaxPlayers] = options.MaxPlayers;
            // Open and visible are always sent as true in this stub. The library takes both from
            // the room options' IsOpen and IsVisible.
            properties[ProtocolCodes.IsOpen] = true;
            properties[ProtocolCodes.IsVisible] = true;
            properties[ProtocolCodes.PropsListedInLobby] = options.CustomRoomPropertiesForLobby ?? new string[0];
            return properties;
        }

        private void OnRoomFoundOnMasterServer(OperationResponse operationResponse)
        {
            if (operationResponse.ReturnCode != ProtocolCodes.Ok || State == ClientState.DisconnectingFromMasterserver)
            {
                return;
            }

            m_enterRoomName = (string)operationResponse[ProtocolCodes.RoomName];
            GameServerAddress = (string)operationResponse[ProtocolCodes.Address];
            State = ClientState.DisconnectingFromMasterserver;
            loadBalancingPeer.Disconnect();
        }

        private void OnRoomEnteredOnGameServer(OperationResponse operationResponse)
        {
            if (operationResponse.ReturnCode != ProtocolCodes.Ok)
            {
                DebugReturn(DebugLevel.WARNING, "Entering a room failed on the game server: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);
                State = ClientState.DisconnectingFromGameserver;
                loadBalancingPeer.Disconnect();
                return;
            }

            Room room = new Room(m_enterRoomName, operationResponse[ProtocolCodes.GameProperties] as Hashtable);
            room.SetActors(operationResponse[ProtocolCodes.ActorList] as int[]);
            CurrentRoom = room;
            State = ClientState.Joined;
        }

        private void ReadLobbyStatistics(OperationResponse operationResponse)
        {
            string[] names = operationResponse[ProtocolCodes.LobbyName] as string[];
            byte[] types = operationResponse[ProtocolCodes.LobbyType] as byte[];
            int[] peerCounts = operationResponse[ProtocolCodes.PeerCount] as int[];
            int[] gameCounts = operationResponse[ProtocolCodes.GameCount] as int[];

            List<TypedLobbyInfo> statistics = new List<TypedLobbyInfo>();
            if (names != null && types != null && peerCounts != null && gameCounts != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    statistics.Add(new TypedLobbyInfo(names[i], (LobbyType)types[i], peerCounts[i], gameCounts[i]));
                }
            }
            LobbyStatistics = statistics;
        }
    }
}
