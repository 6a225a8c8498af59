using UnityEngine;

/// <summary>
/// Frame-rate-independent lerp: each call closes the fraction 1 - e^(-speed * dt) of the gap, so
/// the approach takes the same time at any frame rate. Without the flag, or with it false, dt is
/// the unscaled frame time; true uses the scaled frame time.
/// </summary>
public static class FRILerp
{
    public static float Lerp(float from, float to, float speed)
    {
        return Lerp(from, to, speed, false);
    }

    public static float Lerp(float from, float to, float speed, bool scaledTime)
    {
        return Mathf.Lerp(from, to, Fraction(speed, scaledTime));
    }

    public static Vector3 Lerp(Vector3 from, Vector3 to, float speed, bool scaledTime)
    {
        return Vector3.Lerp(from, to, Fraction(speed, scaledTime));
    }

    private static float Fraction(float speed, bool scaledTime)
    {
        float dt = scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
        return 1f - Mathf.Exp(-speed * dt);
    }
}
