using UnityEngine;

/// <summary>
/// While enabled, spawns a copy of objectToSpawn where each of the player's projectiles hits,
/// facing out of the hit surface, optionally only for the gun in one hand.
/// </summary>
public class Blessing_AddObjectToBulletHit : MonoBehaviour
{
	public GameObject objectToSpawn;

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
		player.SpawnProjectileAction += AddHitAction;
	}

	private void OnDisable()
	{
		if ((bool)player)
		{
			player.SpawnProjectileAction -= AddHitAction;
		}
	}

	private void AddHitAction(ProjectileHit bullet, Gun gun)
	{
		if (leftRightAllowed == LeftRight.Right && (bool)wh.rightWeapon && gun.gameObject != wh.rightWeapon.gameObject)
		{
			return;
		}
		if (leftRightAllowed == LeftRight.Left && (bool)wh.leftWeapon && gun.gameObject != wh.leftWeapon.gameObject)
		{
			return;
		}
		bullet.hitAction += Hit;
	}

	private void Hit(RaycastHit hit)
	{
		Instantiate(objectToSpawn, hit.point, Quaternion.LookRotation(hit.normal));
	}
}
