/// <summary>
/// Byte-sized effect a bullet carries. Nothing is 0, so a zero byte means no effect.
/// </summary>
public enum BulletEffectType : byte
{
    Nothing,
    GoodBeat,
    BadBeat
}
