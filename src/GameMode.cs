/// <summary>
/// Byte-sized game modes. BattleRoyale is 0, so an unset byte reads as BattleRoyale.
/// </summary>
public enum GameMode : byte
{
    BattleRoyale,
    Brawl,
    Test,
    Bomb,
    Deception,
    HUNGERGAMES
}
