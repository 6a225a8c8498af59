/*
 * Shows a popup and, on Ok, runs the stored callback if one was given, then hides itself.
 */
using System;
using UnityEngine;

public class BattlepassBoughtPopup : MonoBehaviour
{
	public void Show(Action onClose)
	{
		this.onClose = onClose;
		base.gameObject.SetActive(true);
	}

	public void Ok()
	{
		Action action = this.onClose;
		if (action != null)
		{
			action();
		}
		base.gameObject.SetActive(false);
	}

	private Action onClose;
}
