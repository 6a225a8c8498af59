/*
 * Sets the detail resolution of every Terrain in the scene to 256, with 128 per patch, which edits
 * their terrain data.
 */
using UnityEngine;

public class TerrainOptimizer : MonoBehaviour
{

    public void Optimize()
    {
        Terrain[] terrains = FindObjectsOfType<Terrain>();
        for (int i = 0; i < terrains.Length; i++)
        {
            terrains[i].terrainData.SetDetailResolution(256, 128);
        }
    }
}
