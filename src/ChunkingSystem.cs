/*
 * Keeps a flat array of chunk parents and terrains for a 2048-unit square world centred on the
 * origin, split into 16 × 16 chunks of 128 units. It also maps world positions to chunk
 * coordinates, and Awake hides every chunk.
 */
using System.Runtime.Remoting;
using UnityEngine;

public class ChunkingSystem : MonoBehaviour
{
    [System.Serializable]
    public struct Chunk
    {
        public Transform ChunkParent;
        public Transform Terrain;

        public Chunk(Transform chunkParent)
        {
            ChunkParent = chunkParent;
            Terrain = null;
        }
    }

    private const int CHUNK_SIZE = 128;
    private const int WORLD_SIZE = 2048;
    private const int CHUNK_AMOUNT = WORLD_SIZE / CHUNK_SIZE;
    private const int CHUNK_COUNT = CHUNK_AMOUNT * CHUNK_AMOUNT;

    public Chunk[] SerializedChunks;

    public void SetupChunks()
    {
        SerializedChunks = new Chunk[CHUNK_COUNT];
    }

    public void SetChunk(int x, int y, Chunk newChunkData)
    {
        // The index is x * 16 + y, so chunk (2, 3) is entry 35.
        SerializedChunks[x * CHUNK_AMOUNT + y] = newChunkData;
    }

    public Chunk GetChunk(int x, int y)
    {
        return SerializedChunks[x * CHUNK_AMOUNT + y];
    }

    public Vector2Int GetChunkIDFromWorldPos(Vector3 pos)
    {
        // Shifting by half the world moves the world's corner to 0. For example, x = -1000 and z =
        // 300 become 24 and 1324, which divided by 128 give 0.19 and 10.3, so the chunk is (0,
        // 10). Positions outside the world clamp to 0..15.
        Vector3 new_pos = new Vector3(WORLD_SIZE / 2, 0, WORLD_SIZE / 2);
        pos += new_pos;
        pos /= CHUNK_SIZE;
        int x = Mathf.FloorToInt(pos.x);
        int y = Mathf.FloorToInt(pos.z);

        int clampedX = Mathf.Clamp(x, 0, 15);
        y = Mathf.Clamp(y, 0, 15);
        return new Vector2Int(clampedX, y);
    }

    private void Awake()
    {
        for (int i = 0; i < SerializedChunks.Length; i++)
        {
            SerializedChunks[i].ChunkParent.gameObject.SetActive(false);
            if (SerializedChunks[i].Terrain != null)
                SerializedChunks[i].Terrain.gameObject.SetActive(false);
        }
    }

    private void Update()
    {

    }
}
