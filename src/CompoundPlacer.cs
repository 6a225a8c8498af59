/*
 * Drops each direct child onto the ground below it. Go snaps the positions at once, then after at
 * least one frame repeats the pass and also tilts each child to the surface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompoundPlacer : MonoBehaviour
{
    public LayerMask mapMask;
    
    public void Go()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            PlaceObject(transform.GetChild(i).gameObject);
        }

        StartCoroutine(DelaySettle());
    }

    IEnumerator DelaySettle()
    {
        yield return new WaitForSeconds(0.0f);
        for (int i = 0; i < transform.childCount; i++)
        {
            PlaceObject(transform.GetChild(i).gameObject, true);
        }
    }

    public void PlaceObject(GameObject obje, bool setRot = false)
    {
        RaycastHit hit;
        // The ray starts 100 units above the object and runs 1000 units down; with no hit,
        // hit.transform is null and the object stays where it is.
        Physics.Raycast(new Ray(obje.transform.position + Vector3.up * 100, Vector3.down), out hit, 1000f, mapMask);
        
        if (hit.transform)
        {
            obje.transform.position = hit.point + (Vector3.up*0.2f);

            if (setRot)
            {
                // On flat ground with no rotation, -Cross(up, right) is (0, 0, 1), so the rotation
                // stays the same.
                Vector3 n = -Vector3.Cross(hit.normal, obje.transform.right);
                obje.transform.rotation = Quaternion.LookRotation(n, hit.normal);
            }
        }
    }
}
