/*
 * On start, reparents each child to the Terrain whose position, offset by 128 on x and z, lies
 * nearest to it.
 */
using UnityEngine;

public class ChunkChildren : MonoBehaviour
{
    void Start()
    {
        Terrain[] terrains = FindObjectsOfType<Terrain>();
        // Runs backward because SetParent removes the child from this transform, which shifts the
        // later indices.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform closestTerrain = null;
            float closestDistance = 100000f;
            for (int j = 0; j < terrains.Length; j++)
            {
                float distance = Vector3.Distance(transform.GetChild(i).position,
                    terrains[j].transform.position + Vector3.forward * 256f * 0.5f + Vector3.right * 256f * 0.5f);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestTerrain = terrains[j].transform;
                }
            }
            // If no terrain is nearer than 100000 units, closestTerrain stays null and the child
            // moves to the scene root.
            transform.GetChild(i).SetParent(closestTerrain);
        }
    }
}
