/// <summary>
/// Byte reason a round ended. TimeOut is 0, so a zero byte reads as TimeOut.
/// </summary>
public enum RoundOverCause : byte
{
    TimeOut,
    Kill,
    BombExploded,
    BombDefused
}
