/// <summary>
/// Byte weapon effects. Tase is 0, so a zero byte reads as Tase.
/// </summary>
public enum WeaponEffect : byte
{
    Tase,
    Skydiving,
    Misc,
    PlayerEffectVector3
}
