/*
 * Builds the region rows of the connection-test scoreboard and routes each result to its cell.
 * Populate makes one clone of the template region per name, fills it with mode cells and labels
 * it. EnterData picks a region by its child index and passes the result to SCB_Region, which
 * passes it to SCB_Mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SCB_Populator : MonoBehaviour
{
	private void Start()
	{
		// The template is found even when inactive; each clone is switched on in Populate.
		this.baseRegion = base.GetComponentInChildren<SCB_Region>(true);
	}

	internal void Populate(string[] regions)
	{
		for (int i = 0; i < this.spawneds.Count; i++)
		{
			// DestroyImmediate removes the old rows at once, so child indices are correct within
			// the same frame.
			Object.DestroyImmediate(this.spawneds[i]);
		}
		this.spawneds.Clear();
		for (int j = 0; j < regions.Length; j++)
		{
			GameObject gameObject = Object.Instantiate<GameObject>(this.baseRegion.gameObject, this.baseRegion.transform.position, this.baseRegion.transform.rotation, this.baseRegion.transform.parent);
			gameObject.SetActive(true);
			gameObject.GetComponent<SCB_Region>().Populate();
			gameObject.GetComponentInChildren<TextMeshProUGUI>().text = regions[j];
			this.spawneds.Add(gameObject);
		}
	}

	internal void EnterData(int currentRegion, int currentMode, bool joined, float timeToJoin)
	{
		// Region 0 maps to child 1, so one child comes before the first region row.
		base.transform.GetChild(currentRegion + 1).GetComponent<SCB_Region>().EnterData(currentRegion, currentMode, joined, timeToJoin);
	}

	private List<GameObject> spawneds = new List<GameObject>();

	public SCB_Region baseRegion;
}
