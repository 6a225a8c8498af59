/*
 * Shows onModel while the local holding player aims down sights, and offModel otherwise. The
 * component removes itself at Start if the item is not held at that moment.
 */
using System;
using UnityEngine;

public class ScopeModelSwitcher : MonoBehaviour
{
	private void Start()
	{
		this.holdable = base.GetComponentInParent<HoldableObject>();
		if (!this.holdable || !this.holdable.isHeld)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	private void Update()
	{
		if (!this.holdable || !this.holdable.isHeld || !this.holdable.m_player || this.holdable.m_player != Player.localPlayer)
		{
			return;
		}
		// Models are switched only when the state changes, which is detected by checking whether
		// onModel is active.
		if (Player.localPlayer.input.IsADS)
		{
			if (!this.onModel.activeSelf)
			{
				this.onModel.SetActive(true);
				this.offModel.SetActive(false);
				return;
			}
		}
		else if (this.onModel.activeSelf)
		{
			this.onModel.SetActive(false);
			this.offModel.SetActive(true);
		}
	}

	public GameObject onModel;

	public GameObject offModel;

	private HoldableObject holdable;
}
