/// <summary>
/// The property a curve animation drives: scale, position, rect position or rotation.
/// </summary>
public enum CurveAnimationType
{
    Scale,
    Position,
    RectPosition,
    Rotation
}
