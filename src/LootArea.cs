/*
 * Scatters loot spawn points inside a sphere. Go calls Raycast spawns times, and each Raycast
 * casts a ray straight down from a random point in the sphere, picks one of the hits and places an
 * empty object with LootTagPos under lootParent. A hit is rejected for the ignored tag or layer
 * 21, and on layer 12 it is kept only with about a 5% chance. Any other hit needs an empty
 * half-unit sphere one unit above it.
 */
using System;
using UnityEngine;

public class LootArea : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position, this.radius);
	}

	public void Go(Transform lootParent)
	{
		// spawns is a float, so 2.5 gives three calls (i = 0, 1, 2).
		for (int i = 0; i < this.spawns; i++)
		{
			this.Raycast(lootParent);
		}
	}

	private void Raycast(Transform lootParent)
	{
		// num starts at 40 and the loop runs while num >= 0, so there are at most 41 attempts; if
		// all of them fail, nothing spawns.
		int num = 40;
		// On about 10% of calls the FloorLootModifier filter below is skipped.
		bool flag = UnityEngine.Random.value < 0.1f;
		while (num >= 0)
		{
			num--;
			RaycastHit[] array = null;
			array = Physics.RaycastAll(new Ray(this.GetStartPoint(), Vector3.down), 1000f);
			if (array == null || array.Length == 0)
			{
				continue;
			}
			int num2 = 3;
			int num3 = UnityEngine.Random.Range(0, array.Length);
			bool flag2 = false;
			if (!flag)
			{
				// Re-rolls the chosen hit up to 20 times while it lands on an object with
				// FloorLootModifier; after that the last pick is kept anyway.
				int num4 = 20;
				while (num4 > 0)
				{
					num4--;
					if (!array[num3].transform.GetComponent<FloorLootModifier>())
					{
						break;
					}
					num3 = UnityEngine.Random.Range(0, array.Length);
				}
				Debug.Log("GOT!");
			}
			if (array[num3].transform && (!(this.ignoredTag != "") || !(array[num3].transform.tag == this.ignoredTag)) && array[num3].collider.gameObject.layer != 21)
			{
				if (array[num3].collider.gameObject.layer != 12)
				{
					while (num2 >= 0)
					{
						num2--;
						// Spawns only when nothing overlaps a 0.5 radius sphere one unit above the
						// hit point.
						Collider[] array2 = Physics.OverlapSphere(array[num3].point + Vector3.up * 1f, 0.5f);
						if (array2 == null || array2.Length == 0)
						{
							this.Spawn(lootParent, array[num3].point);
							flag2 = true;
							break;
						}
					}
					if (flag2)
					{
						return;
					}
				}
				else if (UnityEngine.Random.value > this.respawnChance)
				{
					this.Spawn(lootParent, array[num3].point);
					return;
				}
			}
		}
	}

	private void Spawn(Transform lootParent, Vector3 spawnPos)
	{
		// Creates a bare GameObject at the hit point; its LootTagPos has no preset override set.
		GameObject gameObject = new GameObject
		{
			transform = 
			{
				position = spawnPos
			}
		};
		gameObject.gameObject.name = "AreaLoot [SPAWNED]";
		gameObject.transform.SetParent(lootParent);
		gameObject.AddComponent<LootTagPos>();
		Debug.Log("Spawning loot under: " + lootParent.name, lootParent);
	}

	private Vector3 GetStartPoint()
	{
		return base.transform.position + UnityEngine.Random.insideUnitSphere * this.radius;
	}

	public float spawns;

	public float radius;

	private float respawnChance = 0.95f;

	public string ignoredTag = "";
}
