/*
 * Moves this transform toward target like a damped spring. Delta time is capped at 0.02 s, so a
 * long frame counts as 0.02 s, and useTimeScale picks scaled or unscaled time; target must be set.
 */
using UnityEngine;

public class PhysicsFollow : MonoBehaviour
{
    public float multiplier = 1f;

    private Vector3 velocity;

    public float drag = 1f;

    public float spring = 1f;

    public Transform target;

    public bool useTimeScale = true;

    private void Awake()
    {
    }

    private void Update()
    {
        float num = Mathf.Clamp(useTimeScale ? Time.deltaTime : Time.unscaledDeltaTime, 0f, 0.02f);
        velocity += (target.position - base.transform.position) * num * 50f * spring;
        velocity -= drag * velocity * 20f * num;
        base.transform.position += velocity * 10f * num;
    }
}
