/*
 * Releasing C cycles the DS_HazeView on this object through the listed haze context assets,
 * wrapping to the first after the last, and makes the view use the chosen asset as an override.
 */
using System;
using System.Collections.Generic;
using DeepSky.Haze;
using UnityEngine;

public class ContextSwitcher : MonoBehaviour
{
	private void Start()
	{
		this._view = base.GetComponent<DS_HazeView>();
	}

	private void Update()
	{
		if (this.contexts.Count > 0 && this._view != null && Input.GetKeyUp(KeyCode.C))
		{
			this._contextIndex++;
			if (this._contextIndex == this.contexts.Count)
			{
				this._contextIndex = 0;
			}
			this._view.ContextAsset = this.contexts[this._contextIndex];
			this._view.OverrideContextAsset = true;
		}
	}

	public List<DS_HazeContextAsset> contexts = new List<DS_HazeContextAsset>();

	private DS_HazeView _view;

	private int _contextIndex;
}
