/*
 * Teleports the projectile's spawner player to where the projectile hit.
 */
using UnityEngine;

public class ProjectileHitTeleport : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		SpawnerHolder componentInParent = base.GetComponent<SpawnerHolder>();
		if (!componentInParent || !componentInParent.spawner)
		{
			return HitEffect.CanContinue;
		}
		// Aims 0.7 units out from the surface at the projectile's position; if that point is not
		// visible from the hit point, it falls back to 0.7 units above the hit.
		Vector3 point = base.transform.position + hit.normal * 0.7f;
		if (!PhysicsFunctions.CanSee(hit.point, point))
		{
			point = hit.point + Vector3.up * 0.7f;
		}
		Player component = componentInParent.spawner.GetComponent<Player>();
		if (component)
		{
			component.MovePlayer(point, false);
		}
		return HitEffect.CanContinue;
	}
}
