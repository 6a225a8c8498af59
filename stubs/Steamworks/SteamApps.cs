// Stand-in for Steamworks.NET (Steamworks): SteamApps. The local user is not VAC-banned.
namespace Steamworks
{
    public static class SteamApps
    {
        public static bool BIsVACBanned()
        {
            SteamAPI.RequireInit();
            return false;
        }
    }
}
