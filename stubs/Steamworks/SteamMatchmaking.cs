// Stand-in for Steamworks.NET (Steamworks): SteamMatchmaking. Lobbies are kept in the process: the
// local user creates, joins and leaves them, sets lobby and member data and sends chat messages,
// and the results come back as call results and callbacks from SteamAPI.RunCallbacks. A friend's own
// client does the same through SteamFriendStandIn, and the local user gets the callbacks that Steam
// sends a member of that lobby (or the invitee); a lobby that its last member leaves is gone, as on
// Steam.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        private const int MaxLobbyMembers = 250;
        private const int MaxChatMessageBytes = 4096;

        private sealed class Lobby
        {
            public CSteamID Id;
            public CSteamID Owner;
            public int MaxMembers;
            public bool Joinable = true;
            public readonly List<CSteamID> Members = new List<CSteamID>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly Dictionary<CSteamID, Dictionary<string, string>> MemberData = new Dictionary<CSteamID, Dictionary<string, string>>();
            public readonly List<ChatEntry> Chat = new List<ChatEntry>();
        }

        private struct ChatEntry
        {
            public CSteamID Sender;
            public byte[] Body;
            public EChatEntryType Type;
        }

        private static readonly Dictionary<CSteamID, Lobby> s_lobbies = new Dictionary<CSteamID, Lobby>();
        private static uint s_lastLobbyAccount;

        /// <summary>
        /// Makes a lobby owned by the local user, who enters it. A LobbyEnter_t callback and the
        /// LobbyCreated_t call result follow.
        /// </summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            CSteamID user = SteamAPI.LocalUser;
            SteamAPICall_t call = SteamDispatch.NewCall();
            if (cMaxMembers < 1 || cMaxMembers > MaxLobbyMembers)
            {
                SteamDispatch.PostResult(call, new LobbyCreated_t { m_eResult = EResult.k_EResultFail });
                return call;
            }

            Lobby lobby = NewLobby(user, cMaxMembers);

            SteamDispatch.Post(new LobbyEnter_t
            {
                m_ulSteamIDLobby = lobby.Id.m_SteamID,
                m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess
            });
            SteamDispatch.PostResult(call, new LobbyCreated_t
            {
                m_eResult = EResult.k_EResultOK,
                m_ulSteamIDLobby = lobby.Id.m_SteamID
            });
            return call;
        }

        /// <summary>Enters a lobby of this process; the LobbyEnter_t call result carries the response.</summary>
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            SteamAPICall_t call = SteamDispatch.NewCall();
            SteamDispatch.PostResult(call, new LobbyEnter_t
            {
                m_ulSteamIDLobby = steamIDLobby.m_SteamID,
                m_EChatRoomEnterResponse = (uint)JoinLobby(SteamAPI.LocalUser, steamIDLobby)
            });
            return call;
        }

        /// <summary>A lobby that the user owns and is in, with no call result: a friend's client gets it.</summary>
        internal static CSteamID CreateLobby(CSteamID user, int cMaxMembers)
        {
            return NewLobby(user, cMaxMembers).Id;
        }

        /// <summary>The user enters the lobby; the other members get LobbyChatUpdate_t.</summary>
        internal static EChatRoomEnterResponse JoinLobby(CSteamID user, CSteamID steamIDLobby)
        {
            EChatRoomEnterResponse response;
            Lobby lobby = Find(steamIDLobby);
            if (lobby == null)
            {
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            }
            else if (lobby.Members.Contains(user))
            {
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            }
            else if (!lobby.Joinable)
            {
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed;
            }
            else if (lobby.Members.Count >= lobby.MaxMembers)
            {
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            }
            else
            {
                Enter(lobby, user);
                response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
                PostMemberChange(lobby, user);
            }
            return response;
        }

        /// <summary>Leaves the lobby; ownership passes to the next member, and an empty lobby is removed.</summary>
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            LeaveLobby(SteamAPI.LocalUser, steamIDLobby);
        }

        /// <summary>The user leaves the lobby; the members left get LobbyChatUpdate_t.</summary>
        internal static void LeaveLobby(CSteamID user, CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby == null || !lobby.Members.Remove(user))
            {
                return;
            }
            lobby.MemberData.Remove(user);
            if (lobby.Members.Count == 0)
            {
                s_lobbies.Remove(lobby.Id);
            }
            else if (lobby.Owner == user)
            {
                lobby.Owner = lobby.Members[0];
            }
            PostMemberChange(lobby, user);
        }

        /// <summary>Sends an invite from a member of the lobby; only a friend's client is in this process to answer it.</summary>
        public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee)
        {
            return InviteUserToLobby(SteamAPI.LocalUser, steamIDLobby, steamIDInvitee);
        }

        /// <summary>An invite from a member; the local user, invited by someone else, gets LobbyInvite_t with the game that the inviter plays.</summary>
        internal static bool InviteUserToLobby(CSteamID user, CSteamID steamIDLobby, CSteamID steamIDInvitee)
        {
            if (Joined(user, steamIDLobby) == null || !steamIDInvitee.IsValid())
            {
                return false;
            }
            FriendGameInfo_t game;
            if (steamIDInvitee == SteamAPI.LocalUser && user != steamIDInvitee)
            {
                SteamDispatch.Post(new LobbyInvite_t
                {
                    m_ulSteamIDUser = user.m_SteamID,
                    m_ulSteamIDLobby = steamIDLobby.m_SteamID,
                    m_ulGameID = SteamFriends.GetFriendGamePlayed(user, out game) ? game.m_gameID.m_GameID : 0
                });
            }
            return true;
        }

        /// <summary>The lobby's value for the key, or "" when there is none.</summary>
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            SteamAPI.RequireInit();
            Lobby lobby = Find(steamIDLobby);
            return lobby == null ? string.Empty : Read(lobby.Data, pchKey);
        }

        /// <summary>Only the owner sets lobby data; a change raises LobbyDataUpdate_t for the lobby.</summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return SetLobbyData(SteamAPI.LocalUser, steamIDLobby, pchKey, pchValue);
        }

        internal static bool SetLobbyData(CSteamID user, CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Joined(user, steamIDLobby);
            if (lobby == null || lobby.Owner != user || pchKey == null)
            {
                return false;
            }
            if (Write(lobby.Data, pchKey, pchValue))
            {
                PostDataUpdate(lobby, lobby.Id);
            }
            return true;
        }

        /// <summary>The member's value for the key, or "" when there is none.</summary>
        public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey)
        {
            Lobby lobby = Joined(steamIDLobby);
            Dictionary<string, string> data;
            if (lobby == null || !lobby.MemberData.TryGetValue(steamIDUser, out data))
            {
                return string.Empty;
            }
            return Read(data, pchKey);
        }

        /// <summary>Sets the local user's data in the lobby; a change raises LobbyDataUpdate_t for the user.</summary>
        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            SetLobbyMemberData(SteamAPI.LocalUser, steamIDLobby, pchKey, pchValue);
        }

        internal static void SetLobbyMemberData(CSteamID user, CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Joined(user, steamIDLobby);
            if (lobby == null || pchKey == null)
            {
                return;
            }
            if (Write(lobby.MemberData[user], pchKey, pchValue))
            {
                PostDataUpdate(lobby, user);
            }
        }

        /// <summary>The number of members, for a lobby the local user is in; 0 otherwise.</summary>
        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            Lobby lobby = Joined(steamIDLobby);
            return lobby == null ? 0 : lobby.Members.Count;
        }

        /// <summary>The member at the index, or the nil id outside the lobby or the range.</summary>
        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            Lobby lobby = Joined(steamIDLobby);
            if (lobby == null || iMember < 0 || iMember >= lobby.Members.Count)
            {
                return new CSteamID(0);
            }
            return lobby.Members[iMember];
        }

        /// <summary>The owner, or the nil id when the local user is not in the lobby.</summary>
        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            Lobby lobby = Joined(steamIDLobby);
            return lobby == null ? new CSteamID(0) : lobby.Owner;
        }

        /// <summary>Only the owner opens or closes the lobby to joins.</summary>
        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            CSteamID user = SteamAPI.LocalUser;
            Lobby lobby = Joined(steamIDLobby);
            if (lobby == null || lobby.Owner != user)
            {
                return false;
            }
            lobby.Joinable = bLobbyJoinable;
            return true;
        }

        /// <summary>
        /// Adds a chat message from the local user. Steam hands every message to all members,
        /// the sender too, so LobbyChatMsg_t follows here as well.
        /// </summary>
        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            return SendLobbyChatMsg(SteamAPI.LocalUser, steamIDLobby, pvMsgBody, cubMsgBody);
        }

        internal static bool SendLobbyChatMsg(CSteamID user, CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            Lobby lobby = Joined(user, steamIDLobby);
            if (lobby == null || pvMsgBody == null || cubMsgBody <= 0 || cubMsgBody > pvMsgBody.Length
                || cubMsgBody > MaxChatMessageBytes)
            {
                return false;
            }
            byte[] body = new byte[cubMsgBody];
            Array.Copy(pvMsgBody, body, cubMsgBody);
            lobby.Chat.Add(new ChatEntry { Sender = user, Body = body, Type = EChatEntryType.k_EChatEntryTypeChatMsg });

            PostToMember(lobby, new LobbyChatMsg_t
            {
                m_ulSteamIDLobby = lobby.Id.m_SteamID,
                m_ulSteamIDUser = user.m_SteamID,
                m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg,
                m_iChatID = (uint)(lobby.Chat.Count - 1)
            });
            return true;
        }

        /// <summary>
        /// Copies a chat message into pvData, cut to cubData bytes, and returns the bytes copied;
        /// an unknown entry gives 0, the nil id and the invalid entry type.
        /// </summary>
        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData,
            int cubData, out EChatEntryType peChatEntryType)
        {
            Lobby lobby = Joined(steamIDLobby);
            if (lobby == null || iChatID < 0 || iChatID >= lobby.Chat.Count)
            {
                pSteamIDUser = new CSteamID(0);
                peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
                return 0;
            }
            ChatEntry entry = lobby.Chat[iChatID];
            pSteamIDUser = entry.Sender;
            peChatEntryType = entry.Type;
            int count = pvData == null ? 0 : Math.Max(0, Math.Min(entry.Body.Length, Math.Min(cubData, pvData.Length)));
            if (count > 0)
            {
                Array.Copy(entry.Body, pvData, count);
            }
            return count;
        }

        /// <summary>The first lobby that the user is in, or the nil id.</summary>
        internal static CSteamID LobbyOf(CSteamID user)
        {
            foreach (Lobby lobby in s_lobbies.Values)
            {
                if (lobby.Members.Contains(user))
                {
                    return lobby.Id;
                }
            }
            return new CSteamID(0);
        }

        internal static void Reset()
        {
            s_lobbies.Clear();
        }

        private static Lobby NewLobby(CSteamID owner, int maxMembers)
        {
            s_lastLobbyAccount++;
            Lobby lobby = new Lobby
            {
                Id = CSteamID.Make(s_lastLobbyAccount, CSteamID.ChatInstanceFlagLobby | CSteamID.ChatInstanceFlagMMSLobby,
                    CSteamID.AccountTypeChat, CSteamID.UniversePublic),
                Owner = owner,
                MaxMembers = maxMembers
            };
            s_lobbies[lobby.Id] = lobby;
            Enter(lobby, owner);
            return lobby;
        }

        private static void Enter(Lobby lobby, CSteamID user)
        {
            lobby.Members.Add(user);
            lobby.MemberData[user] = new Dictionary<string, string>();
        }

        private static Lobby Find(CSteamID steamIDLobby)
        {
            Lobby lobby;
            return s_lobbies.TryGetValue(steamIDLobby, out lobby) ? lobby : null;
        }

        /// <summary>The lobby, when the local user is one of its members.</summary>
        private static Lobby Joined(CSteamID steamIDLobby)
        {
            return Joined(SteamAPI.LocalUser, steamIDLobby);
        }

        private static Lobby Joined(CSteamID user, CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            return lobby != null && lobby.Members.Contains(user) ? lobby : null;
        }

        private static string Read(Dictionary<string, string> data, string key)
        {
            string value;
            return key != null && data.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>Stores the value (null as ""); true when the key is new or its value changed.</summary>
        private static bool Write(Dictionary<string, string> data, string key, string value)
        {
            value = value ?? string.Empty;
            string old;
            if (data.TryGetValue(key, out old) && old == value)
            {
                return false;
            }
            data[key] = value;
            return true;
        }

        /// <summary>Another user entered or left the lobby: the local user, a member, gets LobbyChatUpdate_t.</summary>
        private static void PostMemberChange(Lobby lobby, CSteamID user)
        {
            if (user != SteamAPI.LocalUser)
            {
                PostToMember(lobby, new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID });
            }
        }

        /// <summary>Queues a callback of the lobby when the local user is one of its members, as Steam sends it to members.</summary>
        private static void PostToMember<T>(Lobby lobby, T data) where T : struct
        {
            if (lobby.Members.Contains(SteamAPI.LocalUser))
            {
                SteamDispatch.Post(data);
            }
        }

        private static void PostDataUpdate(Lobby lobby, CSteamID member)
        {
            PostToMember(lobby, new LobbyDataUpdate_t
            {
                m_ulSteamIDLobby = lobby.Id.m_SteamID,
                m_ulSteamIDMember = member.m_SteamID,
                m_bSuccess = 1
            });
        }
    }
}
