/// <summary>
/// Uint status with a single named member. Any other value received is still valid for this type,
/// but it has no name.
/// </summary>
public enum EQU8ConnectionStatus : uint
{
    ERROR_NONE = 478281728u
}
