/*
 * Moves each listed particle system to the hit point, 0.05 units out along the surface normal and
 * facing away from the surface, then plays it.
 */
using UnityEngine;

public class ProjectileHitPlayPart : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		for (int i = 0; i < this.part.Length; i++)
		{
			this.part[i].transform.position = hit.point + hit.normal * 0.05f;
			this.part[i].transform.rotation = Quaternion.LookRotation(hit.normal);
			this.part[i].Play();
		}
		return HitEffect.CanContinue;
	}

	public ParticleSystem[] part;
}
