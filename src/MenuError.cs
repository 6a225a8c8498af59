/// <summary>
/// Byte menu error. None is 0, so an unset byte means no error.
/// </summary>
public enum MenuError : byte
{
    None,
    Disconnect
}
