/*
 * Every LateUpdate, obj is shown only while the menu state is Shop and hidden otherwise.
 */
using UnityEngine;

public class TransistionStore : MonoBehaviour
{
	private void LateUpdate()
	{
		if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Shop)
		{
			this.obj.SetActive(true);
			return;
		}
		this.obj.SetActive(false);
	}

	public GameObject obj;
}
