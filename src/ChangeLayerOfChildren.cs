/*
 * Moves every object that carries a Collider, on this object or its children, to targetLayer;
 * objects without a collider keep their layer.
 */
using UnityEngine;

public class ChangeLayerOfChildren : MonoBehaviour
{
    public int targetLayer;
    public void Go()
    {
        // Without the includeInactive argument, colliders on inactive objects are not returned.
        Collider[] cs = GetComponentsInChildren<Collider>();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].gameObject.layer = targetLayer;
        }
    }
}
