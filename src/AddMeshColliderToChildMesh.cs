/*
 * On Start, adds a MeshCollider to the first renderer's object, using the mesh of the first
 * MeshFilter found under this object.
 */
using UnityEngine;

public class AddMeshColliderToChildMesh : MonoBehaviour
{
    void Start()
    {
        MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();

        renderer.gameObject.AddComponent<MeshCollider>().sharedMesh = GetComponentInChildren<MeshFilter>().sharedMesh;
    }
}
