/*
 * Represents one scoreboard row. Populate replaces the row's mode cells with three clones of
 * modeBase, labelled Solo, Duo and Squad. EnterData forwards a result to the cell for the given
 * mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SCB_Region : MonoBehaviour
{
	private void Start()
	{
	}

	internal void Populate()
	{
		for (int i = 0; i < this.spawneds.Count; i++)
		{
			Object.DestroyImmediate(this.spawneds[i]);
		}
		this.spawneds.Clear();
		string[] array = new string[]
		{
			"Solo",
			"Duo",
			"Squad"
		};
		for (int j = 0; j < array.Length; j++)
		{
			// Each clone is placed beside modeBase under the same parent and switched on.
			GameObject gameObject = Object.Instantiate<GameObject>(this.modeBase.gameObject, this.modeBase.transform.position, this.modeBase.transform.rotation, this.modeBase.transform.parent);
			gameObject.SetActive(true);
			gameObject.GetComponentInChildren<TextMeshProUGUI>().text = array[j];
			this.spawneds.Add(gameObject);
		}
	}

	internal void EnterData(int currentRegion, int currentMode, bool joined, float timeToJoin)
	{
		// Mode 0 (Solo) maps to child 2, so two children come before the first mode cell.
		base.transform.GetChild(currentMode + 2).GetComponent<SCB_Mode>().EnterData(currentRegion, currentMode, joined, timeToJoin);
	}

	private List<GameObject> spawneds = new List<GameObject>();

	public GameObject modeBase;
}
