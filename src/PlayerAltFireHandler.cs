/*
 * Relays alternate fire of the right-hand weapon's WeaponAltFire. The Call methods check the
 * weapon's state, send a one-byte code in network matches (1 for click, 2 for release) and then
 * act locally. OnDataRecieved replays those codes through the Do methods, which skip the state
 * checks.
 */
using Landfall.Network;
using UnityEngine;

public class PlayerAltFireHandler : NetworkPackageTransmitter
{
	private WeaponHandler weaponHandler;

	private Player player;

	private void Start()
	{
		weaponHandler = GetComponentInParent<WeaponHandler>();
		player = GetComponentInParent<Player>();
	}

	public void CallClick()
	{
		if (!weaponHandler.rightWeapon)
		{
			return;
		}
		WeaponAltFire componentInChildren = weaponHandler.rightWeapon.gameObject.GetComponent<WeaponAltFire>();
		// A click needs counter to have reached cooldown; for example, counter 1.5 with cooldown 2
		// blocks it.
		if (componentInChildren && !(componentInChildren.counter < componentInChildren.cooldown))
		{
			if (PhotonServerConnector.IsNetworkMatch)
			{
				SendData(new byte[1] { 1 });
			}
			DoClick();
		}
	}

	public void DoClick()
	{
		if (!weaponHandler.rightWeapon)
		{
			return;
		}
		WeaponAltFire componentInChildren = weaponHandler.rightWeapon.gameObject.GetComponent<WeaponAltFire>();
		if (componentInChildren)
		{
			componentInChildren.Click();
		}
	}

	public void CallRelease()
	{
		if (!weaponHandler.rightWeapon)
		{
			return;
		}
		WeaponAltFire componentInChildren = weaponHandler.rightWeapon.gameObject.GetComponent<WeaponAltFire>();
		// A release is only sent and performed while the alt fire is held.
		if (componentInChildren && componentInChildren.isHolding)
		{
			if (PhotonServerConnector.IsNetworkMatch)
			{
				SendData(new byte[1] { 2 });
			}
			DoRelease();
		}
	}

	public void DoRelease()
	{
		if (!weaponHandler.rightWeapon)
		{
			return;
		}
		WeaponAltFire componentInChildren = weaponHandler.rightWeapon.gameObject.GetComponent<WeaponAltFire>();
		if (componentInChildren)
		{
			componentInChildren.Release();
		}
	}

	public override void OnDataRecieved(byte[] data)
	{
		Debug.Log("alt fire data recieved!");
		// Codes other than 1 and 2 are ignored.
		switch (data[0])
		{
		case 1:
			DoClick();
			break;
		case 2:
			DoRelease();
			break;
		}
	}
}
