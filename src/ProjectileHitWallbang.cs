/*
 * Lets fast projectiles pass through walls. At 250 or more speed, if the wall blocks the line from
 * just ahead of the projectile to the hit point, the projectile is moved just past the hit with
 * half its damage. Otherwise it plays otherEffect and returns CanContinue.
 */
using System;
using UnityEngine;

public class ProjectileHitWallbang : ProjectileHitSurface
{
	public override HitEffect HitSurface(RaycastHit hit, GameObject projectile)
	{
		MoveTransform component = projectile.GetComponent<MoveTransform>();
		// Without a MoveTransform, only the line-of-sight test decides.
		if ((component && component.velocity.magnitude < 250f) || PhysicsFunctions.CanSee(projectile.transform.position + projectile.transform.forward * 0.25f, hit.point))
		{
			if (this.otherEffect)
			{
				UnityEngine.Object.Instantiate<GameObject>(this.otherEffect, hit.point, Quaternion.LookRotation(hit.normal));
			}
			return HitEffect.CanContinue;
		}
		if (this.pierceEffect)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.pierceEffect, hit.point, Quaternion.LookRotation(hit.normal));
		}
		projectile.GetComponent<ProjectileHit>().damage *= 0.5f;
		// Moves the projectile 0.001 units past the surface, along its forward direction.
		projectile.transform.position = hit.point + projectile.transform.forward * 0.001f;
		return HitEffect.MustReturn;
	}

	public GameObject pierceEffect;

	public GameObject otherEffect;
}
