// Stand-in for Steamworks.NET (Steamworks): the Steam client of a friend from steam-settings.json, for a
// run or a test to drive, as that friend's own game would call Steam. The friend makes a lobby, invites
// the local user to it, joins a lobby (the local user's), sets lobby and member data, sends lobby chat
// messages and leaves, each on the stand-in's lobbies (SteamMatchmaking), so the local user gets the
// callbacks that Steam sends a member of that lobby or the invitee. Nothing here answers for the friend
// on its own.
namespace Steamworks
{
    public static class SteamFriendStandIn
    {
        /// <summary>The friend of that persona name in the settings, or the nil id.</summary>
        public static CSteamID Friend(string personaName)
        {
            foreach (SteamFriendSettings friend in SteamAPI.Settings.Friends)
            {
                if (friend.PersonaName == personaName)
                {
                    return new CSteamID(friend.SteamId);
                }
            }
            return new CSteamID(0);
        }

        /// <summary>The lobby that the user (a friend or the local user) is in, or the nil id.</summary>
        public static CSteamID CurrentLobby(CSteamID user)
        {
            return SteamMatchmaking.LobbyOf(user);
        }

        /// <summary>A lobby that the friend owns and is in.</summary>
        public static CSteamID CreateLobby(CSteamID friend, int maxMembers)
        {
            return SteamMatchmaking.CreateLobby(Known(friend), maxMembers);
        }

        public static bool InviteUserToLobby(CSteamID friend, CSteamID lobby, CSteamID invitee)
        {
            return SteamMatchmaking.InviteUserToLobby(Known(friend), lobby, invitee);
        }

        public static EChatRoomEnterResponse JoinLobby(CSteamID friend, CSteamID lobby)
        {
            return SteamMatchmaking.JoinLobby(Known(friend), lobby);
        }

        public static void LeaveLobby(CSteamID friend, CSteamID lobby)
        {
            SteamMatchmaking.LeaveLobby(Known(friend), lobby);
        }

        public static bool SetLobbyData(CSteamID friend, CSteamID lobby, string key, string value)
        {
            return SteamMatchmaking.SetLobbyData(Known(friend), lobby, key, value);
        }

        public static void SetLobbyMemberData(CSteamID friend, CSteamID lobby, string key, string value)
        {
            SteamMatchmaking.SetLobbyMemberData(Known(friend), lobby, key, value);
        }

        public static bool SendLobbyChatMsg(CSteamID friend, CSteamID lobby, byte[] body)
        {
            return SteamMatchmaking.SendLobbyChatMsg(Known(friend), lobby, body, body.Length);
        }

        /// <summary>Only the settings' friends have a client here.</summary>
        private static CSteamID Known(CSteamID friend)
        {
            foreach (SteamFriendSettings known in SteamAPI.Settings.Friends)
            {
                if (known.SteamId == friend.m_SteamID)
                {
                    return friend;
                }
            }
            throw new System.ArgumentException("No friend " + friend + " in the Steam settings.");
        }
    }
}
