using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a SoltanixChunker: the chunk objects registered in it and whether the viewer's 3x3
/// block currently covers it. An object added later takes the cell's current state at once.
/// </summary>
public class SoltanixChunkPiece
{
	public Vector3 worldPos;

	public List<ChunkObject> chunkObjects = new List<ChunkObject>();

	private bool isEntered;

	public void AddObject(ChunkObject chunkObject)
	{
		chunkObjects.Add(chunkObject);
		if (isEntered)
		{
			chunkObject.Enter();
		}
		else
		{
			chunkObject.Exit();
		}
	}

	public void EnterChunk()
	{
		isEntered = true;
		for (int i = 0; i < chunkObjects.Count; i++)
		{
			if (chunkObjects[i])
			{
				chunkObjects[i].Enter();
			}
		}
	}

	public void LeaveChunk()
	{
		isEntered = false;
		for (int i = 0; i < chunkObjects.Count; i++)
		{
			if (chunkObjects[i])
			{
				chunkObjects[i].Exit();
			}
		}
	}
}
