/// <summary>
/// Result of a hit: processing either can continue or must return.
/// </summary>
public enum HitEffect
{
    CanContinue,
    MustReturn
}
