/*
 * Sits on a terrain and names the terrain layer painted most strongly at a world position, so
 * footsteps on the terrain can pick their material.
 */
using UnityEngine;

namespace Sonigon
{
    public class SonigonTerrainToTextureName : MonoBehaviour
    {
        private Terrain terrain;

        private void Awake()
        {
            terrain = GetComponent<Terrain>();
        }

        public string GetTerrainLayerNamePosition(Vector3 position)
        {
            TerrainData data = terrain.terrainData;
            Vector3 local = position - terrain.transform.position;
            int resolution = data.alphamapResolution;
            int x = Mathf.Clamp(Mathf.FloorToInt(local.x / data.size.x * resolution), 0, resolution - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt(local.z / data.size.z * resolution), 0, resolution - 1);
            float[,,] weights = data.GetAlphamaps(x, z, 1, 1);
            int strongest = 0;
            for (int i = 1; i < weights.GetLength(2); i++)
            {
                if (weights[0, 0, i] > weights[0, 0, strongest])
                {
                    strongest = i;
                }
            }
            TerrainLayer[] layers = data.terrainLayers;
            return strongest < layers.Length ? layers[strongest].name : "";
        }
    }
}
