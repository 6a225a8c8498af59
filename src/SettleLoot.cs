/*
 * ReplaceScript swaps every LootTAG in the scene for a LootTagPos on the same object. PlaceLoot
 * then raycasts down from each LootTagPos and spawns a lootSpot under this object wherever ground
 * is hit.
 */
using UnityEngine;
using Landfall.Network;

public class SettleLoot : MonoBehaviour
{
	public GameObject lootSpot;
	void ReplaceScript()
	{
		LootTAG[] lootTags = FindObjectsOfType<LootTAG>();
		for (int i = 0; i < lootTags.Length; i++)
		{
			lootTags[i].gameObject.AddComponent<LootTagPos>();
			// DestroyImmediate removes the LootTAG at once rather than at the end of the frame.
			DestroyImmediate(lootTags[i]);
		}
	}

	void PlaceLoot()
	{
		LootTagPos[] lootTags = FindObjectsOfType<LootTagPos>();
		for (int i = 0; i < lootTags.Length; i++)
		{
			RaycastHit hit = new RaycastHit();
			// The ray starts one unit above the tag and reaches 10 units, so surfaces from one
			// unit above to nine below are found. On a miss, hit.transform stays null.
			Physics.Raycast(new Ray(lootTags[i].transform.position + Vector3.up, Vector3.down), out hit, 10f);

			if (hit.transform)
			{
				Instantiate(lootSpot, hit.point + Vector3.up * 0.1f, Quaternion.identity, transform);
			}
		}
	}
}
