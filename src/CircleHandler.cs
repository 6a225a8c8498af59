/*
 * Drives the circle transform with damped springs: its height moves toward 1 while IsOut and
 * toward 0 otherwise, and its scale moves toward 0.15. Update adds the spring force and moves the
 * circle, while FixedUpdate decays both velocities. Setup points the follow component at a pickup.
 */
using UnityEngine;

public class CircleHandler : MonoBehaviour
{
    public Transform circle;
    public FollowTransformWithOffset follow;

    private float scaleVel;
    private float posVel;
    public bool IsOut;

    bool canBoop = true;

    public void Setup(Pickup pickup)
    {
        follow = GetComponent<FollowTransformWithOffset>();
        follow.m_target = pickup;
    }

    // Update is called once per frame
    void Update()
    {
        // Capping the step at 0.03 seconds keeps one long frame from overshooting the spring.
        float dt = Mathf.Clamp(Time.deltaTime, 0, 0.03f);
        if (IsOut)
        {
            posVel += (1-circle.localPosition.y) * dt;
            canBoop = true;
        }
        else
        {
            posVel += (0 - circle.localPosition.y) * dt;
        }
        circle.position += Vector3.up * posVel * dt * 120;

        scaleVel += (0.15f - circle.localScale.x) * dt;
        circle.localScale += Vector3.one * scaleVel * dt * 120;
    }

    void FixedUpdate()
    {
        posVel *= 0.8f;
        scaleVel *= 0.85f;
    }

    public void Boop()
    {
    }
}
