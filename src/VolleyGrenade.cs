/*
 * Plays a grenade volley. Start records each MoveTransform child's local position and runs
 * PlayEffect. PlayEffect springs move upward while turning it to face up, grows scaler1 and
 * spreads the arrows with its scale, then launches each arrow after a random delay. Finally it
 * shrinks scaler1 to zero. Each arrow is pushed backward along arrowMoveCurve and then handed to
 * its own MoveTransform and RaycastTrail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VolleyGrenade : MonoBehaviour
{
    public float moveUpSpring = 1;
    MoveTransform[] arrows;
    Vector3[] startPositions;

    public Transform arrowHolder;
    public Transform move;
    public PhysicsScaler scaler1;
    public AnimationCurve arrowMoveCurve;
    public LayerMask mask;

    void Start()
    {
        arrows = GetComponentsInChildren<MoveTransform>();
        startPositions = new Vector3[arrows.Length];
        for (int i = 0; i < startPositions.Length; i++)
        {
            startPositions[i] = arrows[i].transform.localPosition;
        }
        StartCoroutine(PlayEffect());
    }

    void Update()
    {

    }

    IEnumerator PlayEffect()
    {
        Vector3 targetPos = transform.position + Vector3.up * 12;

        RaycastHit hit;
        // The default target is 12 units up. If something on mask lies within 8 units overhead,
        // the target is 0.6 below it: a ceiling at 5 gives 4.4.
        Physics.Raycast(new Ray(transform.position, Vector3.up), out hit, 8, mask);
        if (hit.transform)
        {
            targetPos = transform.position + (hit.distance - 0.6f) * Vector3.up;
        }

        float t = 0;
        Vector3 velocity = Vector3.zero;
        Vector3 torque = Vector3.zero;

        while (t < 0.25f)
        {
            t += Time.deltaTime;

            // The axis is perpendicular to forward and up and scaled by the angle in degrees, so
            // the torque turns forward toward up. Damping by 0.7 each frame keeps it from
            // overshooting.
            Vector3 axis = Vector3.Cross(move.forward, Vector3.up) * Vector3.Angle(move.forward, Vector3.up);
            torque += axis * Time.deltaTime * 400;
            torque *= 0.7f;
            move.Rotate(torque * Time.deltaTime, Space.World);

            Vector3 pos = targetPos - move.position;
            // Clamping to 1 caps the pull when far away, and multiplying by 0.85 damps velocity
            // each frame.
            pos = Vector3.ClampMagnitude(pos, 1);

            velocity += pos * Time.deltaTime * 1.3f * moveUpSpring;
            velocity *= 0.85f;

            move.position += velocity * Time.deltaTime;
            yield return null;
        }

        move.transform.rotation = Quaternion.LookRotation(Vector3.up);
        scaler1.targetScale = 300;

        t = 0;

        while (t < 0.1f)
        {
            t += Time.deltaTime;

            // Arrow offsets scale with scaler1's x scale divided by 26, so they spread out as it
            // grows toward 300.
            float scale = scaler1.transform.localScale.x / 26;
            for (int i = 0; i < startPositions.Length; i++)
            {
                arrows[i].transform.localPosition = startPositions[i] * scale * 1;
            }

            yield return null;
        }


        for (int i = 0; i < arrows.Length; i++)
        {
            // Each arrow fires after its own random delay between 0 and 2 seconds.
            StartCoroutine(ShootArrow(arrows[i].transform, Random.Range(0f, 2f)));
        }

        t = 0;

        while (t < 0.1f)
        {
            t += Time.deltaTime;

            float scale = scaler1.transform.localScale.x / 26;
            for (int i = 0; i < startPositions.Length; i++)
            {
                arrows[i].transform.localPosition = startPositions[i] * scale * 1;
            }

            yield return null;
        }

        yield return new WaitForSeconds(2);

        // The volley shrinks away 2 seconds after the last spread step.
        scaler1.targetScale = 0;
        yield return new WaitForSeconds(1);
    }

    IEnumerator ShootArrow(Transform target, float delay)
    {
        yield return new WaitForSeconds(delay);

        float t = 0;

        float lastValue = 0;

        // Runs until the time of the curve's last key, so the curve needs at least one key.
        while (t < arrowMoveCurve.keys[arrowMoveCurve.keys.Length - 1].time)
        {
            // Adds only the curve's change since the last frame. The total backward move equals
            // the last evaluated value.
            float amount = arrowMoveCurve.Evaluate(t) - lastValue;
            target.position += -target.forward * amount;
            lastValue = arrowMoveCurve.Evaluate(t);

            t += Time.deltaTime;
            yield return null;
        }

        // After the curve ends, the arrow's own movement and trail take over.
        target.GetComponent<MoveTransform>().enabled = true;
        target.GetComponent<RaycastTrail>().enabled = true;
    }
}
