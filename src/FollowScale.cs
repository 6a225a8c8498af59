using UnityEngine;

/// <summary>
/// Copies the target's local scale, times a multiplier, onto this object each time UpdateMe is
/// called (CallOtherUpdate calls it every frame); it does nothing while disabled.
/// </summary>
public class FollowScale : MonoBehaviour
{
    public Transform target;

    public float multiplier = 1f;

    public void UpdateMe()
    {
        if (!enabled)
        {
            return;
        }
        transform.localScale = target.localScale * multiplier;
    }
}
