/*
 * Shows one mode cell of the connection-test grid. Each EnterData call adds a result tile: it
 * clones the first tile under Grid onto the end of the grid, then destroys the original. Tiles
 * therefore shift along by one slot, and their number stays the same.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SCB_Mode : MonoBehaviour
{
	private void Start()
	{
		this.grid = base.transform.Find("Grid").gameObject;
	}

	internal void EnterData(int currentRegion, int currentMode, bool joined, float timeToJoin)
	{
		GameObject gameObject = Object.Instantiate<GameObject>(this.grid.transform.GetChild(0).gameObject, this.grid.transform.GetChild(0).transform.position, this.grid.transform.GetChild(0).transform.rotation, this.grid.transform);
		// Destroy takes effect at the end of the frame, so the clone above was already copied from
		// this tile.
		Object.Destroy(this.grid.transform.GetChild(0).gameObject);
		// A failed join uses badColor, a join that took over 10 seconds uses mehColor, and any
		// other join uses goodColor. For example, 12.4 seconds gives mehColor and the text "12s".
		Color color = this.goodColor;
		if (!joined)
		{
			color = this.badColor;
		}
		else if (timeToJoin > 10f)
		{
			color = this.mehColor;
		}
		gameObject.GetComponent<Image>().color = color;
		string text = "";
		if (!joined)
		{
			text = "Failed";
		}
		else
		{
			text = timeToJoin.ToString("F0") + "s";
		}
		gameObject.GetComponentInChildren<TextMeshProUGUI>().text = text;
	}

	public Color goodColor;

	public Color mehColor;

	public Color badColor;

	private GameObject grid;
}
