/*
 * Each frame, finds the shoot position of the local player's right-hand weapon, lets the up and
 * down arrows shift it 50 units along its forward axis, and moves this object onto it.
 */
using Landfall.Network;
using UnityEngine;

public class DEBUGDUDE : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (!Player.localPlayer.GetComponent<WeaponHandler>().rightWeapon)
		{
			return;
		}
		Transform transform = Player.localPlayer.transform.root.GetComponent<WeaponHandler>().rightWeapon.gameObject.GetComponentInChildren<ShootPosition>().transform;
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			transform.transform.position += transform.forward * 50f;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			transform.transform.position += transform.forward * -50f;
		}
		base.transform.position = transform.position;
	}
}
