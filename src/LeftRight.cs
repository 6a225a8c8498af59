/// <summary>
/// Any is 0, so an unset value means no side preference.
/// </summary>
public enum LeftRight
{
    Any,
    Left,
    Right
}
