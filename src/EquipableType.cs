/// <summary>
/// Equipable kinds: Parrot (0), KillParticle (1) and Music (2).
/// </summary>
public enum EquipableType
{
    Parrot,
    KillParticle,
    Music
}
