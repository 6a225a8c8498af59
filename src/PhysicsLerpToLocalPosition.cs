/*
 * Springs local position toward targetPosition. Velocity gains the offset to the target and is
 * then scaled by drag, in FixedUpdate or in Update as useFixedUpdate chooses. Update moves the
 * object by velocity times spring times capped delta time. With hardTarget, a bounce occurs once
 * the object gets farther from its start than the target was: velocity reverses, is scaled by
 * hitFriction, the object snaps to the target and a sound plays. AddForce adds an impulse straight
 * to velocity.
 */
using UnityEngine;

public class PhysicsLerpToLocalPosition : MonoBehaviour
{
    public OneShotSFX hitTargetSound;

    public float hitFriction = 0.5f;

    public float killVelocity = 0.1f;

    public float spring = 10f;

    public float drag = 0.8f;

    public bool useFixedUpdate = true;

    public bool hardTarget;

    public Vector3 targetPosition;

    public bool unscaled;

    private Vector3 velocity;

    private bool targetIsLeftOf;

    private Vector3 startPos;

    /// <summary>
    /// Measured once in Start, so later changes to targetPosition do not change the bounce
    /// distance.
    /// </summary>
    private float startDistToTarget;

    private void Start()
    {
        startPos = base.transform.localPosition;
        startDistToTarget = Vector3.Distance(startPos, targetPosition);
    }

    private void UpdateVelocity()
    {
        Vector3 vector = targetPosition - base.transform.localPosition;
        velocity += vector;
        velocity *= drag;
    }

    private void FixedUpdate()
    {
        if (useFixedUpdate)
        {
            UpdateVelocity();
        }
    }

    public void AddForce(Vector3 force)
    {
        velocity += force;
    }

    private Vector3 DeltaPos()
    {
        // Delta time is capped at 0.05 s, so a long frame cannot move the object by more than 0.05
        // s worth of velocity times spring.
        return velocity * spring * Mathf.Clamp(unscaled ? Time.unscaledDeltaTime : Time.deltaTime, 0f, 0.05f);
    }

    private void Update()
    {
        if (!useFixedUpdate)
        {
            UpdateVelocity();
        }

        Vector3 b = DeltaPos();
        base.transform.localPosition += b;
        // The test is distance from the start in any direction. With start 0 and target 1, it
        // triggers as soon as the object is more than 1 from its start. hitTargetSound must be set
        // when hardTarget is on.
        if (hardTarget && Vector3.Distance(startPos, base.transform.localPosition) > startDistToTarget)
        {
            Debug.Log("SWITCH");
            velocity = -velocity * hitFriction;
            // After the bounce, velocity below killVelocity is zeroed so the object stops at the
            // target.
            if (velocity.magnitude < killVelocity)
            {
                velocity = Vector3.zero;
            }

            hitTargetSound.Play();
            base.transform.localPosition = targetPosition;
        }
    }
}
