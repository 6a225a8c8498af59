/*
 * Chunk lays out a 16 by 16 grid of chunk objects 128 units apart, centred on the origin, and
 * registers each one with a new ChunkingSystem. It then assigns every Terrain in the scene to a 2
 * by 2 block of chunks, using a coordinate parsed from the terrain's name. Next it moves the
 * objects under each terrain's first child into the chunk that covers their position. Progress is
 * collected and logged once at the end.
 */
using UnityEngine;

public class BuildWorld : MonoBehaviour
{
    private const int CHUNK_SIZE = 128;
    private const int WORLD_SIZE = 2048;
    private const int CHUNK_AMOUNT = 16;

    public void Build()
    {

    }

    void Chunk()
    {

        string log = "STARTING CHUNKING" + System.Environment.NewLine;
        // This is 1024 on x and z, so chunk [0, 0] sits at (-1024, 0, -1024), and 16 chunks of 128
        // span exactly the 2048 world.
        Vector3 offset = new Vector3(WORLD_SIZE / 2, 0, WORLD_SIZE / 2);
        ChunkingSystem chunkSystem = new GameObject("CHUNKING SYSTEM").AddComponent<ChunkingSystem>();

        chunkSystem.SetupChunks();

        //Add chunk Objects
        for (int i = 0; i < CHUNK_AMOUNT; ++i)
        {
            for (int c = 0; c < CHUNK_AMOUNT; ++c)
            {
                GameObject chunkObject = new GameObject(string.Format("Chunk[{0}, {1}]", i, c));

                chunkObject.transform.position = new Vector3(i * CHUNK_SIZE, 0, c * CHUNK_SIZE) - offset;
                log += string.Format("Created Chunk[{0}, {1}]", i, c) + System.Environment.NewLine;

                chunkSystem.SetChunk(i, c, new ChunkingSystem.Chunk(chunkObject.transform));

                chunkObject.AddComponent<ChunkComponenet>();
            }
        }



        //Initialize Terrains
        Terrain[] terrains = FindObjectsOfType<Terrain>();

        log += System.Environment.NewLine;

        for (int i = 0; i < terrains.Length; i++)
        {
            string terrainName = terrains[i].gameObject.name;
            // Only the last three characters are read, so a name must end like "3_5", which allows
            // single-digit coordinates only.
            terrainName = terrainName.Substring(terrainName.Length - 3);

            int x;
            if (!int.TryParse(terrainName.Split('_')[0], out x))
            {
                Debug.LogError("BUILDING WORLD FAILED. Parsing terrain chunk [" + terrainName + "] failed.");
                // A failure ends the whole method, leaving later terrains unassigned and the log
                // unprinted.
                return;
            }

            int y;
            if (!int.TryParse(terrainName.Split('_')[1], out y))
            {
                Debug.LogError("BUILDING WORLD FAILED. Parsing terrain chunk [" + terrainName + "] failed.");
                return;
            }

            //Get start points
            x *= 2;
            // Terrain 3_5 starts at chunk (6, 10) and fills chunks (6, 10) through (7, 11).
            y *= 2;

            for (int j = 0; j < 2; j++)
            {
                for (int k = 0; k < 2; k++)
                {
                    int _x = x + j;
                    int _y = y + k;

                    ChunkingSystem.Chunk currentChunk = chunkSystem.GetChunk(_x, _y);
                    currentChunk.Terrain = terrains[i].transform;
                    // The chunk is written back so the stored entry keeps the terrain even if
                    // GetChunk returns a copy.
                    chunkSystem.SetChunk(_x, _y, currentChunk);
                }
            }



            //Set up all the childs to be in the corredct side
            log += "Loading Terrain Chunk[" + terrainName + "]" + System.Environment.NewLine;

            Transform startParent = terrains[i].transform.GetChild(0);

            // The loop runs backwards because each reparent removes a child from startParent and
            // shifts the indices of the children after it.
            for (int j = startParent.childCount - 1; j >= 0; j--)
            {

                Transform child = startParent.GetChild(j);
                Vector2Int chunkPos = chunkSystem.GetChunkIDFromWorldPos(child.position);
                child.parent = chunkSystem.GetChunk(chunkPos.x, chunkPos.y).ChunkParent;

            }

        }

        Debug.Log(log);

    }
}
