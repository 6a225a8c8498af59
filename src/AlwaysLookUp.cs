/*
 * Each frame, resets the rotation to face the starting forward direction flattened onto the
 * horizontal plane, which removes any tilt.
 */
using UnityEngine;

public class AlwaysLookUp : MonoBehaviour
{
    Vector3 startRot;
    void Start()
    {
        startRot = transform.forward;
        startRot.y = 0;
    }

    void Update()
    {
        transform.rotation = Quaternion.LookRotation(startRot);
    }
}
