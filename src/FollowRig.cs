using UnityEngine;

/// <summary>
/// Keeps a visual bone on its rig: it follows the target with the offset it had at Start.
/// </summary>
public class FollowRig : MonoBehaviour
{
    public Transform target;

    private Vector3 positionOffset;

    private Quaternion rotationOffset;

    private void Start()
    {
        positionOffset = target.InverseTransformPoint(transform.position);
        rotationOffset = Quaternion.Inverse(target.rotation) * transform.rotation;
    }

    private void LateUpdate()
    {
        transform.position = target.TransformPoint(positionOffset);
        transform.rotation = target.rotation * rotationOffset;
    }
}
