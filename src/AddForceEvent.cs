/*
 * Go applies an instant velocity change of size force to rig, along world up, the rig's forward,
 * or its current direction of motion.
 */
using UnityEngine;

public class AddForceEvent : MonoBehaviour
{
    public Rigidbody rig;
    public float force;
    public ForceDirection forceDirection;

    public void Go()
    {
        Vector3 dir = Vector3.zero;

        if (forceDirection == ForceDirection.up)
            dir = Vector3.up;

        if (forceDirection == ForceDirection.forward)
            dir = rig.transform.forward;

        if (forceDirection == ForceDirection.currentVelocity)
            dir = rig.velocity.normalized;

        // A rig at rest normalizes to a zero vector under currentVelocity, so no force is added.
        rig.AddForce(dir * force, ForceMode.VelocityChange);
    }

    public enum ForceDirection { up, forward, currentVelocity }
}
