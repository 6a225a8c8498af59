/*
 * Drops this object onto the ground below it from an inspector button. It lifts the object by
 * upAmount, tilts it toward the surface normal by lerpToNormalAmount, and then lowers it by the
 * longest downward ray distance among its NeedGroundPoint children, or from itself when it has
 * none.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class GoToGround : MonoBehaviour
{
    public float upAmount = 500f;
    public float lerpToNormalAmount = 0f;

    public LayerMask mask;

    [Button]
    public void DoGoToGround()
    {
        // Lifting first lets the rays start above terrain the object may be sunk into.
        transform.position += Vector3.up * upAmount;

        float longestDist = 0;

        if (lerpToNormalAmount != 0)
        {
            RaycastHit normalHit = new RaycastHit();
            if (Physics.Raycast(new Ray(transform.position, Vector3.down), out normalHit, 5000, mask))
            {
                // These are forward directions along the hit surface and along flat ground, both
                // perpendicular to the object's right; 0.5 gives a rotation halfway between them.
                Vector3 tangentAft = -Vector3.Cross(normalHit.normal, transform.right);
                Vector3 tangentReal = -Vector3.Cross(Vector3.up, transform.right);

                transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(tangentReal, Vector3.up), Quaternion.LookRotation(tangentAft, normalHit.normal), lerpToNormalAmount);
            }
        }

        NeedGroundPoint[] groundPointTest = GetComponentsInChildren<NeedGroundPoint>();

        List<Transform> wheels = new List<Transform>();

        for (int i = 0; i < groundPointTest.Length; i++)
        {
            wheels.Add(groundPointTest[i].transform);
        }

        if (wheels.Count == 0)
            wheels.Add(transform);

        for (int i = 0; i < wheels.Count; i++)
        {
            Ray ray = new Ray(wheels[i].transform.position, Vector3.down);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(ray, out hit, 5000, mask))
            {
                float dist = Vector3.Distance(hit.point, wheels[i].transform.position);
                // The largest drop wins: rays of 3 and 5 move the object down 5, which puts the
                // second point on its hit and the first 2 units below its hit.
                if (dist > longestDist && hit.point.y < wheels[i].transform.position.y)
                    longestDist = dist;
            }
        }

        // With no hit under any point, the object only comes down 10, so with the default lift of
        // 500 it ends 490 above where it started.
        if (longestDist == 0)
        {
            transform.position -= Vector3.up * 10;
            return;
        }

        transform.position += Vector3.down * longestDist;
    }
}
