/*
 * Serializable entry that pairs a prefab with a flag marking it selected; the flag is on by
 * default.
 */
using UnityEngine;

namespace NorneRix.PrefabBrush
{
	[System.Serializable]
	public class PB_PrefabData
	{
		public GameObject prefab;
		public bool selected = true;
	}
}
