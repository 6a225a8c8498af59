/*
 * Debug keys: PageUp switches this object's Player to the outside-ring look, and PageDown switches
 * it back to normal.
 */
using UnityEngine;

public class DebugTheRing : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.PageUp))
		{
			RingPlayerMaterialHandler.SwitchToOutsideRing(GetComponent<Player>());
		}
		if (Input.GetKeyDown(KeyCode.PageDown))
		{
			RingPlayerMaterialHandler.SwitchToNormal(GetComponent<Player>());
		}
	}
}
