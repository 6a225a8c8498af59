/*
 * Caches a weapon's components on Awake and routes an attack request to its gun, its melee
 * component, or both. Any child Railing, even an inactive one, is hidden on Awake.
 */
using System;
using Landfall.Network;
using UnityEngine;

public class Weapon : MonoBehaviour
{
	[HideInInspector]
	public bool isADS;

	public Gun gun;

	public WeaponAltFire altFire;

	private MeleeWeapon meleeWeapon;

	public float ADSFOV = 60f;

	[HideInInspector]
	public Pickup pickup;

	[HideInInspector]
	public HoldableObject holdable;

	[HideInInspector]
	public Rigidbody rig;

	private void Awake()
	{
		rig = GetComponent<Rigidbody>();
		altFire = GetComponent<WeaponAltFire>();
		gun = GetComponent<Gun>();
		meleeWeapon = GetComponent<MeleeWeapon>();
		pickup = GetComponent<Pickup>();
		holdable = GetComponent<HoldableObject>();
		Railing componentInChildren = GetComponentInChildren<Railing>(includeInactive: true);
		if (componentInChildren)
		{
			componentInChildren.gameObject.SetActive(value: false);
		}
	}

	public void Attack(Transform actor, bool ADS, bool autoInput, Action RemoteStopShooting = null, Action<ShootWrapper> SetNetworkShoot = null, ShootDirectionWrapper directionWrapper = null, bool isFirstShot = false)
	{
		// A gun fires on a fresh press, when its fire mode compares greater than burst, or when
		// alwaysAllowHoldToFireGun is set; held input alone does not refire semi or burst guns.
		if (gun && (gun.currentFireMode > WeaponFireMode.burst || !autoInput || gun.alwaysAllowHoldToFireGun))
		{
			gun.Shoot(actor, ADS, SetNetworkShoot, burstShot: false, directionWrapper, forceShoot: false, isFirstShot, -1);
			// Semi-auto guns signal the caller to stop after one shot.
			if (gun.currentFireMode == WeaponFireMode.semi && RemoteStopShooting != null)
			{
				RemoteStopShooting();
			}
		}
		// Melee swings only on non-auto input; the second argument is true whenever a stop
		// callback was passed.
		if (!autoInput && meleeWeapon)
		{
			meleeWeapon.Attack(SetNetworkShoot, RemoteStopShooting != null, true);
		}
	}
}
