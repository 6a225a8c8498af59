/*
 * DoCollide calls Collide on every TerrainCollidable on this object and its children.
 */
using UnityEngine;

public class CollideChildren : MonoBehaviour
{
    private void DoCollide()
    {
        TerrainCollidable[] cs = GetComponentsInChildren<TerrainCollidable>();
        foreach (TerrainCollidable terrainCollidable in cs)
        {
            terrainCollidable.Collide();
        }
    }
}
