/*
 * Wobbles an object, in practice the camera rig, with a damped spring. FixedUpdate adds angular
 * velocity that pulls its forward and up back toward world forward and up. LateUpdate damps that
 * velocity with friction and applies it as a rotation. AddShake and AddShakeWorld add impulses to
 * the same velocity, scaled down with distance from the camera found under the root. Friction
 * drifts back to 0.7 over time, and an impulse only replaces it when its own friction is further
 * from 0.7 than the current one.
 */
using UnityEngine;

public class WobbleShake : MonoBehaviour
{
    public Vector3 velocity = Vector3.zero;

    public float friction = 0.9f;

    public float movementMultiplier = 10f;

    private Camera mainCam;

    private void Start()
    {
        mainCam = base.transform.root.GetComponentInChildren<Camera>();
    }

    private void LateUpdate()
    {
        velocity *= friction;
        // Delta time is capped at 0.02, so a long frame cannot rotate further than a 50 fps frame
        // would.
        base.transform.Rotate(velocity * 70f * Mathf.Clamp(Time.deltaTime, 0f, 0.02f), Space.World);
    }

    private void FixedUpdate()
    {
        Vector3 forward = Vector3.forward;
        // The cross product gives the axis that turns forward back toward world forward, and the
        // angle in degrees sets how hard it pulls.
        Vector3 vector = Vector3.Cross(base.transform.forward, forward).normalized * Vector3.Angle(base.transform.forward, forward);
        forward = Vector3.up;
        Vector3 vector2 = Vector3.Cross(base.transform.up, forward).normalized * Vector3.Angle(base.transform.up, forward);
        velocity += (vector + vector2) * movementMultiplier * 40f * Time.fixedDeltaTime;
        // Eases friction back toward 0.7 at roughly one unit per second after a shake has changed
        // it.
        friction = Mathf.Lerp(friction, 0.7f, Time.fixedDeltaTime * 1f);
    }

    public void AddShake(Vector3 shake, float newFriction, Vector3 position, float rangeMultiplier = 1f)
    {
        if (!mainCam)
        {
            return;
        }
        // A range multiplier of 0 places the source 2 units in front of the camera. Then max is 25
        // and the falloff is (25-2)/25 = 0.92.
        if (rangeMultiplier == 0f)
        {
            position = mainCam.transform.position + mainCam.transform.forward * 2f;
        }
        // Screen-style shake: x turns around the world y axis and y turns around negative x.
        Vector3 b = new Vector3(0f - shake.y, shake.x, shake.z);
        if (Mathf.Abs(newFriction - 0.7f) > Mathf.Abs(friction - 0.7f))
        {
            friction = newFriction;
        }
        float num = 1f;
        // A zero position means no distance falloff, so the full impulse applies.
        if (position != Vector3.zero)
        {
            num = GetMultiplier(position, 25f * (1f + shake.magnitude * rangeMultiplier * 0.1f));
        }
        velocity += b * num;
    }

    public void AddShakeWorld(Vector3 shake, float newFriction, Vector3 position, float rangeMultiplier = 1f)
    {
        if (!mainCam)
        {
            return;
        }
        if (rangeMultiplier == 0f)
        {
            position = mainCam.transform.position + mainCam.transform.forward * 2f;
        }
        shake = mainCam.transform.InverseTransformDirection(shake);
        // The world shake is first turned into camera space. Its vertical and forward parts always
        // pitch in the same direction, and its sideways part yaws.
        Vector3 b = new Vector3(0f - Mathf.Abs(shake.z + shake.y), 0f - shake.x, 0f);
        if (Mathf.Abs(newFriction - 0.7f) > Mathf.Abs(friction - 0.7f))
        {
            friction = newFriction;
        }
        float num = 1f;
        if (position != Vector3.zero)
        {
            num = GetMultiplier(position, 25f * (1f + shake.magnitude * rangeMultiplier * 0.1f));
        }
        velocity += b * num;
    }

    private float GetMultiplier(Vector3 pos, float max)
    {
        // Linear falloff: with max 25, a source 10 units away gives (25-10)/25 = 0.6, and 25 units
        // or more gives 0.
        return Mathf.Clamp((max - Vector3.Distance(pos, mainCam.transform.position)) / max, 0f, 1f);
    }
}
