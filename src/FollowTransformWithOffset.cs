using UnityEngine;

/// <summary>
/// Keeps this object at the target's position plus a fixed world offset.
/// </summary>
public class FollowTransformWithOffset : MonoBehaviour
{
    public Component m_target;

    public Vector3 m_offset;

    private void LateUpdate()
    {
        if (m_target)
        {
            transform.position = m_target.transform.position + m_offset;
        }
    }
}
