/*
 * Creates one prefab copy for each existing child, placed at a fixed offset from that child and
 * set up as a world chunk object that is active when the player is far. The copies are tracked so
 * that DestoryLODMeshes can remove them with DestroyImmediate.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenerateLODMeshes : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> lods = new List<GameObject>();
    public GameObject prefab;
    

    public void DestoryLODMeshes()
    {
        if(lods != null)
        {
            foreach(GameObject l in lods)
            {
                if(l)
                    DestroyImmediate(l.gameObject);
            }

            lods.Clear();
        }
    }

    public void GenerateLODMehes()
    {
        // Old copies are destroyed first, so repeated generation does not stack duplicates.
        DestoryLODMeshes();

        // The count is read before spawning: each copy is parented here and goes after the
        // original children, so indices below count still point at the originals.
        int count = transform.childCount;

        for(int i = 0; i < count;i++)
        {
            Transform trans = Instantiate(prefab, transform).transform;

            // Each copy sits at its child's position plus (128, 92, 128).
            trans.transform.position = transform.GetChild(i).position + new Vector3(128f, 92f, 128f);

            ChunkObject obj = trans.gameObject.AddComponent<ChunkObject>();
            obj.isTerrain = false;
            obj.chunkingBehaviour = ChunkObject.ChunkingBehaviour.ActiveWhenPlayerFar;
            obj.chunkType = ChunkObject.ChunkType.World;

            lods.Add(trans.gameObject);
        }
    }
}
