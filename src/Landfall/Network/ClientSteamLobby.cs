/*
 * Keeps the local player's Steam lobby in step with the Photon matchmaking held by the server
 * connector. Creating and joining a lobby are asynchronous: the Steam call is handed to a call
 * result, and OnLobbyCreated or OnLobbyEnter then adopt the lobby through UpdateCurrentLobby. That
 * method publishes the player's Photon id and gear as member data. The owner writes region, match
 * mode and version as lobby data, and other members follow them on each update. Ready flags in
 * member data drive Refresh, while room names and start requests travel as small binary chat
 * messages. Most methods return early while inactive.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Landfall.Network
{
    public class ClientSteamLobby
    {
        /// <summary>
        /// True when Steam reports the local user as owner of CurrentLobby. The owner is the only
        /// member that starts the game directly, writes region and match mode, and broadcasts the
        /// joined room.
        /// </summary>
        public bool IsMaster => SteamMatchmaking.GetLobbyOwner(CurrentLobby) == SteamUser.GetSteamID();
        public bool IsInsideLobby
        {
            get
            {
                if (!CurrentLobby.IsValid())
                    return false;

                // Returns false for an invalid id, for example before any lobby was entered;
                // otherwise asks Steam whether the id names a lobby.
                return CurrentLobby.IsLobby();
            }
        }

        /// <summary>
        /// Returns 0 while inactive, so every loop over members in this class then runs zero times.
        /// </summary>
        public int NumberOfMembers
        {
            get
            {
                if (!m_IsActive)
                    return 0;

                return SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
            }
        }
        public CSteamID CurrentLobby { get; private set; }

        /// <summary>
        /// Setting true has no effect unless Steam is initialized; the value is forced to false
        /// then.
        /// </summary>
        public bool IsActive
        {
            get => m_IsActive;
            set
            {
                //Only set to active if we have a valid steam connection.
                if (!SteamManager.Initialized)
                {
                    m_IsActive = false;
                    return;
                }

                m_IsActive = value;
            }
        }

        /// <summary>
        /// Keys into Steam lobby data. Version, region and match mode are lobby-wide values set by
        /// the owner. The Photon id, gear, ready and start keys are per-member values that each
        /// player sets for itself.
        /// </summary>
        const string TABG_VERSION_KEY = "TabgVersionKey";
        const string PHOTON_USER_KEY = "PhotonKey";
        const string TABG_GEAR_KEY = "GearKey";
        const string READY_KEY = "ReadyKey";
        const string START_KEY = "StartKey";
        const string REGION_KEY = "RegionKey";
        const string MATCHMODE_KEY = "MatchModeKey";
        /// <summary>
        /// Compared against the game id of friends' current games and of incoming invites.
        /// </summary>
        readonly AppId_t TABG_APPID = new AppId_t(823130);

        /// <summary>
        /// Each call result receives the reply to one pending Steam call. The callbacks below fire
        /// for any matching Steam event while this object is alive.
        /// </summary>
        CallResult<LobbyEnter_t> m_OnLobbyEnteredCallresult;

        CallResult<LobbyCreated_t> m_OnLobbyCreatedCallresult;
        Callback<GameLobbyJoinRequested_t> m_OnLobbyJoinRequest;
        Callback<LobbyInvite_t> m_OnInviteCallBack;
        Callback<LobbyChatUpdate_t> m_OnLobbyUpdated;
        Callback<LobbyDataUpdate_t> m_OnLobbyMemberDataUpdated;
        Callback<LobbyChatMsg_t> m_OnLobbyChatMessage;

        PhotonServerConnector m_Serverhandler;



        /// <summary>
        /// Gate for nearly every Steam operation here. JoinedRoom and GoOffline also clear it,
        /// after which the guarded methods return early.
        /// </summary>
        bool m_IsActive;

        /// <summary>
        /// Callbacks are registered only when Steam is initialized at construction time.
        /// </summary>
        public ClientSteamLobby(PhotonServerConnector serverHandler)
        {
            m_IsActive = SteamManager.Initialized;

            m_Serverhandler = serverHandler;

            if (m_IsActive)
                CreateCallbacks();
        }
        void CreateCallbacks()
        {
            m_OnLobbyCreatedCallresult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
            m_OnLobbyEnteredCallresult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);

            m_OnLobbyJoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequest);

            m_OnLobbyUpdated = Callback<LobbyChatUpdate_t>.Create(OnLobbyMembersUpdated);
            m_OnLobbyMemberDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnLobbyMemberDataUpdated);

            m_OnLobbyChatMessage = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMessage);

            m_OnInviteCallBack = Callback<LobbyInvite_t>.Create(OnInviteToLobby);
        }


        public void AssignNewServerHandler(PhotonServerConnector serverHandler)
        {
            m_Serverhandler = serverHandler;
        }
        /// <summary>
        /// Called once the player enters a Photon room. The owner sends the room name to the other
        /// members so they follow it (see the JoinedRoom case in OnLobbyChatMessage). Afterwards
        /// every member goes inactive, owner or not, so later lobby changes no longer drive the UI
        /// or matchmaking.
        /// </summary>
        public void JoinedRoom(string roomName)
        {
            if (!m_IsActive)
                return;

            if (IsMaster)
            {
                byte[] roomData = GetRoomData(roomName);

                Debug.Log("Joined room: " + roomName + " And is master!");
                if (SendDataThroughLobby(roomData))
                {
                    Debug.Log("Sent message to others in lobby about room");
                }
            }

            m_IsActive = false;
        }

        /// <summary>
        /// Builds the two-byte start request: the message type, then the connector's current game
        /// mode as one byte. The RequestStart case of OnLobbyChatMessage reads it back in that
        /// order.
        /// </summary>
        byte[] GetRequestStartGameData()
        {
            if (!m_IsActive)
                return new byte[0];

            byte loginstep = (byte)SteamLobbyMessageType.RequestStart;
            byte[] data = new byte[sizeof(byte) + sizeof(byte)];

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter binWriter = new BinaryWriter(memStream))
                {
                    binWriter.Write(loginstep);

                    binWriter.Write((byte)m_Serverhandler.CurrentGameMode);
                }
            }

            return data;
        }

        /// <summary>
        /// Builds the message the owner sends after entering a room; returns an empty array while
        /// inactive.
        /// </summary>
        byte[] GetRoomData(string roomName)
        {
            if (!m_IsActive)
                return new byte[0];

            byte loginstep = (byte)SteamLobbyMessageType.JoinedRoom;
            // Sized as the UTF-8 byte count plus one for the type byte and up to five for the
            // length prefix. BinaryWriter writes the string as a length prefix then UTF-8, so for
            // example "EU01" takes 1 + 1 + 4 = 6 bytes of the 10 reserved.
            byte[] data = new byte[System.Text.Encoding.UTF8.GetByteCount(roomName) + 6];

            using (MemoryStream memStream = new MemoryStream(data))
            {
                using (BinaryWriter binWriter = new BinaryWriter(memStream))
                {
                    binWriter.Write(loginstep);

                    binWriter.Write(roomName);
                }
            }

            return data;
        }


        /// <summary>
        /// Has no active check; the result of the Steam call is only logged.
        /// </summary>
        public void InviteFriend(CSteamID id)
        {
            //Invite friend to lobby
            bool sent = SteamMatchmaking.InviteUserToLobby(CurrentLobby, id);
            Debug.Log("Sent invite to friend: " + id + (sent ? " SUCCESS!" : " FAIL"));
        }
        /// <summary>
        /// Sends the bytes as a lobby chat message to every member, including the sender, whose own
        /// copy OnLobbyChatMessage skips.
        /// </summary>
        bool SendDataThroughLobby(byte[] data)
        {
            //Send data to everyone in lobby
            return SteamMatchmaking.SendLobbyChatMsg(CurrentLobby, data, data.Length);
        }

        /// <summary>
        /// Collects immediate friends whose current game id is TABG_APPID and who are not already
        /// in CurrentLobby. It then passes the list to the callback synchronously, before
        /// returning.
        /// </summary>
        public void GetFriendsPlayingTABG(Action<List<CSteamID>> onFriendsFound)
        {
            //First get everyone already in lobby
            List<CSteamID> everyoneInLobby = new List<CSteamID>();
            for (int i = 0; i < NumberOfMembers; i++)
            {
                everyoneInLobby.Add(SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i));
            }

            List<CSteamID> availableFriends = new List<CSteamID>();

            int count = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);

            for (int i = 0; i < count; i++)
            {
                var steamid = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);
                FriendGameInfo_t gameInfo;
                if (SteamFriends.GetFriendGamePlayed(steamid, out gameInfo))
                {
                    if (gameInfo.m_gameID.AppID() == TABG_APPID && !everyoneInLobby.Contains(steamid))
                    {
                        Debug.Log("Friend: " + i + " : " + SteamFriends.GetFriendPersonaName(steamid) + " Is playing TABG!");
                        availableFriends.Add(steamid);
                    }
                }
            }

            onFriendsFound(availableFriends);
        }
        /// <summary>
        /// Requests a private lobby for up to four members. The new lobby is only adopted later, in
        /// OnLobbyCreated.
        /// </summary>
        public void CreateLobby()
        {
            if (!m_IsActive)
                return;

            const int MAX_MEMBERS = 4;

            SteamAPICall_t call = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, MAX_MEMBERS);
            m_OnLobbyCreatedCallresult.Set(call, null);
        }

        /// <summary>
        /// Only the owner can change whether the lobby is joinable; HideLobby sets it false and
        /// OpenLobby sets it true.
        /// </summary>
        public void HideLobby()
        {
            if (!m_IsActive)
                return;

            if (!IsMaster)
                return;

            SteamMatchmaking.SetLobbyJoinable(CurrentLobby, false);
        }
        public void OpenLobby()
        {
            if (!m_IsActive)
                return;

            if (!IsMaster)
                return;

            SteamMatchmaking.SetLobbyJoinable(CurrentLobby, true);
        }

        /// <summary>
        /// The joined lobby is only adopted in OnLobbyEnter, once Steam confirms entry.
        /// </summary>
        void JoinLobby(CSteamID lobbyID)
        {
            if (!m_IsActive)
                return;

            SteamAPICall_t call = SteamMatchmaking.JoinLobby(lobbyID);
            m_OnLobbyEnteredCallresult.Set(call, null);
        }

        /// <summary>
        /// True only when the lobby's version value equals the local APP_VERSION exactly.
        /// OnLobbyCreated stamps the version onto every lobby this client creates.
        /// </summary>
        bool CheckAppVersion(CSteamID lobbyID)
        {
            string version = SteamMatchmaking.GetLobbyData(lobbyID, TABG_VERSION_KEY);

            Debug.Log("Checking app version: " + version + " :  Current" + PhotonLoadBalancingClient.APP_VERSION);
            return version == PhotonLoadBalancingClient.APP_VERSION;
        }

        /// <summary>
        /// Leaves CurrentLobby on Steam but does not clear the field, so it keeps the old id until
        /// another lobby is adopted.
        /// </summary>
        void LeaveCurrentLobby()
        {
            if (!m_IsActive)
                return;
            // Skips the Steam call when CurrentLobby is not a lobby id, for example before the
            // first lobby exists.
            if (CurrentLobby.IsLobby())
                SteamMatchmaking.LeaveLobby(CurrentLobby);
        }
        /// <summary>
        /// Leaves first, because LeaveCurrentLobby does nothing once the object is inactive.
        /// </summary>
        public void GoOffline()
        {
            LeaveCurrentLobby();
            m_IsActive = false;
        }
        /// <summary>
        /// Leaves, then at once requests a new private lobby so the player is back in a lobby of
        /// their own.
        /// </summary>
        public void LeaveLobby()
        {
            LeaveCurrentLobby();
            CreateLobby();
        }

        /// <summary>
        /// Returns the Photon id each member published under PHOTON_USER_KEY, in lobby member order
        /// and including the local player, so the caller can reserve one slot per member.
        /// </summary>
        public string[] GetPhotonIDsOfMembers()
        {
            if (!m_IsActive)
                return new string[0];

            int memberCount = NumberOfMembers;
            string[] keys = new string[memberCount];
            Debug.Log("Reserving spots for : " + memberCount + " Players!");
            for (int i = 0; i < memberCount; i++)
            {
                CSteamID steamMember = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
                string playerName = SteamFriends.GetFriendPersonaName(steamMember);

                string photonKey = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, steamMember,
                    PHOTON_USER_KEY);

                Debug.Log("Member: " + i + " : " + playerName + " Key: " + photonKey);
                keys[i] = photonKey;
            }
            return keys;
        }

        /// <summary>
        /// Called from both lobby callbacks; any member or data change leads to a full Refresh.
        /// </summary>
        void UpdateLobbyMembers()
        {
            if (!m_IsActive)
                return;

            Refresh();
        }

        /// <summary>
        /// The owner only enables its region dropdown and stops. Other members compare the lobby's
        /// region with their own. If it differs, they switch region and reconnect, and they
        /// republish their Photon id and gear once the connection completes.
        /// </summary>
        void UpdateLobbyData()
        {
            if (!m_IsActive)
                return;

            m_Serverhandler.SetRegionDropdownActive(IsMaster);

            if (IsMaster)
                return;

            //Updated region
            string serverRegion = SteamMatchmaking.GetLobbyData(CurrentLobby, REGION_KEY);
            string matchMode = SteamMatchmaking.GetLobbyData(CurrentLobby, MATCHMODE_KEY);
            m_Serverhandler.ValidateMatchMode();
            if (serverRegion !=m_Serverhandler.CurrentRegion.ToString())
            {
                Debug.Log("Lobby Region was updated, new region: " + serverRegion);
                m_Serverhandler.SetRegion(serverRegion);
                m_Serverhandler.TryConnect(serverRegion, () => UpdateCurrentLobbyCallback());
            }
        }

        /// <summary>
        /// Counts members whose ready value is exactly "1". With zero members, for example while
        /// inactive, 0 &gt;= 0 makes the result true.
        /// </summary>
        public bool IsEveryoneReady()
        {
            int memberCount = NumberOfMembers;

            int readyCount = 0;

            //Go through all members
            for (int i = 0; i < memberCount; i++)
            {
                CSteamID steamMember = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
                string readyStatus = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, steamMember, READY_KEY);

                if (readyStatus == "1")
                {
                    readyCount++;
                }
            }
            return readyCount >= memberCount;
        }
        /// <summary>
        /// Rebuilds the lobby UI from member data. The leave button only shows with two or more
        /// members. Each other member becomes a wrapper carrying name, Photon id, parsed gear and
        /// ready flag, and the owner gets region and match mode control. When every member is
        /// ready, the owner's start button is enabled and searching begins.
        /// </summary>
        public void Refresh()
        {
            int memberCount = NumberOfMembers;



            m_Serverhandler.SetLeaveLobbyButtonActive(memberCount > 1);

            m_Serverhandler.SetSquadFillToggleInteractable(IsMaster);

            CSteamID steamMember = (CSteamID)0;
            string DebugString = string.Empty;

            string memberName;
            string photonKey = null;
            int[] memberGear = null;
            bool memberReady = false;
            int readyCount = 0;

            List<SteamPlayerWrapper> memberWrappers = new List<SteamPlayerWrapper>();
            for (int i = 0; i < memberCount; i++)
            {
                steamMember = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
                memberName = SteamFriends.GetFriendPersonaName(steamMember);
                photonKey = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, steamMember, PHOTON_USER_KEY);
                memberReady = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, steamMember, READY_KEY) == "1";

                if (memberReady)
                    readyCount++;

                string gearString = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, steamMember, TABG_GEAR_KEY);
                memberGear = new int[0];
                if (!string.IsNullOrEmpty(gearString))
                {
                    // Gear is stored as comma-separated integers, so "3,17,42" becomes {3, 17,
                    // 42}. Each part must parse as an int.
                    memberGear = Array.ConvertAll(gearString.Split(','), g => int.Parse(g));
                }
                DebugString += "Member: " + i + " : " + memberName + " Key: " + photonKey + "\n";

                // The local player and the zero id are left out of the wrappers but kept in the
                // debug text.
                if (steamMember != SteamUser.GetSteamID() && steamMember != (CSteamID)0)
                {
                    SteamPlayerWrapper playerWrapper = new SteamPlayerWrapper(memberName, photonKey, memberGear, memberReady);
                    memberWrappers.Add(playerWrapper);
                }
            }
            m_Serverhandler.SteamLobbyChanged(DebugString);
            m_Serverhandler.SteamLobbyGearChanged(memberWrappers);

            m_Serverhandler.SetRegionDropdownActive(IsMaster);
            m_Serverhandler.SetMatchModeDropdownActive(IsMaster);

            if (IsMaster)
            {
                //Handle Match Mode
                m_Serverhandler.ValidateMatchMode();

                m_Serverhandler.LoadSavedRegion();

                if (readyCount >= memberCount)
                    m_Serverhandler.MakeStartButtonInteractable(true);              
            }

            // Runs on every member, not just the owner, whenever the ready count covers the whole
            // lobby.
            if (readyCount >= memberCount)
            {
                m_Serverhandler.OnStartSearching();
            }
        }

        /// <summary>
        /// Adopts the lobby id. A non-owner whose region differs from the lobby's switches region
        /// and returns early. On that path the TryConnect callback publishes member data, and
        /// SteamConnected is not called. Otherwise member data is published at once and the
        /// connector is told Steam is connected.
        /// </summary>
        void UpdateCurrentLobby(CSteamID lobbyID)
        {
            if (!m_IsActive)
                return;

            CurrentLobby = lobbyID;
            m_Serverhandler.SetRegionDropdownActive(IsMaster);
            if (!IsMaster)
            {
                //Updated region
                string serverRegion = SteamMatchmaking.GetLobbyData(CurrentLobby, REGION_KEY);
                string matchMode = SteamMatchmaking.GetLobbyData(CurrentLobby, MATCHMODE_KEY);
                m_Serverhandler.ValidateMatchMode();
                if (serverRegion != m_Serverhandler.CurrentRegion.ToString())
                {
                    Debug.Log("Lobby Region was updated, new region: " + serverRegion);
                    m_Serverhandler.SetRegion(serverRegion);
                    m_Serverhandler.TryConnect(serverRegion, () => UpdateCurrentLobbyCallback());
                    return;
                }
            }

            UpdateCurrentLobbyCallback();
            m_Serverhandler.SteamConnected();
        }
        /// <summary>
        /// Publishes the local Photon user id, and the gear as comma-separated integers: {3, 17}
        /// becomes "3,17", which Refresh on other members parses back.
        /// </summary>
        void UpdateCurrentLobbyCallback()
        {
            string photonKey = m_Serverhandler.GetUserID();
            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, PHOTON_USER_KEY, photonKey);

            string[] gear = Array.ConvertAll(m_Serverhandler.GetUserGear(), g => g.ToString());
            string gearName = string.Join(",", gear);
            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, TABG_GEAR_KEY, gearName);
        }

        /// <summary>
        /// Expects a gear string already in the comma-separated form that Refresh parses.
        /// </summary>
        public void UpdateGear(string gearString)
        {
            if (!m_IsActive)
                return;

            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, TABG_GEAR_KEY, gearString);
        }

        /// <summary>
        /// The owner starts the game directly. Other members send a start request carrying their
        /// game mode; the owner's OnLobbyChatMessage switches to that mode and starts.
        /// </summary>
        public void RequestStartGame()
        {

            if (!m_IsActive)
                return;

            if (IsMaster)
            {
                m_Serverhandler.StartGame();
            }
            else
            {
                byte[] startData = GetRequestStartGameData();
                if (SendDataThroughLobby(startData))
                {
                    Debug.Log("Successfully requested start game with: " + m_Serverhandler.CurrentGameMode);
                }
            }
        }
        /// <summary>
        /// Ready is stored as "1" or "0", the form IsEveryoneReady and Refresh compare against. The
        /// start flag is reset to "0" at the same time.
        /// </summary>
        public void ReadyUp(bool ready)
        {
            if (!m_IsActive)
                return;

            string readyVal = ready ? "1" : "0";

            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, READY_KEY, readyVal);
            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, START_KEY, "0");
        }

        /// <summary>
        /// Only the owner writes the region; other members pick it up in UpdateLobbyData.
        /// </summary>
        public void UpdateRegion()
        {
            if (!m_IsActive)
                return;

            if (IsMaster)
            {
                SteamMatchmaking.SetLobbyData(CurrentLobby, REGION_KEY, m_Serverhandler.CurrentRegion.ToString());
            }
        }
        /// <summary>
        /// Owner only. The lobby value is written only when it differs from the current match mode
        /// string.
        /// </summary>
        public void UpdateMatchMode()
        {
            if (!m_IsActive)
                return;

            if (IsMaster)
            {
                if (SteamMatchmaking.GetLobbyData(CurrentLobby, MATCHMODE_KEY) != m_Serverhandler.CurrentMatchMode.ToString())
                {
                    SteamMatchmaking.SetLobbyData(CurrentLobby, MATCHMODE_KEY, m_Serverhandler.CurrentMatchMode.ToString());
                }
            }
        }


        #region Event Listeners
        /// <summary>
        /// Ignores invites for other games. The player is asked through a yes/no notification;
        /// accepting leaves the current lobby and joins the invited one. With no notification
        /// handler, the invite is dropped.
        /// </summary>
        void OnInviteToLobby(LobbyInvite_t param)
        {
            if (param.m_ulGameID != TABG_APPID.m_AppId)
                return;

            Debug.Log("Invite recieved from: " + param.m_ulSteamIDUser);
            string userID = SteamFriends.GetFriendPersonaName(new CSteamID(param.m_ulSteamIDUser));
            //Ask player what he wants to do
            Action onSuceeed = () =>
            {
                LeaveCurrentLobby();
                JoinLobby(new CSteamID(param.m_ulSteamIDLobby));
            };

            if (NotificationHandler.Instance != null)
                NotificationHandler.Instance.AddNotification("Invite from: " + userID, NotificationHandler.NotificationType.YesNo, onSuceeed, null);
        }

        /// <summary>
        /// Handles binary messages from other members of CurrentLobby, parsing only regular chat
        /// entries. The first byte selects the case. JoinedRoom clears the local ready flag and
        /// forces the player into the owner's room. RequestStart is answered only by the owner,
        /// which switches game mode and starts. Other entry types are logged as errors.
        /// </summary>
        void OnLobbyChatMessage(LobbyChatMsg_t param)
        {
            CSteamID steamID = new CSteamID(param.m_ulSteamIDUser);

            //Ignore our own messages.
            if (steamID == SteamUser.GetSteamID())
            {
                Debug.Log("Recieving callback for local message, returning...");
                return;
            }

            if (new CSteamID(param.m_ulSteamIDLobby) != CurrentLobby)
            {
                Debug.LogError("Recieved lobby message for another lobby, returning...");
                return;
            }

            EChatEntryType updateType = (EChatEntryType)param.m_eChatEntryType;

            if (updateType == EChatEntryType.k_EChatEntryTypeChatMsg)
            {
                //first byte is always packet type
                int DATA_SIZE_MAX = 60;

                byte[] data = new byte[DATA_SIZE_MAX];
                CSteamID steamMember;
                EChatEntryType chatType;
                int dataSize = SteamMatchmaking.GetLobbyChatEntry(CurrentLobby, (int)param.m_iChatID, out steamMember, data,
                    DATA_SIZE_MAX, out chatType);
                MemoryStream dataStream = new MemoryStream(data);
                using (BinaryReader ms = new BinaryReader(dataStream))
                {
                    // The reader spans the whole 60-byte buffer rather than dataSize, so each case
                    // relies on the message's own layout to know how much to read.
                    SteamLobbyMessageType messageType = (SteamLobbyMessageType)ms.ReadByte();

                    Debug.Log("Read Lobby Message: " + dataSize + " Bytes Data Size: " + data.Length +
                        " TYPE: " + messageType.ToString());
                    switch (messageType)
                    {
                        case (SteamLobbyMessageType.JoinedRoom):
                            {
                                if (steamID == SteamUser.GetSteamID())
                                {
                                    Debug.Log("Recieving callback for local message, returning...");
                                    return;
                                }

                                string roomName = ms.ReadString();

                                ReadyUp(false);
                                m_Serverhandler.ForceJoinRoom(roomName);
                            }
                            break;
                        case (SteamLobbyMessageType.RequestStart):
                            {
                                GameMode gm = (GameMode)ms.ReadByte();

                                if (IsMaster)
                                {
                                    m_Serverhandler.ChangeGameModeInMatchmaking(gm);
                                    m_Serverhandler.StartGame();
                                }
                            }
                            break;

                    }
                }
                return;
            }

            Debug.LogError("Recived unexpected lobbychat message: " + updateType);
        }
        /// <summary>
        /// Member joins, leaves and similar changes for CurrentLobby lead to a full Refresh.
        /// </summary>
        void OnLobbyMembersUpdated(LobbyChatUpdate_t param)
        {
            if (new CSteamID(param.m_ulSteamIDLobby) == CurrentLobby)
            {
                UpdateLobbyMembers();
            }
            else
                Debug.LogError("Getting update for another lobby!?");
        }

        /// <summary>
        /// Lobby or member data changes first refresh the member view, then apply the owner's
        /// region to this player.
        /// </summary>
        void OnLobbyMemberDataUpdated(LobbyDataUpdate_t param)
        {
            if (new CSteamID(param.m_ulSteamIDLobby) == CurrentLobby)
            {
                UpdateLobbyMembers();
                UpdateLobbyData();
            }
            else
                Debug.LogError("Getting Lobbychat update for another lobby!?");
        }
        /// <summary>
        /// Join requests coming from Steam are followed without a prompt, leaving the current lobby
        /// first.
        /// </summary>
        void OnLobbyJoinRequest(GameLobbyJoinRequested_t param)
        {
            Debug.Log("Lobby Join Request! " + param.m_steamIDLobby);
            LeaveCurrentLobby();
            JoinLobby(param.m_steamIDLobby);
        }

        /// <summary>
        /// On success the creator is the owner, so UpdateCurrentLobby skips the region check. The
        /// lobby is then stamped with the creator's region and version for joiners to check. On IO
        /// failure or any other result, CurrentLobby stays unchanged.
        /// </summary>
        void OnLobbyCreated(LobbyCreated_t param, bool bIOFailure)
        {
            if (bIOFailure)
            {
                Debug.LogError("BioFail");
                return;
            }

            if (param.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("Successfully created A steam Lobby");
                UpdateCurrentLobby(new CSteamID(param.m_ulSteamIDLobby));

                SteamMatchmaking.SetLobbyData(CurrentLobby, REGION_KEY,m_Serverhandler.CurrentRegion.ToString());
                SteamMatchmaking.SetLobbyData(CurrentLobby, TABG_VERSION_KEY, PhotonLoadBalancingClient.APP_VERSION);
            }
            else
            {
                Debug.Log("Failure creating A steam Lobby " + param.m_eResult);
            }
        }

        /// <summary>
        /// UpdateCurrentLobby publishes member data before the version check runs. On a mismatch
        /// the player therefore leaves right after joining, and a version error is queued.
        /// Responses other than success are ignored without logging.
        /// </summary>
        void OnLobbyEnter(LobbyEnter_t param, bool bIOFailure)
        {
            if (bIOFailure)
            {
                Debug.LogError("BioFail");
                return;
            }
            if (param.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                Debug.Log("Successfully Entered A steam Lobby");
                CSteamID lobbyID = new CSteamID(param.m_ulSteamIDLobby);
                UpdateCurrentLobby(lobbyID);
                if (!CheckAppVersion(lobbyID))
                {
                    LeaveCurrentLobby();
                    GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.INVALID_VERSION_STEAM,null);
                }
            }
        }
        #endregion


    }
}
