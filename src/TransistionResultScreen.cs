/*
 * Every LateUpdate, obj is shown only while the menu state is ResultScreen and hidden the rest of
 * the time.
 */
using UnityEngine;

public class TransistionResultScreen : MonoBehaviour
{
	private void LateUpdate()
	{
		if (MenuState.CurrentMenuState == MenuState.TABGMenuState.ResultScreen)
		{
			this.obj.SetActive(true);
			return;
		}
		this.obj.SetActive(false);
	}

	public GameObject obj;
}
