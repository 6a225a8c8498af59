/*
 * In offline play only, gathers every LootTAG in the scene during Start and iterates over them.
 */
using System;
using Landfall.Network;
using UnityEngine;

public class DebugWeaponSpawner : MonoBehaviour
{
	private void Start()
	{
		if (PhotonServerConnector.IsNetworkMatch)
		{
			return;
		}
		LootTAG[] array = UnityEngine.Object.FindObjectsOfType<LootTAG>();
		for (int i = 0; i < array.Length; i++)
		{
		}
	}

	private int pickupToCull;
}
