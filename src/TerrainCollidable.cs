/*
 * Positions a building against the ground and against other buildings. Collide first runs
 * ColCheck, which may destroy this object when its box overlaps something. If the object survives,
 * GoToGround drops it onto the terrain layer and MoveAround nudges it away from any remaining
 * overlaps. Settle is a separate short drop onto whatever lies below.
 */
using UnityEngine;

public class TerrainCollidable : MonoBehaviour
{
    public bool destroyOnOtherRoot;
    public bool moveAround;
    public int destructionPower;

    public bool debug;

    public LayerMask terrainMask;

    public Vector3 buildingSize = new Vector3(8, 10, 8);

    public void Settle()
    {
        // Lifts the object by 5 and casts up to 50 down on all layers; on a miss, or when the hit
        // belongs to this building, the object stays 5 units higher.
        transform.position += Vector3.up * 5;
        Ray ray = new Ray(transform.position, Vector3.down);
        RaycastHit hit = new RaycastHit();
        Physics.Raycast(ray, out hit, 50f);

        if (hit.transform && hit.transform.GetComponentInParent<TerrainCollidable>() != this)
        {
            transform.position = hit.point;
        }
    }

    void GoToGround()
    {
        transform.position += Vector3.up * 100;
        Ray ray = new Ray(transform.position, Vector3.down);
        RaycastHit hit = new RaycastHit();
        // On a miss the object is left 100 units higher than before.
        Physics.Raycast(ray, out hit, 500f, terrainMask);

        if (hit.transform && hit.transform.GetComponentInParent<TerrainCollidable>() != this)
        {
            transform.position = hit.point;
        }
    }

    public void Collide()
    {
        if (ColCheck())
            return;

        GoToGround();
        MoveAround();
    }

    bool ColCheck()
    {
        //CheckBuilding
        Collider[] cols = Physics.OverlapBox(transform.position, (buildingSize) * 0.5f, transform.rotation);

        for (int i = 0; i < cols.Length; i++)
        {
            // Terrain colliders and layer 21 never count as overlaps.
            if (!cols[i].GetComponent<TerrainCollider>() && cols[i].gameObject.layer != 21)
            {

                if (debug)
                    Debug.Log("");
                //Destroy the building as it is colliding with something that is not its own root
                if (destroyOnOtherRoot && cols[i].transform.root != transform.root)
                {
                    // Returning true after the destroy makes Collide stop before it touches the
                    // removed object.
                    DestroyImmediate(gameObject);
                    return true;
                }

                TerrainCollidable tc = cols[i].GetComponentInParent<TerrainCollidable>();

                // This building's own colliders never count as overlaps.
                if (tc == this)
                    continue;

                // Any foreign overlap below a height of 108 destroys the building. Above that
                // height, only an overlapping building with a higher destructionPower does, so
                // equal power keeps both.
                if (transform.position.y < 108)
                {
                    DestroyImmediate(gameObject);
                    return true;
                }

                //If the other building has a destruction power higher, then destroy this building
                if (tc && tc.destructionPower > destructionPower)
                {
                    DestroyImmediate(gameObject);
                    return true;
                }
                
            }
        }

        return false;
    }

    public void MoveAround()
    {
        int iter = 10;
        bool somethingCollided = false;
        while (iter > 0 && !somethingCollided)
        {
            iter--;
            // Each pass is assumed clear and is set false when a foreign overlap is found. The
            // loop therefore runs at most 10 times and moves the object at most 5 units in total.
            somethingCollided = true;

            Collider[] cols;
            // Unlike ColCheck, this box is scaled by localScale.x, so at scale 2 the half extents
            // become (8, 10, 8).
            cols = Physics.OverlapBox(transform.position, buildingSize * 0.5f * transform.localScale.x, transform.rotation);

            //Check if any in our position are this, which means that our base needs a different spot
            for (int i = 0; i < cols.Length; i++)
            {
                if (!cols[i].GetComponent<TerrainCollider>() && cols[i].gameObject.layer != 21)
                {
                    TerrainCollidable tc = cols[i].GetComponentInParent<TerrainCollidable>();

                    if (tc && this == tc)
                        continue;
                    else
                    {
                        somethingCollided = false;
                        //Attemt to move Houses Position
                        Vector3 dir = transform.position - cols[i].transform.position;
                        dir.y = 0;
                        dir = dir.normalized;
                        // Pushes the object 0.5 units horizontally away from the first foreign
                        // collider's pivot; identical pivots give a zero direction and no move.
                        transform.position += dir * 0.5f;
                        break;
                    }
                }
            }
        }
    }
}
