/*
 * Animates local position by one fixed step each time UpdateAnim is called, since the class has no
 * update of its own. After a delay it either plays a curve on y and fires slamEvent once after
 * eventTime, or springs toward localTarget with capped acceleration and drag.
 */
using UnityEngine;
using UnityEngine.Events;

public class PhysicsLerp : MonoBehaviour
{
    private Vector3 velocity = Vector3.zero;

    public float drag = 0.8f;

    public float multiplier = 1f;

    public bool useCurve;

    public AnimationCurve curve;

    public float delay2 = 5f;

    public float eventTime = 4f;

    public Vector3 localTarget;

    private Vector3 start;

    public float cap;

    public float delay;

    private Vector3 acceleration;

    private float counter;

    public UnityEvent slamEvent;

    private bool hasCalledEvent;

    public bool done;

    private void Awake()
    {
        start = base.transform.localPosition;
    }

    public void UpdateAnim()
    {
        delay -= Time.fixedDeltaTime;
        // delay counts down on every call, and nothing moves until it drops below -delay2. With
        // delay 1 and delay2 5, motion starts after six seconds' worth of fixed steps.
        if (delay + delay2 > 0f)
        {
            return;
        }

        if (useCurve)
        {
            counter += Time.fixedDeltaTime;
            float y = curve.Evaluate(counter);
            // Curve mode sets x and z to zero, ignoring both the starting position and
            // localTarget.
            base.transform.localPosition = new Vector3(0f, y, 0f);
            if (counter > eventTime && !hasCalledEvent)
            {
                hasCalledEvent = true;
                slamEvent.Invoke();
            }

            return;
        }

        acceleration = localTarget - base.transform.localPosition;
        // A cap of 0 means the acceleration is not capped.
        if (cap != 0f && acceleration.magnitude > cap)
        {
            acceleration = acceleration.normalized * cap;
        }

        velocity += acceleration;
        // Drag multiplies velocity on every call, so the default 0.8 keeps 80 percent of it.
        velocity *= drag;
        base.transform.localPosition += velocity * multiplier * Time.fixedDeltaTime;
    }
}
