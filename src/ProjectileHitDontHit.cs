/*
 * A hit effect that does nothing and always returns MustReturn.
 */
using UnityEngine;

public class ProjectileHitDontHit : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		return HitEffect.MustReturn;
	}
}
