/*
 * In Awake, detaches every direct child to the scene root, keeping each child's world pose.
 */
using UnityEngine;

public class SetChildrenFree : MonoBehaviour
{
	private void Awake()
	{
		// Children are copied first because unparenting changes childCount and child indices
		// during iteration.
		Transform[] array = new Transform[base.transform.childCount];
		for (int i = 0; i < base.transform.childCount; i++)
		{
			array[i] = base.transform.GetChild(i);
		}
		for (int j = 0; j < array.Length; j++)
		{
			array[j].SetParent(null, worldPositionStays: true);
		}
	}
}
