/*
 * At Start, registers this object by its x and z position with the scene's streaming singleton, in
 * the world, mid or prop chunk grid chosen by chunkType. If no singleton exists, it logs an error
 * and does nothing. The streaming side then calls Enter and Exit to show or hide the object.
 */
using UnityEngine;

public class ChunkObject : MonoBehaviour
{
    public ChunkingBehaviour chunkingBehaviour;
    public ChunkType chunkType;
    public bool isTerrain;

    public enum ChunkType
    {
        World,
        Mid,
        Prop
    }

    public enum ChunkingBehaviour
    {
        ActiveWhenPlayerClose,
        ActiveWhenPlayerFar
    }

    void Start()
    {
        SoltanixStreaming streaming = SoltanixStreaming.instance;
        if (streaming == null)
        {
            Debug.LogError("There is no streaming object in this scene, please advise...");
            return;
        }

        if (chunkType == ChunkType.World)
        {
            if (isTerrain)
            {
                // Terrain positions sit at a corner, so half a chunk is added to key the terrain
                // by its centre. With a chunk size of 128, a terrain at (0, 0) registers at (64,
                // 64).
                streaming.worldChunks.AddObject(this, new Vector2(transform.position.x + (streaming.worldChunks.chunksSize * 0.5f), transform.position.z + (streaming.worldChunks.chunksSize * 0.5f)));
            }
            else
            {
                streaming.worldChunks.AddObject(this, new Vector2(transform.position.x, transform.position.z));
            }
        }

        if (chunkType == ChunkType.Mid)
        {
            streaming.midChunks.AddObject(this, new Vector2(transform.position.x, transform.position.z));
        }

        if (chunkType == ChunkType.Prop)
        {
            streaming.propChunks.AddObject(this, new Vector2(transform.position.x, transform.position.z));
        }
    }

    public virtual void Exit()
    {
        // Exit hides objects that are active when the player is close and shows those that are
        // active when far; Enter does the reverse.
        gameObject.SetActive(chunkingBehaviour != ChunkingBehaviour.ActiveWhenPlayerClose);
    }

    public virtual void Enter()
    {
        gameObject.SetActive(chunkingBehaviour == ChunkingBehaviour.ActiveWhenPlayerClose);
    }
}
