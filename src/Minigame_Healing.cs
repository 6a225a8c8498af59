using UnityEngine;

/// <summary>
/// The healing minigame screen; isHealing is true while it is open.
/// </summary>
public class Minigame_Healing : MonoBehaviour
{
    public static bool isHealing;

    private void OnEnable()
    {
        isHealing = true;
    }

    private void OnDisable()
    {
        isHealing = false;
    }
}
