/// <summary>
/// Screen effect ids taken by VisualEffects.AddVisualEffect.
/// </summary>
public static class VisualEffectTypes
{
	public const int Blindness = 1;
}
