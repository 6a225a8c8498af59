/// <summary>
/// Byte team sizes. DUO is 2 and comes after SQUAD, so the values are not ordered by size.
/// </summary>
public enum MatchMode : byte
{
    SOLO,
    SQUAD,
    DUO
}
