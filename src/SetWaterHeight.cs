/*
 * On every enable, moves the object to the current map water height, keeping its x and z.
 */
using UnityEngine;

public class SetWaterHeight : MonoBehaviour
{
	private void OnEnable()
	{
		transform.position = new Vector3(transform.position.x, MapSettings.GetCurrentWaterHeight(), transform.position.z);
	}
}
