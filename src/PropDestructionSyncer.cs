/*
 * Syncs destroyed props over the network by encoding each prop's place in the terrain hierarchy as
 * one integer. HitTree sends that integer, and FindTree, subscribed in Awake, hides the matching
 * child under wc_TerrainRoot after 0.5 s. The static instance holds the most recently awakened
 * syncer.
 */
using System.Collections;
using UnityEngine;

public class PropDestructionSyncer : MonoBehaviour
{
	private void Awake()
	{
		PropDestructionSyncer.instance = this;
		base.GetComponent<Landfall.Network.ProjectileSyncWatcher>().DoStuffWithIntAction += this.FindTree;
	}

	private void Start()
	{
		base.GetComponent<Landfall.Network.ProjectileSyncWatcher>().Init(0, true);
	}

	public void HitTree(GameObject tree)
	{
		int siblingIndex = tree.transform.GetSiblingIndex();
		// Grandparent index × 10000 + own index; for example, 3 and 42 give 30042, which assumes
		// the own index stays below 10000.
		int directions = tree.transform.parent.parent.GetSiblingIndex() * 10000 + siblingIndex;
		base.GetComponent<Landfall.Network.ProjectileSyncWatcher>().CallDoStuffWithInt(directions, true, true, false);
	}

	public void FindTree(int directions)
	{
		base.StartCoroutine(this.Disable(directions));
	}

	private IEnumerator Disable(int directions)
	{
		yield return new WaitForSeconds(0.5f);
		// Decodes 30042 into child 3 of the root, then that child's first child, then child 42;
		// each level is bounds-checked.
		int num = Mathf.FloorToInt((float)(directions / 10000));
		int directions2 = directions - num * 10000;
		Transform transform = this.wc_TerrainRoot.transform;
		if (transform.childCount > num)
		{
			transform = transform.GetChild(num);
			if (transform.childCount > 0)
			{
				transform = transform.GetChild(0);
				if (transform.childCount > directions2)
				{
					transform = transform.GetChild(directions2);
					if (transform)
					{
						transform.gameObject.SetActive(false);
					}
				}
			}
		}
		yield break;
	}

	public GameObject wc_TerrainRoot;

	public static PropDestructionSyncer instance;
}
