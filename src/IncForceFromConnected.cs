using System;
using UnityEngine;

/// <summary>
/// Adds a velocity change in local space on physics steps during frames in which the left mouse
/// button went down.
/// </summary>
public class IncForceFromConnected : MonoBehaviour
{
    public Vector3 mForce;
    private Rigidbody mRigidBody;
    private Boolean mDoShit = false;

    void Start()
    {
        mRigidBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (!mDoShit)
            return;
        mRigidBody.AddRelativeForce(mForce, ForceMode.VelocityChange);
        Debug.Log("Do it");
    }

    private void Update()
    {
        // True only on the press frame, so at most the FixedUpdate steps within that frame apply
        // the push.
        mDoShit = Input.GetMouseButtonDown(0);
    }
}
