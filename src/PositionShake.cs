/*
 * Springs this transform back toward its parent's position to give a damped shake, run from a
 * managed fixed-update loop. AddShakeWorld kicks the velocity. Each step adds the offset to the
 * parent times spring, scales the velocity by friction, moves the transform by a tenth of it and
 * eases friction back toward 0.7.
 */
using UnityEngine;

public class PositionShake : ManagedFixedUpdateObject
{
    public Vector3 velocity = Vector3.zero;
    public float friction = 0.9f;
    public float spring = 10f;
    private Camera mainCam;
    protected override void Start()
    {
        this.mainCam = base.transform.root.GetComponentInChildren<Camera>();
        base.Start();
    }
    public override void ManagedFixedUpdate()
    {
        Vector3 a = base.transform.parent.position - base.transform.position;
        this.velocity += a * this.spring;
        this.velocity *= this.friction;
        base.transform.position += this.velocity * 0.1f;
        this.friction = Mathf.Lerp(this.friction, 0.7f, Time.fixedDeltaTime * 1f);
    }
    public void AddShakeWorld(Vector3 shake, float newFriction, Vector3 position)
    {
        if (!this.mainCam)
        {
            return;
        }
        // A new friction replaces the current one only if it lies further from 0.7, so the
        // stronger of overlapping settings wins.
        if (Mathf.Abs(newFriction - 0.7f) > Mathf.Abs(this.friction - 0.7f))
        {
            this.friction = newFriction;
        }
        float num = 1f;
        if (position != Vector3.zero)
        {
            num = this.GetMultiplier(position, 15f);
        }
        this.velocity += shake * num;
    }
    private float GetMultiplier(Vector3 pos, float max)
    {
        // Falls off linearly within 15 units of the camera: distance 0 gives 1, 7.5 gives 0.5, and
        // 13.5 or more gives the floor of 0.1. A zero position skips this and uses 1.
        return Mathf.Clamp((max - Vector3.Distance(pos, this.mainCam.transform.position)) / max, 0.1f, 1f);
    }
}
