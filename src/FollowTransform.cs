using UnityEngine;

/// <summary>
/// Keeps this object at the target's position plus a world-space offset, after the target has
/// moved for the frame. Once the target is destroyed the object stays where it was.
/// </summary>
public class FollowTransform : MonoBehaviour
{
    public Transform target;

    public Vector3 offset;

    private void LateUpdate()
    {
        if (!target)
        {
            return;
        }
        transform.position = target.position + offset;
    }
}
