/// <summary>
/// Byte weapon class: Gun is 0 and Melee is 1.
/// </summary>
public enum WeaponType : byte
{
    Gun,
    Melee
}
