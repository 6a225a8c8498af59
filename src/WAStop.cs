/*
 * Keeps WAOBJ points found under the parent from passing through a plane at this transform, where
 * any point with local z below zero counts as past it. LateUpdate corrects points still moving
 * further past the plane, either snapping them onto it with the inward motion removed (hardStop)
 * or reflecting and scaling their velocity (bounce). FixedUpdate applies drag and a spring push
 * along forward every physics step. WAOBJ velocity is kept in the parent's space, so every read
 * and write converts through transform.parent.
 */
using UnityEngine;
using CurvedRopeProject;
using FMODUnity;

public class WAStop : MonoBehaviour
{
    public float spring;
    public float drag;
    public float bounce;
    public bool hardStop;
    WAOBJ[] waobj;

    /// <summary>
    /// Returns true after destroying this component when a local player exists and the parent
    /// holdable is not held, so Start skips caching the WAOBJ list.
    /// </summary>
    bool RemoveSelfIfPickup()
    {
        var holdable = GetComponentInParent<HoldableObject>();
        if (Player.localPlayer && !holdable.isHeld)
        {
            DestroyImmediate(this);
            return true;
        }
        return false;
    }

    void Start ()
    {
        if (RemoveSelfIfPickup())
            return;
        waobj = transform.parent.GetComponentsInChildren<WAOBJ>();
    }

    void LateUpdate()
    {
        for (int i = 0; i < waobj.Length; i++)
        {
            Vector3 pos = transform.InverseTransformPoint(waobj[i].transform.position);
            // Negative local z means the point lies behind the plane, on the side opposite
            // transform.forward.
            if ( pos.z < 0 )
            {
                Vector3 velocity = transform.parent.TransformDirection(waobj[i].velocity);
                // Only velocity more than 90 degrees from forward, still heading deeper behind the
                // plane, is corrected; a point already moving back out keeps its motion.
                if (Vector3.Angle(velocity, transform.forward) > 90)
                {
                    if (hardStop)
                    {
                        // Projecting out the forward part keeps sliding along the plane but
                        // removes motion into it; pos.z = 0 then snaps the point onto the plane.
                        velocity = Vector3.ProjectOnPlane(velocity, transform.forward);
                        pos.z = 0;
                        waobj[i].transform.position = transform.TransformPoint(pos);
                        waobj[i].Stop(transform.parent.InverseTransformPoint(waobj[i].transform.position));
                    }

                    if (bounce != 0)
                    {
                        // Reflect mirrors the velocity so it points back out, and bounce scales
                        // it, so bounce 0.5 halves the speed. With hardStop also on, the velocity
                        // has no normal part left, so only the scaling changes it.
                        velocity = Vector3.Reflect(velocity, transform.forward);
                        velocity *= bounce;
                        pos.z = 0;
                        waobj[i].transform.position = transform.TransformPoint(pos);
                        waobj[i].Stop(transform.parent.InverseTransformPoint(waobj[i].transform.position));
                    }
                }

                waobj[i].velocity = transform.parent.InverseTransformDirection(velocity);

            }
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < waobj.Length; i++)
        {
            Vector3 pos = transform.InverseTransformPoint(waobj[i].transform.position);
            if (pos.z < 0)
            {
                // Drag is a per-step multiplier, not a subtraction: 0.9 keeps 90% of the velocity
                // each fixed step, and 0 turns drag off.
                if (drag != 0)
                    waobj[i].velocity*= drag;

                if (spring != 0)
                {
                    // The push grows with depth: at pos.z = -0.2 and spring 10, velocity gains 2
                    // along forward each fixed step.
                    float distance = Mathf.Abs(pos.z);
                    waobj[i].velocity += spring * distance * transform.parent.InverseTransformDirection(transform.forward);
                }
            }
        }
    }

}
