/// <summary>
/// Byte stat keys. None is 0 and PlayerLevel is 6.
/// </summary>
public enum PlayFabStats : byte
{
    None,
    PlayerKills,
    PlayerDeaths,
    PlayerMatchWins,
    PlayerMatchLosses,
    PlayerXP,
    PlayerLevel
}
