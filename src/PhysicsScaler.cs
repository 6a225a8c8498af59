/*
 * Springs the uniform scale toward targetScale, measuring only the x axis. ManagedUpdate
 * integrates velocity with delta time capped at 0.05 s, while FixedUpdate applies drag every
 * physics step even when the scaler is asleep. The scaler sleeps when near the target and slow,
 * and AddForce wakes it.
 */
using UnityEngine;

public class PhysicsScaler : ManagedUpdateObject
{
    public float targetScale;

    public float spring = 1f;

    public float drag = 0.8f;

    private float scaleVelocity;

    private bool isSleeping = true;

    public float clampedSpringDelta = float.MaxValue;

    private float cappedTime;

    public bool IsSleeping
    {
        get
        {
            return isSleeping;
        }
        set
        {
            isSleeping = value;
        }
    }

    public override void ManagedUpdate()
    {
        // Wakes whenever x is more than 0.01 from the target, and sleeps only when it is close and
        // velocity is below 0.01.
        if (Mathf.Abs(targetScale - base.transform.localScale.x) > 0.01f)
        {
            isSleeping = false;
        }
        else if (scaleVelocity < 0.01f)
        {
            isSleeping = true;
        }

        if (!isSleeping)
        {
            cappedTime = Mathf.Clamp(Time.deltaTime, 0f, 0.05f);
            // clampedSpringDelta limits the pull per step, and the default float.MaxValue leaves
            // it unlimited. For example, target 2, x 1, spring 1 and dt 0.02 add 0.02 to velocity.
            scaleVelocity += Mathf.Clamp(targetScale - base.transform.localScale.x, -clampedSpringDelta, clampedSpringDelta) * spring * cappedTime;
            base.transform.localScale += scaleVelocity * Vector3.one * cappedTime;
            // Clamps each axis at zero so a spring overshoot cannot make the scale negative.
            base.transform.localScale = new Vector3(Mathf.Clamp(base.transform.localScale.x, 0f, float.PositiveInfinity), Mathf.Clamp(base.transform.localScale.y, 0f, float.PositiveInfinity), Mathf.Clamp(base.transform.localScale.z, 0f, float.PositiveInfinity));
        }
    }

    public void AddForce(float force)
    {
        scaleVelocity += force;
        isSleeping = false;
    }

    private void FixedUpdate()
    {
        scaleVelocity *= drag;
    }
}
