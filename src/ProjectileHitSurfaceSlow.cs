/*
 * A surface that almost stops each projectile entering it. It scales velocity and gravity by
 * 0.002, extends the projectile's lifetime by 50 s, switches its trail to trailGradient, and plays
 * particles and a wobble. When the surface is destroyed, projectiles that still exist get their
 * speed and gravity back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileHitSurfaceSlow : ProjectileHitSurface
{
	private void Start()
	{
		this.wobble = base.transform.parent.GetComponentInChildren<ShieldWobble>();
		this.parts = this.wobble.GetComponentsInChildren<ParticleSystem>();
	}

	public override HitEffect HitSurface(RaycastHit hit, GameObject projectile)
	{
		// Each projectile is slowed only once, so the scaling does not compound.
		if (this.bullets.Contains(projectile))
		{
			return HitEffect.MustReturn;
		}
		this.bullets.Add(projectile);
		for (int i = 0; i < this.parts.Length; i++)
		{
			this.parts[i].transform.position = hit.point;
			this.parts[i].transform.rotation = Quaternion.LookRotation(hit.normal);
			this.parts[i].Play();
		}
		MoveTransform component = projectile.GetComponent<MoveTransform>();
		if (component)
		{
			// For example, 300 becomes 0.6; OnDestroy divides by the same factor to give back 300.
			component.velocity *= 0.002f;
			component.gravity *= 0.002f;
			RemoveAfterSeconds component2 = component.GetComponent<RemoveAfterSeconds>();
			if (component2)
			{
				component2.seconds += 50f;
			}
		}
		projectile.transform.position = hit.point;
		PublicGameObject componentInChildren = projectile.GetComponentInChildren<PublicGameObject>();
		if (componentInChildren)
		{
			componentInChildren.publicGameObject.GetComponentInChildren<BulletTrail>().TurnSlow(this.trailGradient);
		}
		this.wobble.OnHit(hit.point);
		return HitEffect.MustReturn;
	}

	/// <summary>
	/// Skips projectiles that were destroyed in the meantime.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < this.bullets.Count; i++)
		{
			if (this.bullets[i])
			{
				MoveTransform component = this.bullets[i].GetComponent<MoveTransform>();
				if (component)
				{
					component.velocity /= 0.002f;
					component.gravity /= 0.002f;
				}
			}
		}
	}

	private ShieldWobble wobble;

	private ParticleSystem[] parts;

	public Gradient trailGradient;

	private List<GameObject> bullets = new List<GameObject>();
}
