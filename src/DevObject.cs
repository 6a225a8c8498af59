/*
 * Keeps this object only in network matches under a dev player's hierarchy, destroying it
 * otherwise. Each late update it follows the last active child of gloriaParent, or returns to its
 * local origin when none is active.
 */
using System;
using Landfall.Network;
using UnityEngine;

public class DevObject : MonoBehaviour
{
	private void Start()
	{
		if (!PhotonServerConnector.IsNetworkMatch || !base.transform.root.GetComponent<NetworkPlayer>().IsDev)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void LateUpdate()
	{
		Transform transform = null;
		for (int i = 0; i < this.gloriaParent.childCount; i++)
		{
			if (this.gloriaParent.GetChild(i).gameObject.activeInHierarchy)
			{
				transform = this.gloriaParent.GetChild(i);
			}
		}
		if (transform)
		{
			base.transform.position = transform.position;
			return;
		}
		base.transform.localPosition = Vector3.zero;
	}

	public Transform gloriaParent;
}
