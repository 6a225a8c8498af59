/// <summary>
/// Int is 0 here but 1 in SyncProjectileDataType, so members with the same name have different
/// numbers in the two enums.
/// </summary>
public enum SyncProjectileFunctions : byte
{
    Int,
    String,
    Vector3,
    Float,
    Bool,
    RigidBody
}
