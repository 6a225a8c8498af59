/*
 * Marker that TerrainPlacer uses to place the objects containing it by these points.
 */
using UnityEngine;

public class TerrainPlacerGroundPoint : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
