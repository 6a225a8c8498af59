using System;
using UnityEngine;

/// <summary>
/// Adds a velocity change in local space on the first physics step after the left mouse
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
        mDoShit = false;
        Debug.Log("Do it");
    }

    private void Update()
    {
        // Set on the press frame and kept until the next FixedUpdate step applies the push.
        if (Input.GetMouseButtonDown(0))
            mDoShit = true;
    }
}
