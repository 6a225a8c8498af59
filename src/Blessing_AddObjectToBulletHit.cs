using UnityEngine;

/// <summary>
/// While enabled, spawns a copy of objectToAdd where each of the player's projectiles hits, facing
/// out of the hit surface, optionally only for the gun in one hand.
/// </summary>
public class Blessing_AddObjectToBulletHit : Blessing_AddObjectToBullet
{
	protected override void AddObject(ProjectileHit bullet)
	{
		bullet.hitAction += hit => Instantiate(objectToAdd, hit.point, Quaternion.LookRotation(hit.normal));
	}
}
