/*
 * Memberless marker that TerrainPlacer adds to each group of overlapping objects.
 */
using UnityEngine;

public class TerrainPlacerGroup : MonoBehaviour
{

}
