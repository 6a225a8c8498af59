/*
 * Keeps the ocean depth cache centred on the local or spectated player. It moves the cache and
 * repopulates it only after the player drifts more than 35 units horizontally, since both heights
 * are pinned to 109.
 */
using Crest;
using UnityEngine;

public class DepthCacheMover : MonoBehaviour
{
	public OceanDepthCache depthCache;

	private void Update()
	{
		var player = Player.localPlayer;

		if (!player)
		{
			player = Player.spectatingPlayer;
		}

		if (!player)
		{
			return;
		}

		var oldPos = transform.position;
		oldPos.y = 109;

		var newPos = player.Hip.transform.position;
		newPos.y = 109;

		if (Vector3.Distance(oldPos, newPos) > 35)
		{
			transform.position = newPos;
			depthCache.PopulateCache();
		}
	}
}
