/*
 * PlaceCompound snaps this object's children onto the "Terrain" layer. GroupObjets first gathers
 * children whose box colliders overlap under new TerrainPlacerGroup objects, so overlapping parts
 * move as one. PlaceObjects then lowers each direct child, using its ground points if it has any,
 * or otherwise its lowest collider bottom.
 */
using UnityEngine;

public class TerrainPlacer : MonoBehaviour
{
    void Start()
    {

    }

    public void PlaceCompound()
    {
        GroupObjets();
        PlaceObjects();
    }

    private void PlaceObjects()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform currentChild = transform.GetChild(i);
            TerrainPlacerGroundPoint[] groundPoints = currentChild.GetComponentsInChildren<TerrainPlacerGroundPoint>();

            if (groundPoints == null || groundPoints.Length == 0)
            {
                PlaceObjectWithoutGroundPoints(currentChild);
                continue;
            }
            
            PlaceObjectWithGroundPoints(currentChild);
        }
    }

    private void PlaceObjectWithGroundPoints(Transform currentChild)
    {
        TerrainPlacerGroundPoint[] groundpoints = currentChild.GetComponentsInChildren<TerrainPlacerGroundPoint>();

        // Each point moves the whole child, and each ray starts from the point's current position.
        // With points 3 and 5 above ground, the first drop of 3 leaves the second point 2 above,
        // and it then drops the child 2 more. The point with the most clearance therefore ends on
        // the ground.
        foreach (TerrainPlacerGroundPoint point in groundpoints)
        {
            Ray ray = new Ray(point.transform.position, Vector3.down);
            RaycastHit hit = new RaycastHit();
            Physics.Raycast(ray, out hit, 1000000, LayerMask.GetMask("Terrain"));

            if (hit.transform)
            {
                currentChild.position += Vector3.down * hit.distance;
            }
        }
    }

    private void PlaceObjectWithoutGroundPoints(Transform currentChild)
    {
        Vector3 position = Vector3.zero;
        Collider[] collidersInChildren = currentChild.GetComponentsInChildren<Collider>();
        float minimumYCoord = float.MaxValue;
        for (int x = 0; x < collidersInChildren.Length; x++)
        {
            // The average of the collider pivots gives the horizontal ray origin, and the lowest
            // bounds bottom gives the height.
            position += collidersInChildren[x].transform.position / collidersInChildren.Length;

            if (collidersInChildren[x].bounds.min.y < minimumYCoord)
                minimumYCoord = collidersInChildren[x].bounds.min.y;
        }
        // Starting 0.2 above the lowest bottom still catches terrain up to 0.2 above it; with a
        // bottom at 10 and a hit at 7.5, the child drops by 2.5.
        position.y = minimumYCoord + 0.2f;

        Ray ray = new Ray(position, Vector3.down);
        RaycastHit hit = new RaycastHit();
        Physics.Raycast(ray, out hit, 1000000, LayerMask.GetMask("Terrain"));

        if (hit.transform)
        {
            currentChild.position += Vector3.up * (hit.point.y - minimumYCoord);
        }
    }

    public void GroupObjets()
    {
        BoxCollider[] m_cols = GetComponentsInChildren<BoxCollider>();

        for (int i = 0; i < m_cols.Length; i++)
        {
            for (int j = 0; j < m_cols.Length; j++)
            {
                if (i != j)
                {

                    Collider col0 = m_cols[i];
                    Collider col1 = m_cols[j];
                    float dist = 0;
                    Vector3 dir = Vector3.zero;

                    // Every ordered pair is tested, so each overlapping pair reaches PlaceInGroup
                    // twice; on the second call both colliders are already in the same group and
                    // nothing changes.
                    Physics.ComputePenetration(
                      col0, col0.transform.position, col0.transform.rotation,
                      col1, col1.transform.position, col1.transform.rotation,
                      out dir, out dist);


                    // Only positive penetration groups a pair, since colliders that merely touch
                    // report 0.
                    if (dist > 0f)
                    {
                        PlaceInGroup(col0, col1);
                    }

                }
            }
        }
    }

    private void PlaceInGroup(Collider collider1, Collider collider2)
    {
        TerrainPlacerGroup group1 = collider1.GetComponentInParent<TerrainPlacerGroup>();
        TerrainPlacerGroup group2 = collider2.GetComponentInParent<TerrainPlacerGroup>();

        // Two different groups are merged; if only one collider has a group, that group absorbs
        // the other; otherwise a new group is made under this placer at collider1's position.
        if (group1 && group2 && group1 != group2)
        {
            MergeGroups(group1, group2);
            return;
        }

        if (group1)
        {
            MoveColliderIntoGroup(collider2, group1);
            return;
        }

        if (group2)
        {
            MoveColliderIntoGroup(collider1, group2);
            return;
        }

        GameObject newGroup = new GameObject("Terrain Placer Group");
        newGroup.transform.SetParent(transform);
        newGroup.transform.position = collider1.transform.position;

        TerrainPlacerGroup group = newGroup.AddComponent<TerrainPlacerGroup>();
        MoveColliderIntoGroup(collider1, group);
        MoveColliderIntoGroup(collider2, group);
    }

    private void MoveColliderIntoGroup(Collider collider, TerrainPlacerGroup group)
    {
        // Reparents the top-level object holding the collider, so all of its parts move together.
        Transform top = collider.transform;
        // Climbs to the ancestor directly under this placer or the group, so a collider on a door
        // under a house moves the whole house.
        while (top.parent != null && top.parent != transform && top.parent != group.transform)
            top = top.parent;
        top.SetParent(group.transform);
    }

    private void MergeGroups(TerrainPlacerGroup group1, TerrainPlacerGroup group2)
    {
        // The loop runs backwards because reparenting removes children from group1 and shifts
        // later indices; the emptied group1 is then destroyed.
        for (int i = group1.transform.childCount - 1; i >= 0; i--)
        {
            group1.transform.GetChild(i).transform.SetParent(group2.transform);
        }

        DestroyImmediate(group1.gameObject);
    }
}
