/// <summary>
/// Attachment kinds, one value each for Scope, Muzzle and Utlity.
/// </summary>
public enum AttatchmentType
{
    Scope,
    Muzzle,
    Utlity
}
