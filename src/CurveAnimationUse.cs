/// <summary>
/// When a curve animation is used. None is last (3), so the default 0 is In, not None.
/// </summary>
public enum CurveAnimationUse
{
    In,
    Out,
    Boop,
    None
}
