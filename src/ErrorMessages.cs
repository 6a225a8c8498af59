/// <summary>
/// Fixed, player-facing message strings, each exposed as a static readonly field with no logic
/// around it. They cover test-build notices, anti-cheat launch or detection failures, bans and
/// temporary bans, failed or timed-out authentication, and kicks. They also cover version
/// mismatches with the update service or a host, a missing platform client, login failure, server
/// disconnects, failed or busy matchmaking, and failed rejoins. Two pairs share nearly the same
/// wording: the invalid-auth and cache-invalid kicks, and the 15 minute ban messages for timeouts
/// and first cheat detection.
/// </summary>
public static class ErrorMessages
{
    #region Fields

    public static readonly string TEST_VERSION = "This is a test version, this version does not represent the final product!";
    public static readonly string VAC_BANNED = "You're VAC banned. This means that you are not allowed to play TABG online.";

    public static readonly string AC_LAUNCH_FAILURE = "Failed to launch Anti Cheat. Please restart the game in order to reboot Anti Cheat!";

    public static readonly string KICK_INVALID_AUTH = "Failed authentication! Please try again.";

    public static readonly string KICK_BAN = "You are banned and therefore no longer allowed to play online.";

    public static readonly string KICK_CACHE_INVALID = "Failed authentication, please try again!";
    public static readonly string KICK_CACHE_TIMEOUT = "Authentication timeout, please try again!";

    public static readonly string KICK_TIMEOUT_1 = "You were kicked from the game! If you were doing something naughty, please stop it, otherwise try again!";
    public static readonly string KICK_TIMEOUT_15 = "You have been given a temporary 15 minute ban, come back in a while. If you were doing something you shouldn't have, please stop.";

    public static readonly string KICK_AGENT_TURNED_OFF = "Could not detect Anti Cheat, please restart the game in order to reboot Anti Cheat!";
    public static readonly string INVALID_VERSION = "You are running an old version of TABG. Please exit the game and restart Steam to allow it to update TABG";
    public static readonly string INVALID_VERSION_STEAM = "You are running a different version of TABG than the host. Cannot join lobby";
    public static readonly string PERMISSION_DENIED = "Permission to play denied. Please try again!";
    public static readonly string STEAM_UNINITIALIZED = "Could not detect Steam. Please restart the game using Steam!";
    public static readonly string DISCONNECTED_BY_SERVER = "You were disconnected by the server.";
    public static readonly string FAILED_PLAYFAB_LOGIN = "Login to playfab failed!";

    public static readonly string MATCHMAKING_FAILED = "Matchmaking failed, please try again! If it still doesn't work try pressing the Reload Menu button first.";
    public static readonly string STILL_CONNECTING_TO_MASTER = "Still connecting to region master server, wait until number of players is displayed in the bottom right before pressing Ready.";
    public static readonly string SERVERS_BUSY = "The server is busy, try again in a little while.";

    public static readonly string REJOIN_FAILED = "Failed To Rejoin!";

    public static readonly string KICK_FIRST_TIME_USING_CHEAT = "Cheat attempt detected, you have been temporarily banned for 15 minutes. If you try something naughty again it will result in a permanent ban.";
    public static readonly string KICK_FIRST_TIME_USING_CHEAT_After = "Previous 15 minute temporary ban detected, come back in a while, and stop doing anything naughty that led up to this temporary ban.";
}
#endregion
