/*
 * Activates one random child at start. RemoveLastChild excludes the last child, so four children
 * give an index from 0 to 2.
 */
using UnityEngine;

public class EnableRandomChild : MonoBehaviour
{
	public bool RemoveLastChild = true;

	private void Start()
	{
		base.transform.GetChild(UnityEngine.Random.Range(0, base.transform.childCount + (RemoveLastChild ? (-1) : 0))).gameObject.SetActive(true);
	}
}
