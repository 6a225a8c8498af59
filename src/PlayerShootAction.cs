/*
 * Fires shootEvent whenever the parent Player spawns a projectile, staying subscribed only while
 * enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using Landfall.Network;

public class PlayerShootAction : MonoBehaviour
{
	public UnityEvent shootEvent;

	public LeftRight leftRightAllowed;

	private WeaponHandler wh;

	private void Start()
	{
		wh = GetComponentInParent<WeaponHandler>();
	}

	private void OnEnable()
	{
		GetComponentInParent<Player>().SpawnProjectileAction += Shoot;
	}

	private void OnDisable()
	{
		Player componentInParent = GetComponentInParent<Player>();
		if (componentInParent)
		{
			componentInParent.SpawnProjectileAction -= Shoot;
		}
	}

	private void Shoot(ProjectileHit bullet, Gun gun)
	{
		// With Right chosen, a shot is ignored only when a right weapon is held and the shot came
		// from another gun; with no right weapon held, every shot passes. Left works the same way,
		// and any other setting never filters.
		if (leftRightAllowed == LeftRight.Right && wh.rightWeapon && gun.gameObject != wh.rightWeapon.gameObject)
		{
			return;
		}
		if (leftRightAllowed == LeftRight.Left && wh.leftWeapon && gun.gameObject != wh.leftWeapon.gameObject)
		{
			return;
		}
		shootEvent.Invoke();
	}
}
