/*
 * Drives the look of a wheel: it eases the steering angle toward the player's horizontal input and
 * spins the first child by the body's forward speed. Both are skipped while the parent Rigidbody
 * is kinematic.
 */
using UnityEngine;

public class WheelVisualizer : MonoBehaviour
{
    public float turnAmount = 1f;

    private Rigidbody rig;

    public float spinAmount;

    private float turn;

    private GenericInputHandler input;

    private float inputVelocity;

    private void Start()
    {
        rig = GetComponentInParent<Rigidbody>();
        input = GetComponentInParent<GenericInputHandler>();
    }

    private void Update()
    {
        if (!rig.isKinematic)
        {
            // Moves about 5 times per second toward the input, so steering visibly settles rather
            // than snapping.
            turn = Mathf.Lerp(turn, input.inputDirection.x, Time.deltaTime * 5f);
            // Full input of 1 with turnAmount 1 gives 20 degrees of yaw, and -1 gives -20.
            transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, turn * 20f * turnAmount, 0f);
            // Uses only the local forward speed, so reversing spins the tire backwards.
            transform.GetChild(0).Rotate(Vector3.right * spinAmount * Time.deltaTime * rig.transform.InverseTransformDirection(rig.velocity).z, Space.Self);
        }
    }
}
