/*
 * Every LateUpdate, obj is shown only while the menu state is Battlepass and hidden the rest of
 * the time.
 */
using UnityEngine;

public class TransistionBattlepass : MonoBehaviour
{
	private void LateUpdate()
	{
		if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Battlepass)
		{
			this.obj.SetActive(true);
			return;
		}
		this.obj.SetActive(false);
	}

	public GameObject obj;
}
