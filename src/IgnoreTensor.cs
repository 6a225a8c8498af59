/*
 * Forces the attached Rigidbody's center of mass to its local origin every frame.
 */
using UnityEngine;

public class IgnoreTensor : MonoBehaviour
{
    Rigidbody rig;

    void Start()
    {
        rig = GetComponent<Rigidbody>();
    }
    void Update()
    {
        rig.centerOfMass = Vector3.zero;
    }
}
