/*
 * Waits until a local player exists, then removes only this component on the local player's own
 * hierarchy, and destroys or deactivates the whole object on any other.
 */
using System;
using UnityEngine;

public class DestroyIfNotLocalPlayer : MonoBehaviour
{
	private void Awake()
	{
		this.player = base.transform.root.GetComponent<Player>();
	}

	private void Update()
	{
		if (Player.localPlayer != null)
		{
			if (this.player == Player.localPlayer)
			{
				UnityEngine.Object.Destroy(this);
				return;
			}
			if (this.disableInsteadOfDestroy)
			{
				base.gameObject.SetActive(false);
				return;
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public bool disableInsteadOfDestroy;

	private Player player;
}
