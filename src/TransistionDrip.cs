/*
 * Every LateUpdate, obj is shown only while the menu state is Drip and hidden otherwise.
 */
using UnityEngine;

public class TransistionDrip : MonoBehaviour
{
	private void LateUpdate()
	{
		if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Drip)
		{
			this.obj.SetActive(true);
			return;
		}
		this.obj.SetActive(false);
	}

	public GameObject obj;
}
