/*
 * Each late frame turns this object to face the parent rigidbody's velocity when speed exceeds 2;
 * below that it keeps its last rotation.
 */
using UnityEngine;

public class LookAtVelocity : MonoBehaviour
{
    Rigidbody rig;
    void Start()
    {
        rig = GetComponentInParent<Rigidbody>();
    }

    void LateUpdate()
    {
        if (rig.velocity.magnitude > 2)
        {
            transform.rotation = Quaternion.LookRotation(rig.velocity);
        }
    }
}
