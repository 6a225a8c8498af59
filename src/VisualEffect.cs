/// <summary>
/// Screen effect ids passed to VisualEffects.AddVisualEffect.
/// </summary>
public static class VisualEffect
{
    public const int CamShake = 2;
}
