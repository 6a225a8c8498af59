using UnityEngine;

/// <summary>
/// While enabled, attaches a copy of objectToAdd to every projectile the player spawns, optionally
/// only for the gun in one hand.
/// </summary>
public class Blessing_AddObjectToBullet : MonoBehaviour
{
	public GameObject objectToAdd;

	public LeftRight leftRightAllowed;

	private WeaponHandler wh;

	private Player player;

	private void Awake()
	{
		wh = GetComponentInParent<WeaponHandler>();
		player = GetComponentInParent<Player>();
	}

	private void OnEnable()
	{
		player.SpawnProjectileAction += Shoot;
	}

	private void OnDisable()
	{
		if (player)
		{
			player.SpawnProjectileAction -= Shoot;
		}
	}

	private void Shoot(ProjectileHit bullet, Gun gun)
	{
		if (leftRightAllowed == LeftRight.Right && wh.rightWeapon && gun.gameObject != wh.rightWeapon.gameObject)
		{
			return;
		}
		if (leftRightAllowed == LeftRight.Left && wh.leftWeapon && gun.gameObject != wh.leftWeapon.gameObject)
		{
			return;
		}
		AddObject(bullet);
	}

	protected virtual void AddObject(ProjectileHit bullet)
	{
		Instantiate(objectToAdd, bullet.transform.position, bullet.transform.rotation, bullet.transform);
	}
}
