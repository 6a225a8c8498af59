/// <summary>
/// Byte tag for the shape of a synced value, for example Vector3Vector3 is 4. None is 0.
/// </summary>
public enum SyncProjectileDataType : byte
{
    None,
    Int,
    String,
    Vector3,
    Vector3Vector3,
    Float,
    Bool,
    RigidBody,
    RigidBodyVector3,
    Byte,
    ByteBool
}
