/*
 * Debug helper for the locally controlled player. Outside network matches, Start adds 999 of each
 * ammo prefab's Pickup to the inventory; LoadWeapon spawns weapons[weaponID] and picks it up
 * fully.
 */
using UnityEngine;

public class WeaponDebugger : MonoBehaviour
{
	private GameObject[] weapons;

	private InteractionHandler pickupHandler;

	public GameObject[] ammo;

	private void Start()
	{
		// Disables itself on players without control so none of its setup runs for them.
		if (!GetComponent<HasControl>().hasControl)
		{
			base.enabled = false;
			return;
		}
		if (Landfall.Network.PhotonServerConnector.IsNetworkMatch)
		{
			return;
		}
		pickupHandler = GetComponent<InteractionHandler>();
		for (int i = 0; i < ammo.Length; i++)
		{
			GetComponent<Player>().m_inventory.AddItem(ammo[i].GetComponent<Pickup>(), 999);
		}
	}

	private void Update()
	{
	}

	private void LoadWeapon(int weaponID)
	{
		// Held keys add together; e.g. weaponID 3 with F1 and F2 held gives 33, which must still
		// be a valid index into weapons.
		if (Input.GetKey(KeyCode.F1))
		{
			weaponID += 10;
		}
		if (Input.GetKey(KeyCode.F2))
		{
			weaponID += 20;
		}
		if (Input.GetKey(KeyCode.F3))
		{
			weaponID += 30;
		}
		if (Input.GetKey(KeyCode.F4))
		{
			weaponID += 40;
		}
		if (Input.GetKey(KeyCode.F5))
		{
			weaponID += 50;
		}
		if (Input.GetKey(KeyCode.F6))
		{
			weaponID += 60;
		}
		if (Input.GetKey(KeyCode.F7))
		{
			weaponID += 70;
		}
		if (Input.GetKey(KeyCode.F8))
		{
			weaponID += 80;
		}
		if (Input.GetKey(KeyCode.F9))
		{
			weaponID += 90;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(weapons[weaponID]);
		pickupHandler.PickUp(gameObject.GetComponent<Pickup>(), false, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
	}
}
