using UnityEngine;

/// <summary>
/// Outfit-screen button floating by the menu character. isTooHighUp tells when it sits in the top
/// part of the screen, where a menu opened below it would not fit.
/// </summary>
public class FloatyButton : MonoBehaviour
{
    /// <summary>
    /// Share of the screen height above which the button counts as too high up.
    /// </summary>
    public float tooHighUpAbove = 0.6f;

    public bool isTooHighUp => transform.position.y > Screen.height * tooHighUpAbove;
}
