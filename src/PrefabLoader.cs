/*
 * Generic helper whose LoadAllPrefabsOfType returns a newly created List<T> on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PrefabLoader
{
	public static List<T> LoadAllPrefabsOfType<T>(string path) where T : MonoBehaviour
	{
		return new List<T>();
	}
}
