/*
 * Splits a square map centred on the world origin into a numberOfChunks by numberOfChunks grid of
 * pieces, and keeps the 3 by 3 block around a position loaded. Init must run first, because it
 * sets the chunk size and builds the grid. ChunkUpdate then maps a position to a grid id and, only
 * when the id changes, enters newly adjacent pieces and leaves pieces that are no longer adjacent.
 * AddObject files objects into the piece under a position, and Reset leaves every loaded piece.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoltanixChunker
{
    List<SoltanixChunkPiece> loadedChunks = new List<SoltanixChunkPiece>();
    /// <summary>
    /// Sentinel id that positions on the map never produce, so the first ChunkUpdate always loads.
    /// </summary>
    private Vector2Int lastChunkID = new Vector2Int(-1000, -1000);

    /// <summary>
    /// Side length of one chunk, set by Init as mapSize / numberOfChunks: 2048 / 8 = 256.
    /// </summary>
    [HideInInspector]
    public float chunksSize;
    public int numberOfChunks = 8;

    /// <summary>
    /// Indexed [x, y], with x along world X and y along world Z; null until Init.
    /// </summary>
    public SoltanixChunkPiece[,] chunks;

    public void ChunkUpdate(Vector3 playerPos)
    {
        Vector2Int id = GetIdFromWorldPos(new Vector2(playerPos.x, playerPos.z));

        // Staying inside one chunk costs only the id lookup.
        if (id != lastChunkID)
        {
            List<SoltanixChunkPiece> toLoad = GetAdjecentChunks(id);

            for (int i = 0; i < toLoad.Count; i++)
            {
                if (!loadedChunks.Contains(toLoad[i]))
                {
                    toLoad[i].EnterChunk();
                }
            }

            // Compared against the old list before it is replaced, so only pieces dropping out of
            // the block get LeaveChunk.
            for (int i = 0; i < loadedChunks.Count; i++)
            {
                if (!toLoad.Contains(loadedChunks[i]))
                {
                    loadedChunks[i].LeaveChunk();
                }
            }

            loadedChunks = toLoad;
        }

        lastChunkID = id;
    }

    /// <summary>
    /// Clamps the id into the grid first, so a position off the map loads the border block nearest
    /// it, and neighbours outside the grid are skipped. With 8 chunks, id (0, 5) yields six pieces,
    /// with x from 0 to 1 and y from 4 to 6. Id (-3, 20) acts as (0, 7) and yields four.
    /// </summary>
    public List<SoltanixChunkPiece> GetAdjecentChunks(Vector2Int cords)
    {
        int clampX = Mathf.Clamp(cords.x, 0, numberOfChunks - 1);
        int clampY = Mathf.Clamp(cords.y, 0, numberOfChunks - 1);
        int leftX = clampX - 1;
        int rightX = clampX + 1;
        int upY = clampY + 1;
        int downY = clampY - 1;
        List<SoltanixChunkPiece> chunksToLoad = new List<SoltanixChunkPiece>();

        if (leftX >= 0 && downY >= 0)
        {
            chunksToLoad.Add(getChunkFromId(leftX, downY));
        }

        if (clampX >= 0 && downY >= 0)
        {
            chunksToLoad.Add(getChunkFromId(clampX, downY));
        }

        if (rightX < numberOfChunks && downY >= 0)
        {
            chunksToLoad.Add(getChunkFromId(rightX, downY));
        }

        if (leftX >= 0 && clampY >= 0)
        {
            chunksToLoad.Add(getChunkFromId(leftX, clampY));
        }

        chunksToLoad.Add(getChunkFromId(clampX, clampY));

        if (rightX < numberOfChunks && clampY >= 0)
        {
            chunksToLoad.Add(getChunkFromId(rightX, clampY));
        }

        if (leftX >= 0 && upY < numberOfChunks)
        {
            chunksToLoad.Add(getChunkFromId(leftX, upY));
        }

        if (clampX >= 0 && upY < numberOfChunks)
        {
            chunksToLoad.Add(getChunkFromId(clampX, upY));
        }

        if (rightX < numberOfChunks && upY < numberOfChunks)
        {
            chunksToLoad.Add(getChunkFromId(rightX, upY));
        }

        return chunksToLoad;
    }

    /// <summary>
    /// The chunk size is recalculated on every call, but the grid is built only when none exists,
    /// so a later call keeps the earlier piece positions.
    /// </summary>
    public void Init(int mapSize)
    {
        chunksSize = mapSize / (float)numberOfChunks;

        if (chunks == null)
        {
            chunks = new SoltanixChunkPiece[numberOfChunks, numberOfChunks];

            for (int x = 0; x < chunks.GetLength(0); x++)
            {
                for (int y = 0; y < chunks.GetLength(1); y++)
                {
                    chunks[x, y] = new SoltanixChunkPiece();
                    chunks[x, y].worldPos = GetWorldPosFromId(new Vector2Int(x, y));
                }
            }
        }
    }

    /// <summary>
    /// Both indices must be within 0 to numberOfChunks - 1, or the array access throws.
    /// </summary>
    public SoltanixChunkPiece getChunkFromId(int x, int y)
    {
        return chunks[x, y];
    }

    public SoltanixChunkPiece getChunkFromId(Vector2Int cords)
    {
        return getChunkFromId(cords.x, cords.y);
    }

    /// <summary>
    /// Objects whose position falls outside the grid, or onto a piece without an object list, are
    /// logged and dropped.
    /// </summary>
    internal void AddObject(ChunkObject objectToAdd, Vector2 pos)
    {
        Vector2Int chunkCord = GetIdFromWorldPos(pos);

        if (chunkCord.y >= chunks.GetLength(0) || chunkCord.x >= chunks.GetLength(1))
        {
            Debug.Log("You are trying to chunk an object outside of the map");
            return;
        }

        if (chunkCord.y < 0 || chunkCord.x < 0)
        {
            Debug.Log("You are trying to chunk an object outside of the map");
            return;
        }

        if (chunks[chunkCord.x, chunkCord.y].chunkObjects != null)
            chunks[chunkCord.x, chunkCord.y].AddObject(objectToAdd);
        else
            Debug.Log("You are trying to add an object to a chunk with a null object list");
    }

    /// <summary>
    /// Converts a given grid index (x, y) to a world space position.
    /// </summary>
    /// <param name="id">The grid index (0 to numberOfChunks-1 in both X and Y).</param>
    /// <returns>The world position corresponding to the grid index.</returns>
    public Vector3 GetWorldPosFromId(Vector2Int id)
    {
        // With mapSize 2048 and 8 chunks, id (0, 0) gives (0 - 4) * 256 + 128 = -896 on both axes,
        // and id (7, 7) gives 896.
        float chunkSize = this.chunksSize;
        int chunkCount = this.numberOfChunks;

        Vector2 worldPos = id;
        worldPos.x -= chunkCount * 0.5f;
        worldPos.y -= chunkCount * 0.5f;
        worldPos.x *= chunkSize;
        worldPos.y *= chunkSize;

        //offset by half chunk size as the pos is the center
        worldPos.x += chunkSize * 0.5f;
        worldPos.y += chunkSize * 0.5f;

        return new Vector3(worldPos.x, 0, worldPos.y);
    }

    /// <summary>
    /// Inverts GetWorldPosFromId by moving the map corner to 0 and rounding to the nearest chunk
    /// centre. With 256-unit chunks, x = 100 gives (100 - 128 + 1024) / 256 = 3.89, which rounds to
    /// 4. Positions off the map give ids outside the grid.
    /// </summary>
    public Vector2Int GetIdFromWorldPos(Vector2 pos)
    {
        float mapSize = chunksSize * numberOfChunks;
        pos.x -= chunksSize * 0.5f;
        pos.y -= chunksSize * 0.5f;
        pos.x += mapSize * 0.5f;
        pos.y += mapSize * 0.5f;

        Vector2Int cords = Vector2Int.zero;
        cords.x = Mathf.RoundToInt(pos.x / chunksSize);
        cords.y = Mathf.RoundToInt(pos.y / chunksSize);

        return cords;
    }

    /// <summary>
    /// Restores the sentinel, so the next ChunkUpdate reloads even if the position stays in the
    /// same chunk.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < loadedChunks.Count; i++)
        {
            loadedChunks[i].LeaveChunk();
        }

        loadedChunks.Clear();
        lastChunkID = new Vector2Int(-1000, -1000);
    }
}
