/// <summary>
/// Plain sequential values 0 to 2, not bit flags, so they cannot be combined with |.
/// </summary>
public enum ServerFlags : byte
{
    ServerDown,
    IncludeForce,
    IsDamage
}
