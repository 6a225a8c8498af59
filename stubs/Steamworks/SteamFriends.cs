// Stand-in for Steamworks.NET (Steamworks): SteamFriends. The persona name and the friends list
// (all immediate friends, each with the app it is playing) come from steam-settings.json.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamAPI.Settings.PersonaName;
        }

        /// <summary>The local user's or a friend's name; "[unknown]" for anyone else, as Steam answers for users it does not know.</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            SteamSettings settings = SteamAPI.Settings;
            if (steamIDFriend.m_SteamID == settings.SteamId)
            {
                return settings.PersonaName;
            }
            SteamFriendSettings friend = Find(steamIDFriend);
            return friend != null ? friend.PersonaName : "[unknown]";
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            SteamSettings settings = SteamAPI.Settings;
            return (iFriendFlags & EFriendFlags.k_EFriendFlagImmediate) != 0 ? settings.Friends.Count : 0;
        }

        /// <summary>The friend at the index, or the nil id when the index is out of range.</summary>
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            SteamSettings settings = SteamAPI.Settings;
            if ((iFriendFlags & EFriendFlags.k_EFriendFlagImmediate) == 0 || iFriend < 0 || iFriend >= settings.Friends.Count)
            {
                return new CSteamID(0);
            }
            return new CSteamID(settings.Friends[iFriend].SteamId);
        }

        /// <summary>True, with the game's id, when the user is a friend who is playing an app.</summary>
        public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
        {
            SteamFriendSettings friend = Find(steamIDFriend);
            pFriendGameInfo = new FriendGameInfo_t();
            if (friend == null || friend.PlayingAppId == 0)
            {
                return false;
            }
            pFriendGameInfo.m_gameID = new CGameID(new AppId_t(friend.PlayingAppId));
            return true;
        }

        private static SteamFriendSettings Find(CSteamID steamID)
        {
            foreach (SteamFriendSettings friend in SteamAPI.Settings.Friends)
            {
                if (friend.SteamId == steamID.m_SteamID)
                {
                    return friend;
                }
            }
            return null;
        }
    }
}
