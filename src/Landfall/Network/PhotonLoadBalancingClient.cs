/*
 * Connects to a Photon master server with a Steam ticket, looks for a room that fits the player's
 * match settings, and passes incoming game events to a PhotonServerHandler. StartClient sets the
 * app id, version and address, then asks the connector for a ticket. ConnectWithTicket opens the
 * connection and sets m_Connected, after which Run must be called repeatedly to pump Service and
 * the connection-problem timer. JoinFirstRoom filters the RoomInfoList that OnEvent rebuilds or
 * patches from game-list events, and then joins, creates, retries or reports failure. OnEvent and
 * Run share m_timedOutCounter and m_ConnectionProblem, so a gap between events raises a connection
 * problem until the next event clears it.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using ExitGames.Client.Photon.StructWrapping;
using System;
using System.Collections.Generic;
using TABGPhoton.Common;
using UnityEngine;
using EventCode = TABGPhoton.Common.EventCode;
using OperationCode = TABGPhoton.Common.OperationCode;
namespace Landfall.Network
{
    /// <summary>
    /// A LoadBalancingClient subclass that adds Steam-ticket login, custom room selection and a
    /// long switch that forwards event codes to handler methods.
    /// </summary>
    public class PhotonLoadBalancingClient : LoadBalancingClient
    {
        /// <summary>
        /// Null until AssignServerHandler is called.
        /// </summary>
        public PhotonServerHandler PhotonServerHandler
        {
            get
            {
                return m_ServerHandler;
            }
        }
        /// <summary>
        /// Only stores the connector and the master server host and selects UDP. Nothing connects
        /// until StartClient runs.
        /// </summary>
        public PhotonLoadBalancingClient(PhotonServerConnector connector, string ip) : base(ExitGames.Client.Photon.ConnectionProtocol.Udp)
        {
            m_ServerConnector = connector;
            m_IPAddress = ip;
        }

        /// <summary>
        /// Until a handler is assigned, Run skips the connection-problem timer, and the event cases
        /// that check for null drop their events.
        /// </summary>
        public void AssignServerHandler(PhotonServerHandler handler)
        {
            m_ServerHandler = handler;
        }

        /// <summary>
        /// The address, id and version are set before the ticket is requested, because
        /// ConnectWithTicket reads MasterServerAddress. If SteamManager is not initialized, no
        /// ticket is requested and no connection is attempted, so Run stays idle.
        /// </summary>
        public void StartClient()
        {
            AppId = APP_ID;
            AppVersion = APP_VERSION;
            MasterServerAddress = m_IPAddress + ":" + PORT;

            if (SteamManager.Initialized)
            {
                uint ticketHandle;
                m_ServerConnector.RequestSteamTicket(ConnectWithTicket, out ticketHandle);

                // The lambda captures this request's ticketHandle. Lobby actions combine with +=,
                // so every later CREATE_LOBBY, JOIN_OR_CREATE_ROOM or successful LOBBY_STATS
                // response invokes this cancel again. Each extra StartClient call adds one more
                // cancel.
                AddOnConnectedToLobbyAction(() => m_ServerConnector.CancelTicket(ticketHandle));
            }

        }
        /// <summary>
        /// Runs as the ticket callback. The ticket is passed as Connect's fourth argument. If
        /// Connect returns false, the error goes through DebugReturn and m_Connected stays false,
        /// so Run keeps doing nothing.
        /// </summary>
        private void ConnectWithTicket(string ticket)
        {
            Debug.Log("Connecting with ticket: " + ticket + " :" + Time.frameCount);
            if (!Connect(MasterServerAddress, APP_ID, APP_VERSION, ticket))
            {
                DebugReturn(ExitGames.Client.Photon.DebugLevel.ERROR, "Cant connect to: Master: " + MasterServerAddress);

                return;
            }

            // m_Connected turns on Run. m_ConnectedSince starts the TIME_BEFORE_USER_CAN_HOST wait
            // that JoinFirstRoom checks before it will create a room itself.
            m_Connected = true;
            m_ConnectedSince = Time.unscaledTime;
        }

        /// <summary>
        /// Must be called every frame. Service sends queued operations and dispatches received data
        /// into OnEvent, OnOperationResponse and OnStatusChanged on this thread.
        /// </summary>
        public void Run()
        {
            if (m_Connected)
            {
                Service();
                if (m_ServerHandler != null)
                {
                    // The timer only advances once a handler exists, so a slow start before
                    // AssignServerHandler never counts as a connection problem.
                    TickConnectionProblemTimer();
                }
            }
        }

        /// <summary>
        /// Adds up unscaled seconds since OnEvent last reset the counter. With m_maxTimedOutValue
        /// at 1, one second without events (about 60 frames at 60 fps) calls OnConnectionProblem.
        /// m_ConnectionProblem latches, so the handler is told once, not every frame, until the
        /// next event clears it.
        /// </summary>
        private void TickConnectionProblemTimer()
        {
            m_timedOutCounter += Time.unscaledDeltaTime;
            if (m_timedOutCounter >= m_maxTimedOutValue)
            {
                if (!m_ConnectionProblem)
                {
                    m_ConnectionProblem = true;
                    m_ServerHandler.OnConnectionProblem();
                }
            }
        }

        /// <summary>
        /// Builds the room properties that JoinFirstRoom reads back. The value types must match the
        /// casts there: byte for the two modes, int for player count, bool for private. Unboxing to
        /// a different type throws InvalidCastException.
        /// </summary>
        public bool CreateRoom(MatchmakingSettings settings)
        {
            Hashtable roomProps = new Hashtable(4)
        {
            {TABGKeys.MATCHMODE_KEY, (byte)settings.MatchMode },
            {TABGKeys.GAMEMODE_KEY, (byte)settings.GameMode },
            {TABGKeys.PLAYER_COUNT_KEY, 50 },
            {TABGKeys.PRIVATE_GAME_KEY, (bool) settings.IsPrivate }
        };

            RoomOptions op = new RoomOptions();

            // In Photon, MaxPlayers 0 means no server-side limit. The fill limit is enforced
            // through PLAYER_COUNT_KEY in JoinFirstRoom instead.
            op.MaxPlayers = 0;
            op.CustomRoomProperties = roomProps;
            // Only keys listed here appear in lobby RoomInfo, which is all JoinFirstRoom can see.
            // ROOM_CODE_KEY is listed even though this method does not set it, so a room without a
            // code simply lacks that key in the lobby.
            op.CustomRoomPropertiesForLobby = new[] { TABGKeys.MATCHMODE_KEY, TABGKeys.GAMEMODE_KEY, TABGKeys.PLAYER_COUNT_KEY, TABGKeys.ROOM_CODE_KEY, TABGKeys.PRIVATE_GAME_KEY };

            // A null name lets the server pick one. The return value only says whether the request
            // was queued. The outcome arrives later in the CreateRoom case of OnOperationResponse.
            bool sent = OpCreateRoom(null, op, TypedLobby.Default);

            Debug.Log("Creating Room: Sent Status: " + (sent ? "SUCCESS" : "FAILURE") + " HASH: " + roomProps[TABGKeys.MATCHMODE_KEY]);

            return sent;
        }

        /// <summary>
        /// The users argument is ignored. The boolean only reports whether the join request was
        /// sent.
        /// </summary>
        public bool JoinRoom(string roomName, string[] users = null)
        {
            bool sendStatus = OpJoinRoom(roomName);
            return sendStatus;
        }

        public void JoinRoomWithCode(string code)
        {

        }

        /// <summary>
        /// Picks the open, non-blacklisted room with the most players that is still below
        /// PLAYER_COUNT_KEY minus f. Example: with a limit of 50 and f of 2, a room qualifies with
        /// at most 47 players, so rooms holding 30 and 45 give 45. Because bestPlayerCount starts
        /// at 0 and the test is strict, an empty room is never chosen.
        /// </summary>
        public void JoinFirstRoom(int f, MatchmakingSettings settings, List<string> blackList)
        {
            int mateMakingFunction = f;

            string bestRoomName = string.Empty;
            int bestPlayerCount = 0;
            int roomIndex = 0;
            RoomInfo bestRoom = null;
            Debug.Log("Started searching for room: " + RoomInfoList.Count +" Rooms in region");
            byte matchMode = (byte)settings.MatchMode;
            byte gameMode = (byte)settings.GameMode;

            // Iterates the cached lobby list that OnEvent keeps from GameList and GameListUpdate
            // events. It may be empty before the first list arrives, which leads straight to the
            // fallback below.
            foreach (KeyValuePair<string, RoomInfo> room in RoomInfoList)
            {
                // A room without a match-mode key passes this filter.
                if (room.Value.CustomProperties.ContainsKey(TABGKeys.MATCHMODE_KEY))
                {
                    byte valueMatchMode = (byte)room.Value.CustomProperties[TABGKeys.MATCHMODE_KEY];
                    if (valueMatchMode != matchMode)
                    {
                        Debug.Log("Match found but is not the same matchmode: Wanted: " + matchMode + " Got: " + valueMatchMode);
                        continue;
                    }
                }

                // A room whose game mode differs is still accepted if its mode is HUNGERGAMES, so
                // such rooms match any requested mode. A room with no game-mode key is accepted
                // only when the requested mode's byte value is 0.
                if (room.Value.CustomProperties.ContainsKey(TABGKeys.GAMEMODE_KEY))
                {
                    byte valueGameMode = (byte)room.Value.CustomProperties[TABGKeys.GAMEMODE_KEY];
                    if (valueGameMode != gameMode)
                    {
                        if (valueGameMode != (byte)GameMode.HUNGERGAMES)
                        {
                            Debug.Log("Match found but is not the same matchmode: Wanted: " + gameMode + " Got: " + valueGameMode);
                            continue;
                        }
                    }
                }
                else if((byte)settings.GameMode != 0)
                {
                    continue;
                }

                // Closed rooms are skipped before the blacklist check and are not counted in
                // roomIndex.
                if (room.Value.IsOpen)
                {
                    int playerCount = room.Value.PlayerCount;
                    string roomName = room.Value.Name;

                    if (!blackList.Contains(roomName))
                    {
                        // The fallback of 50 matches the value CreateRoom stores, so rooms without
                        // the key are treated as standard rooms.
                        int maxCount = 50;
                        if (room.Value.CustomProperties.ContainsKey(TABGKeys.PLAYER_COUNT_KEY))
                        {
                            maxCount = (int)room.Value.CustomProperties[TABGKeys.PLAYER_COUNT_KEY];
                        }
                        else
                        {
                            // This should never happen but apparently it does happen.. Lets see if we can get the keys of the dictionary
                            Debug.LogError("MATCH DONT CONTAINS A PLAYERS KEY!");
                            foreach (System.Collections.DictionaryEntry item in room.Value.CustomProperties)
                            {
                                Debug.LogError(item.Key);
                            }
                        }

                        // Both comparisons are strict. A room equal to the current best does not
                        // replace it, so among ties the first one in dictionary order is kept.
                        if (playerCount > bestPlayerCount && playerCount < (maxCount - mateMakingFunction))
                        {
                            // A room counts as private only if it carries PRIVATE_GAME_KEY set to
                            // true. A missing key means public.
                            bool val = false;
                            if (room.Value.CustomProperties.ContainsKey(TABGKeys.PRIVATE_GAME_KEY))
                            {
                                val = (bool)room.Value.CustomProperties[TABGKeys.PRIVATE_GAME_KEY];
                            }

                            // A private room is taken only when the search has a code and the
                            // room's code, upper-cased, equals settings.PrivateCode. PrivateCode
                            // is compared as given, so it must already be upper case to match.
                            if (val)
                            {
                                if (!string.IsNullOrEmpty(settings.PrivateCode))
                                {
                                    if (room.Value.CustomProperties.ContainsKey(TABGKeys.ROOM_CODE_KEY))
                                    {
                                        if (((string)room.Value.CustomProperties[TABGKeys.ROOM_CODE_KEY]).ToUpper() != settings.PrivateCode)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else// IF NORMAL GAME OR SOLO GAME SEARCH
                            {
                                // In a private search, a room not flagged private is still
                                // accepted when it carries a matching room code. Otherwise it is
                                // skipped.
                                if (settings.IsPrivate)
                                {
                                    if (!(room.Value.CustomProperties.ContainsKey(TABGKeys.ROOM_CODE_KEY) && (((string)room.Value.CustomProperties[TABGKeys.ROOM_CODE_KEY]).ToUpper() == settings.PrivateCode)))
                                    {
                                        continue;
                                    }
                                }
                            }




                            // Only passing rooms reach here. The continue statements above jump
                            // past both this update and the roomIndex increment.
                            bestPlayerCount = playerCount;
                            bestRoomName = roomName;
                            bestRoom = room.Value;
                            Debug.Log("Room: " + roomIndex + " : PLayers: " + playerCount + " : " + bestRoom);
                        }
                        // roomIndex only numbers the log lines. It counts open, non-blacklisted
                        // rooms that were not skipped by a continue.
                        roomIndex++;
                    }
                }
            }

            // When nothing matched, the fallback depends on the search. With a code, the search
            // fails outright. Otherwise a room is created only after TIME_BEFORE_USER_CAN_HOST
            // seconds since ConnectWithTicket, and before that the search is retried in 5 seconds.
            // Example: connected at 3 s, a search at 8 s retries, and one at 14 s creates a room.
            if (bestRoom == null)
            {
                if (!string.IsNullOrEmpty(settings.PrivateCode))
                {
                    // Reports ConnectionError value 4 to every subscriber added through
                    // AddOnConnectectionToLobbyFailed.
                    m_OnConnectionToLobbyFailedAction((ConnectionError)4);
                }
                else if (Time.unscaledTime > m_ConnectedSince + TIME_BEFORE_USER_CAN_HOST)
                {
                    Debug.Log("No rooms was found: Creating.. ");
                    m_ServerConnector.CreateRoom();
                }
                else
                {
                    m_ServerConnector.RetrySearchForMatch(5f);
                }
            }
            else
            {
                // Joins by name. The response arrives later in OnOperationResponse.
                bool sendingStatus = JoinRoom(bestRoomName);
                Debug.Log("Joining room: " + bestRoomName + " : " + bestPlayerCount + " : " + bestRoom.ToStringFull() + " STATUS: " + sendingStatus);
            }

        }

        /// <summary>
        /// The base handler runs first so Photon's own state is updated before the game logic runs.
        /// Event codes are read through the game's EventCode enum, not Photon's.
        /// </summary>
        public override void OnEvent(EventData networkEvent)
        {
            base.OnEvent(networkEvent);
            EventCode code = (EventCode)networkEvent.Code;
            switch (code)
            {
                case EventCode.PLAYER_UPDATE:
                    // A PLAYER_UPDATE event before a handler exists is dropped. The return also
                    // skips the timeout reset at the end of the method.
                    if (m_ServerHandler == null)
                    {
                        return;
                    }

                    m_ServerHandler.EnquePlayerUpdate(networkEvent);
                    break;
                // These Photon lifecycle events are only logged.
                case EventCode.Join:
                    Debug.Log("OnEventJoin");
                    break;
                case EventCode.Leave:
                    Debug.Log("OnEventLeave");
                    break;
                case EventCode.Disconnect:
                    Debug.Log("OnEventDisconnect");
                    break;
                case EventCode.GameListUpdate:
                case EventCode.GameList:
                    // A full GameList replaces the cache, while GameListUpdate patches the
                    // existing one. Both share the block below.
                    if (networkEvent.Code == (byte)EventCode.GameList)
                    {
                        RoomInfoList = new Dictionary<string, RoomInfo>();
                        Debug.Log("Made new RoomInfoList: ");
                    }
                    {
                        // Parameter 222 holds a Hashtable that maps each room name to that room's
                        // property table.
                        Hashtable table = (Hashtable)networkEvent[(byte)222];
                        foreach (object roomName in table.Keys)
                        {
                            RoomInfo info = new RoomInfo((string)roomName, (Hashtable)table[roomName]);
                            // Rooms flagged as removed are deleted from the cache. Others are
                            // inserted or overwrite the older entry under the same name.
                            if (info.removedFromList)
                            {
                                RoomInfoList.Remove((string)roomName);
                            }
                            else
                            {
                                RoomInfoList[(string)roomName] = info;
                            }
                        }

                        int players = 0;
                        foreach (KeyValuePair<string, RoomInfo> item in RoomInfoList)
                        {
                            int value = item.Value.PlayerCount;
                            players += value;
                        }

                        break;
                    }
                // The handshake goes to the connector rather than the handler, so it is handled
                // even before AssignServerHandler is called.
                case EventCode.HANDSHAKE_INIT:
                    {
                        m_ServerConnector.HandlePlayerRoomInit(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_JOIN:
                    {
                        // A PLAYER_JOIN event before a handler exists is dropped, and the return
                        // skips the timeout reset.
                        if (m_ServerHandler == null)
                        {
                            return;
                        }

                        m_ServerHandler.HandlePlayerJoin(networkEvent);
                        break;
                    }
                // From here on, each case passes the whole EventData unchanged to one
                // PhotonServerHandler method.
                case EventCode.PLAYER_LEAVE:
                    {
                        m_ServerHandler.HandlePlayerLeave(networkEvent);
                        break;
                    }
                case EventCode.WEAPON_PICK_UP:
                    {
                        m_ServerHandler.HandleWeaponPickUp(networkEvent);
                        break;
                    }
                case EventCode.LOOT_PACK_GIVEN:
                    {
                        m_ServerHandler.HandleLootPackGiven(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_DAMAGE:
                    {
                        m_ServerHandler.HandlePlayerDamageEvent(networkEvent);
                        break;
                    }
                case EventCode.CAR_DAMAGE:
                    {
                        m_ServerHandler.HandleCarDamageEvent(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_RESPAWN:
                    {
                        m_ServerHandler.HandlePlayerRespawn(networkEvent);
                        break;
                    }
                case EventCode.RESPAWN_FROM_BOSS:
                    {
                        m_ServerHandler.HandlePlayerRespawnFromBoss(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_ITEM_DROP:
                    {
                        m_ServerHandler.HandleItemDrop(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_ITEM_THROW:
                    {
                        m_ServerHandler.HandleItemThrow(networkEvent);
                        break;
                    }
                case EventCode.WEAPON_SPAWN:
                    {
                        m_ServerHandler.HandleWeaponSpawn(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_DEATH_LOOT:
                    {
                        m_ServerHandler.HandlePlayerDeathLoot(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_ACCOUNT_ID:
                    {
                        m_ServerHandler.HandleRecievedAccountIDs(networkEvent);
                        break;
                    }
                case EventCode.GAME_STATE_CHANGED:
                    {
                        // Like PLAYER_UPDATE and PLAYER_JOIN, a game-state change is dropped while
                        // no handler is assigned.
                        if (m_ServerHandler == null)
                        {
                            return;
                        }

                        m_ServerHandler.HandleGameStateChange(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_CHANGED_WEAPON:
                    {
                        m_ServerHandler.HandlePlayerChangedWeapon(networkEvent);
                        break;
                    }
                case EventCode.SERVER_SHUT_DOWN:
                    {
                        // This is the only forwarded case that passes no event data.
                        m_ServerHandler.HandleServerShutDown();
                        break;
                    }
                case EventCode.START_COUNTDOWN:
                    {
                        // START_COUNTDOWN is routed to HandleServerRestart.
                        m_ServerHandler.HandleServerRestart(networkEvent);
                        break;
                    }
                case EventCode.LOAD_WEAPONS:
                    {
                        m_ServerHandler.HandleAllWeapons(networkEvent);
                        break;
                    }
                case EventCode.SEAT_ACCEPTED:
                    {
                        m_ServerHandler.HandleSeatAccept(networkEvent);
                        break;
                    }
                case EventCode.SPECTATOR_FORCE:
                    {
                        m_ServerHandler.HandleSpectatorForce(networkEvent);
                        break;
                    }
                case EventCode.PING_RECIEVED:
                    {
                        m_ServerHandler.HandlePingRecieved(networkEvent);
                        break;
                    }
                case EventCode.MARKER_RECIEVED:
                    {
                        m_ServerHandler.HandleMarkerRecieved(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_DEAD:
                    {
                        m_ServerHandler.HandlePlayerDead(networkEvent);
                        break;
                    }
                case EventCode.TEAM_DEAD:
                    {
                        m_ServerHandler.HandleTeamDead(networkEvent);
                        break;
                    }
                case EventCode.RING_UPDATE:
                    {
                        m_ServerHandler.HandleRingUpdate(networkEvent);
                        break;
                    }
                case EventCode.AIRPLANE_DROP:
                    {
                        m_ServerHandler.HandlePlayerAirplaneDrop(networkEvent);
                        break;
                    }
                case EventCode.PLANE_UPDATE:
                    {
                        m_ServerHandler.HandlePlaneUpdate(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_LAND:
                    {
                        m_ServerHandler.HandlePlayerLand(networkEvent);
                        break;
                    }
                case EventCode.ALL_AIRPLANE_DROP:
                    {
                        m_ServerHandler.HandleAllPlayersAirplaneDrop(networkEvent);
                        break;
                    }
                case EventCode.CHUNK_ENTRY:
                    {
                        m_ServerHandler.HandleChunkEntry(networkEvent);
                        break;
                    }
                case EventCode.REVIVE_START:
                    {
                        m_ServerHandler.HandleReviveState(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_ENTERED_CHUNK:
                    {
                        m_ServerHandler.HandlePlayerEnteredChunk(networkEvent);
                        break;
                    }
                case EventCode.CHUNK_EXIT:
                    {
                        m_ServerHandler.HandleChunkExit(networkEvent);
                        break;
                    }
                case EventCode.SEND_CHAT_MESSAGE:
                    {
                        m_ServerHandler.HandleChatMessageRecieved(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_LEFT_CHUNK:
                    {
                        m_ServerHandler.HandlePlayerLeftChunk(networkEvent);
                        break;
                    }
                case EventCode.THROW_CHAT_MESSAGE:
                    {
                        m_ServerHandler.HandleChatMessageThrow(networkEvent);
                        break;
                    }
                case EventCode.HEAL_PLAYER:
                    {
                        m_ServerHandler.HandlePlayerHealed(networkEvent);
                        break;
                    }
                case EventCode.HEALTH_CHANGE:
                    {
                        m_ServerHandler.HandlePlayerHealthChange(networkEvent);
                        break;
                    }
                case EventCode.APPLY_EFFECT:
                    {
                        m_ServerHandler.HandlePlayerEffect(networkEvent);
                        break;
                    }
                case EventCode.WEAR_GEAR:
                    {
                        m_ServerHandler.HandlePlayerGearChange(networkEvent);
                        break;
                    }
                case EventCode.START_FIRE:
                    {
                        m_ServerHandler.HandlePlayerFire(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_CONFIGURED:
                    {
                        m_ServerHandler.HandlePlayerReg(networkEvent);
                        break;
                    }
                case EventCode.LOOT_REMOVED_FROM_MAP:
                    {
                        m_ServerHandler.HandleLootRemovedFromMap(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_AC:
                    {
                        m_ServerHandler.HandleACMessage(networkEvent);
                        break;
                    }
                case EventCode.THROW_KICK:
                    {
                        m_ServerHandler.HandleKickMessage(networkEvent);
                        break;
                    }
                case EventCode.SOUL_DROP:
                    {
                        m_ServerHandler.HandleSoulDrop(networkEvent);
                        break;
                    }
                case EventCode.LOOT_DROPPED:
                    {
                        m_ServerHandler.HandleLootDrop(networkEvent);
                        break;
                    }
                case EventCode.SCORES:
                    {
                        m_ServerHandler.HandleScoresChanged(networkEvent);
                        break;
                    }
                case EventCode.CATCH_PHRASE:
                    {
                        m_ServerHandler.HandleCatchPhrase(networkEvent);
                        break;
                    }
                case EventCode.BLESSING:
                    {
                        m_ServerHandler.HandleBlessingRecieved(networkEvent);
                        break;
                    }
                case EventCode.CURSE_CLEANSED:
                    {
                        m_ServerHandler.HandleCurseCleansed(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_HURT:
                    {
                        m_ServerHandler.HandleTakeDamageEvent(networkEvent);
                        break;
                    }
                case EventCode.SPELL_SPAWNED:
                    {
                        m_ServerHandler.HandleSpellDrop(networkEvent);
                        break;
                    }
                case EventCode.SPELL_PICKED:
                    {
                        m_ServerHandler.HandleSpellDropOpened(networkEvent);
                        break;
                    }
                case EventCode.PROJECTILE:
                    {
                        m_ServerHandler.HandleProjectileSyncEvent(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_FIRE_TARGET:
                    {
                        m_ServerHandler.HandlePlayerFireSyncReturn(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_GUN_PURCHASE:
                    {
                        m_ServerHandler.HandlePlayerGunPurchase(networkEvent);
                        break;
                    }
                case EventCode.BOMB_PLANTED:
                    {
                        m_ServerHandler.HandleBombPlanted(networkEvent);
                        break;
                    }
                case EventCode.MONEY_CHANGED:
                    {
                        m_ServerHandler.HandleMoneyChanged(networkEvent);
                        break;
                    }
                case EventCode.BOMB_START_DEFUSE:
                    {
                        m_ServerHandler.HandleBombStartDefuse(networkEvent);
                        break;
                    }
                case EventCode.BOMB_STOP_DEFUSE:
                    {
                        m_ServerHandler.HandleBombStopDefuse(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_BANK_RECIEVED:
                    {
                        m_ServerHandler.HandlePlayerLootRecieved(networkEvent);
                        break;
                    }
                case EventCode.GRAVESTONE_SPAWNED:
                    {
                        m_ServerHandler.HandleGraveStoneSpawned(networkEvent);
                        break;
                    }
                case EventCode.PLAYER_PASSED_PACKAGE:
                    {
                        m_ServerHandler.HandleNetworkPlayerTransmittedPackage(networkEvent);
                        break;
                    }
                // These codes get no handling and fall through to default. They still count as
                // activity for the timeout reset below.
                case EventCode.AUTHORIZED_ACCOUNT_IDS:
                case EventCode.SET_AUTH_ACCOUNT_ID:
                case EventCode.RINGSICK:
                case EventCode.PLAYER_DEAD_SPECTATOR:
                case EventCode.STEAM_SCREENSHOT:
                case EventCode.STEAM_QUALITY:
                case EventCode.STEAM_HYPE_TRAIN:
                case EventCode.LootDropped:
                case EventCode.ServerPacketSentEvent:
                case EventCode.GameSimRec:
                case EventCode.SECTOR_BOUNDARY:
                default:
                    break;
            }

            // Any event that reaches this point proves the link is alive. An outstanding problem
            // is reported as solved once, and the counter restarts so TickConnectionProblemTimer
            // measures from this event.
            if (m_ConnectionProblem)
            {
                m_ServerHandler.OnConnectionProblemSolved();
                m_ConnectionProblem = false;
            }

            m_timedOutCounter = 0;
        }


        /// <summary>
        /// Subscribers are combined with +=, and each failure invokes all of them with a
        /// ConnectionError value: 1 from LOBBY_STATS, 3 from CreateRoom, 4 from JoinFirstRoom.
        /// </summary>
        public void AddOnConnectectionToLobbyFailed(Action<ConnectionError> a)
        {
            m_OnConnectionToLobbyFailedAction += a;
        }

        /// <summary>
        /// Subscribers accumulate. The combined delegate runs on every CREATE_LOBBY,
        /// JOIN_OR_CREATE_ROOM and successful LOBBY_STATS response, not just once.
        /// </summary>
        public void AddOnConnectedToLobbyAction(Action a)
        {
            m_OnConnectedToLobbyAction += a;
        }

        /// <summary>
        /// The base handling of the status runs first, so Server and State are read after it. The
        /// anti-cheat session is closed only for a disconnect-type status that happens while
        /// connected to the game server and after the client has reached Disconnected.
        /// </summary>
        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);
            switch (statusCode)
            {
                case StatusCode.Disconnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServerTimeout:
                case StatusCode.DisconnectByServerUserLimit:
                    {
                        if (Server == ServerConnection.GameServer)
                        {
                            if (State == ClientState.Disconnected)
                            {
                                AntiCheatClient.CloseSession();
                            }
                        }
                        break;
                    }
                default:
                    break;
            }

        }

        /// <summary>
        /// The base class handles the response first. The switch then reads the code through the
        /// game's OperationCode enum and turns results into lobby callbacks, room creation or init
        /// requests on the connector.
        /// </summary>
        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);
            short returnCode = operationResponse.ReturnCode;
            var returnCode16 = (OperationCode)operationResponse.OperationCode;
            Debug.Log("Operation recieved: " + returnCode16+ " : "+ returnCode);
            switch ((OperationCode)operationResponse.OperationCode)
            {
                case OperationCode.Join:
                    {
                        Debug.Log("OperationJoined");
                        break;
                    }
                case OperationCode.Leave:
                    {
                        Debug.Log("OperationLeft");
                        break;
                    }
                case OperationCode.CREATE_LOBBY:
                    {
                        // Lobby creation counts as reaching the lobby, which also runs the ticket
                        // cancel added in StartClient.
                        m_OnConnectedToLobbyAction?.Invoke();
                        break;
                    }
                case OperationCode.JOIN_OR_CREATE_ROOM:
                    {
                        m_OnConnectedToLobbyAction?.Invoke();
                        break;
                    }
                // A nonzero return code reports failure value 1. Zero logs the lobby statistics,
                // tells the connector the region is connected, and then runs the lobby-connected
                // subscribers in that order.
                case OperationCode.LOBBY_STATS:
                    {
                        returnCode = operationResponse.ReturnCode;
                        if (returnCode != 0)
                        {
                            m_OnConnectionToLobbyFailedAction((ConnectionError)1);
                        }
                        else
                        {
                            Debug.Log("Joined Master Server: " + MasterServerAddress);
                            foreach (TypedLobbyInfo item in LobbyStatistics)
                            {
                                Debug.Log("Game Server: " + item.Name + " Room Count: " + item.RoomCount + " Players: " + item.PlayerCount);
                            }

                            m_ServerConnector.ConnectedToRegion();
                            m_OnConnectedToLobbyAction?.Invoke();
                        }
                        break;
                    }
                case OperationCode.LeaveLobby:
                    {
                        Debug.Log("OperationLeftLobby");
                        break;
                    }
                // On success, the connector is asked to initialise with argument 35. On failure,
                // the server's debug message (or an empty string) is logged and failure value 3 is
                // reported.
                case OperationCode.CreateRoom:
                    {
                        if (operationResponse.ReturnCode == 0)
                        {
                            foreach (TypedLobbyInfo item in LobbyStatistics)
                            {
                                Debug.Log("Game Server: " + item.Name + " Room Count: " + item.RoomCount + " Players: " + item.PlayerCount);
                            }
                            Debug.Log("Created Room: " + GameServerAddress + " Master: " + MasterServerAddress);
                            if (CurrentRoom != null)
                            {
                                Debug.Log("Joined Room: " + CurrentRoom.Name);
                            }

                            m_ServerConnector.RequestInit(35);
                        }
                        else
                        {
                            Debug.LogError("Failed to create room! " + ((operationResponse.DebugMessage == null) ? string.Empty : operationResponse.DebugMessage));
                            m_OnConnectionToLobbyFailedAction((ConnectionError)3);
                        }

                        break;
                    }
                case OperationCode.RejoinRoom:
                    {
                        // A failed rejoin creates a room unless the connector's
                        // CheckRejoiningFailed returns true.
                        if (returnCode != 0)
                        {
                            Debug.Log("Joined game failed: Creating");
                            if (!m_ServerConnector.CheckRejoiningFailed())
                            {
                                m_ServerConnector.CreateRoom();
                            }
                        }
                        else
                        {
                            if (CurrentRoom != null)
                            {
                                Debug.Log("Is Open: " + CurrentRoom.IsOpen);
                                Debug.Log("Is Visible: " + CurrentRoom.IsVisible);
                                Debug.Log("Blaa: " + CurrentRoom.MaxPlayers);
                                Debug.Log("GameMode: " + CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]);
                            }
                            Debug.Log("Joined Game!!" + GameServerAddress);
                            // A successful join asks the connector to initialise with argument 30,
                            // unlike the 35 used after creating a room.
                            m_ServerConnector.RequestInit(30);

                            if (CurrentRoom != null)
                                Debug.Log("Players: " + CurrentRoom.PlayerCount);
                        }
                        break;
                    }
                // Handled the same way as RejoinRoom: on failure, a room is created unless
                // CheckRejoiningFailed returns true; on success, init is requested with argument
                // 30.
                case OperationCode.JoinRandomRoom:
                    {
                        if (returnCode != 0)
                        {
                            Debug.Log("Joined random game failed: Creating");
                            if (!m_ServerConnector.CheckRejoiningFailed())
                            {
                                m_ServerConnector.CreateRoom();
                            }
                        }
                        else
                        {
                            if (CurrentRoom != null)
                            {
                                Debug.Log("Is Open: " + CurrentRoom.IsOpen);
                                Debug.Log("Is Visible: " + CurrentRoom.IsVisible);
                                Debug.Log("Blaa: " + CurrentRoom.MaxPlayers);
                                Debug.Log("GameMode: " + CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]);
                            }
                            Debug.Log("Joined Game!!" + GameServerAddress);
                            m_ServerConnector.RequestInit(30);

                            if (CurrentRoom != null)
                                Debug.Log("Players: " + CurrentRoom.PlayerCount);
                        }
                        break;
                    }
                default:
                    break;
            }


        }
        /// <summary>
        /// Disconnects from whichever Photon server is current.
        /// </summary>
        private void OnApplicationQuit()
        {
            Disconnect();
        }

        /// <summary>
        /// Set as AppVersion in StartClient and passed again to Connect. Public so other code can
        /// read the same version.
        /// </summary>
        public static readonly string APP_VERSION = "d391b46dac02d9144b108c201f91628c";
        private string m_IPAddress;
        /// <summary>
        /// Passed as the application id both as AppId and to Connect.
        /// </summary>
        private const string APP_ID = "TABG TEST";
        /// <summary>
        /// Appended to m_IPAddress to build MasterServerAddress.
        /// </summary>
        private const int PORT = 5055;
        private bool m_Connected;
        /// <summary>
        /// Unscaled time at which Connect succeeded, used for the hosting delay in JoinFirstRoom.
        /// </summary>
        private float m_ConnectedSince;
        private PhotonServerHandler m_ServerHandler;
        private PhotonServerConnector m_ServerConnector;
        private Action m_OnConnectedToLobbyAction;
        private Action m_OnConnecionProblemAction;
        private Action<ConnectionError> m_OnConnectionToLobbyFailedAction;
        /// <summary>
        /// Unscaled seconds since the last event that reached the end of OnEvent.
        /// </summary>
        float m_timedOutCounter = 0;
        /// <summary>
        /// Latches once a problem has been reported, so OnConnectionProblem and
        /// OnConnectionProblemSolved are called in pairs.
        /// </summary>
        bool m_ConnectionProblem = false;
        /// <summary>
        /// Seconds after connecting before an unmatched search creates its own room instead of
        /// retrying.
        /// </summary>
        private readonly float TIME_BEFORE_USER_CAN_HOST = 10;
        /// <summary>
        /// Seconds without events before a connection problem is reported.
        /// </summary>
        private float m_maxTimedOutValue = 1;
    }
}
