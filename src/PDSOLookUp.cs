/*
 * Each physics step, applies torque about the axis between the object's up direction and world up,
 * scaled by the angle in degrees, which turns the object back upright.
 */
using UnityEngine;

public class PDSOLookUp : MonoBehaviour
{
    private Rigidbody rig;

    public float force;

    private void Start()
    {
        rig = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (rig)
        {
            rig.AddTorque(Vector3.Cross(base.transform.up, Vector3.up) * Vector3.Angle(base.transform.up, Vector3.up) * force);
        }
    }
}
