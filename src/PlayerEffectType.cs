/// <summary>
/// Byte effect kinds. MovementSlow is 0, so a zero byte reads as MovementSlow.
/// </summary>
public enum PlayerEffectType : byte
{
    MovementSlow,
    Fire,
    Storm,
    Poison,
    AssassinPoison,
    Hover,
    PullPlayer
}
