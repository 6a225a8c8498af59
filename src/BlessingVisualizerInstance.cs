using System;
using System.Collections;
using Shapes;
using UnityEngine;

/// <summary>
/// The halo of one blessing slot: Init shows the root, tints its discs with the blessing's rarity
/// colour and grows them from nothing to their set radius.
/// </summary>
[Serializable]
public class BlessingVisualizerInstance
{
	public GameObject root;

	public Disc[] discs;

	public float growTime = 0.5f;

	private float[] radii;

	public IEnumerator Init(Curse blessing)
	{
		if (radii == null)
		{
			radii = new float[discs.Length];
			for (int i = 0; i < discs.Length; i++)
			{
				radii[i] = discs[i].Radius;
			}
		}
		root.SetActive(true);
		Color color = InventoryUI.instance.BlessingColorLookup.GetColorFromRarity(blessing.rarity);
		for (int j = 0; j < discs.Length; j++)
		{
			discs[j].Color = color;
		}
		float t = 0f;
		while (t < growTime)
		{
			t += Time.deltaTime;
			for (int k = 0; k < discs.Length; k++)
			{
				discs[k].Radius = Mathf.Lerp(0f, radii[k], t / growTime);
			}
			yield return null;
		}
	}
}
