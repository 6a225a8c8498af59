/*
 * Pulls every terrain toward the height of this object plus offset, fading back to the original
 * ground with distance, then copies edge samples between neighbouring tiles so their seams match.
 * Go must be called explicitly; for each tile it reads the whole heightmap, edits it and writes it
 * back.
 */
using UnityEngine;

public class SmoothTerrainUnderBuilding : MonoBehaviour
{
	public Vector3 offset;
	public bool scaleWithLossyScale;
	/// <summary>
	/// Maps distance to blend weight: weight 1, full destination height, up to 5 units, easing to 0
	/// at 7.5; the last key's time also sets the radius.
	/// </summary>
	public AnimationCurve curve = AnimationCurve.EaseInOut(5, 1, 7.5f, 0);
	public float rangeMultiplier = 1; //NOT SCALE
	Terrain[] terrains;

	public void Go()
	{
		terrains = FindObjectsOfType<Terrain>();
		for(int t = 0; t < terrains.Length; t++)
		{

			var heights = terrains[t].terrainData.GetHeights(0, 0, terrains[t].terrainData.heightmapResolution, terrains[t].terrainData.heightmapResolution);
			Vector3 position = transform.position + transform.TransformDirection(offset) - terrains[t].transform.position;
			// World offset becomes heightmap samples; size.x scales z too, so tiles are treated as
			// square. Example: size 1000, resolution 1025, 250 units in gives 256.25, rounded to
			// 256.
			position /= terrains[t].terrainData.size.x;
			position *= terrains[t].terrainData.heightmapResolution;
			float destinationHeight = transform.position.y + offset.y;
			destinationHeight -= terrains[t].transform.position.y;
			destinationHeight /= terrains[t].terrainData.size.y;
			int posZ = Mathf.RoundToInt(position.z);
			int posX = Mathf.RoundToInt(position.x);
			float range = curve.keys[curve.keys.Length - 1].time * rangeMultiplier;
			if (scaleWithLossyScale)
				range *= transform.lossyScale.x;
			// Radius in samples: the default 7.5 units on that tile gives 7.69, rounded to 8.
			int size = Mathf.RoundToInt((range / terrains[t].terrainData.size.x) * terrains[t].terrainData.heightmapResolution);
			int startZ = Mathf.Clamp((posZ - size), 0, terrains[t].terrainData.heightmapResolution);
			int endZ = (posZ + size);
			endZ = Mathf.Clamp(endZ, 0, terrains[t].terrainData.heightmapResolution);
			for (int z = startZ; z < endZ; z++)
			{
				int startX = Mathf.Clamp((posX - size), 0, terrains[t].terrainData.heightmapResolution);
				int endX = (posX + size);
				endX = Mathf.Clamp(endX, 0, terrains[t].terrainData.heightmapResolution);
				for (int x = startX; x < endX; x++)
				{
					float distance = Vector2.Distance(new Vector2(z, x), new Vector2(posZ, posX));
					distance *= terrains[t].terrainData.size.x;
					distance /= terrains[t].terrainData.heightmapResolution;
					// Distance returns to world units and is divided by the same factors applied
					// to range, so the curve is always read in its own unscaled units; 4 samples
					// is about 3.9 units, weight 1.
					distance /= rangeMultiplier;
					if (scaleWithLossyScale)
						distance /= transform.lossyScale.x;
					// GetHeight returns world height, so dividing by size.y matches the 0 to 1
					// heights array, which is indexed [z, x].
					heights[z, x] = Mathf.Lerp(terrains[t].terrainData.GetHeight(x, z) / terrains[t].terrainData.size.y, destinationHeight, curve.Evaluate(distance));
				}
			}
			terrains[t].terrainData.SetHeights(0, 0, heights);
			terrains[t].allowAutoConnect = true;
			// Right and top neighbours are passed as the receiver, so they take this tile's edge
			// instead of giving theirs.
			if (terrains[t].leftNeighbor)
				StitchToLeft(terrains[t], terrains[t].leftNeighbor);
			if(terrains[t].rightNeighbor)
				StitchToLeft(terrains[t].rightNeighbor, terrains[t]);
			if (terrains[t].bottomNeighbor)
				StitchToBottom(terrains[t], terrains[t].bottomNeighbor);
			if (terrains[t].topNeighbor)
				StitchToBottom(terrains[t].topNeighbor, terrains[t]);
		}
	}

	public void RemoveDetails()
    {
		terrains = FindObjectsOfType<Terrain>();
		for (int t = 0; t < terrains.Length; t++)
		{

		}
	}

	public void StitchToLeft(Terrain terrain, Terrain leftNeighbor)
	{
		TerrainData terrainData = terrain.terrainData;
		TerrainData neighborData = leftNeighbor.terrainData;
		int res = terrainData.heightmapResolution;
		// get 1 pixel wide data from the direct neighbor and copy the data into our terrain
		float[,] leftEdge = neighborData.GetHeights(res - 1, 0, 1, res);
		terrainData.SetHeights(0, 0, leftEdge);
	}

	public void StitchToBottom(Terrain terrain, Terrain bottomNeighbor)
	{
		TerrainData terrainData = terrain.terrainData;
		TerrainData neighborData = bottomNeighbor.terrainData;
		int res = terrainData.heightmapResolution;
		// get 1 pixel wide data from the direct neighbor and copy the data into our terrain
		float[,] bottom = neighborData.GetHeights(0, res - 1, res, 1);
		terrainData.SetHeights(0, 0, bottom);
	}
}
