/*
 * Slows any player hit by a projectile, passing the owner of the projectile's network object as
 * the attacker, or null if there is none.
 */
using UnityEngine;

public class ProjectileHitMovementSlow : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		Player component = hit.transform.root.GetComponent<Player>();
		if (!component)
		{
			return HitEffect.CanContinue;
		}
		if (component.playerEffects)
		{
			NetworkOwner componentInParent = base.GetComponentInParent<NetworkOwner>();
			// Uses the first NetworkOwner found on this object or its parents.
			global::Landfall.Network.TABGPlayerClient atacker = (componentInParent == null) ? null : componentInParent.OwnerPlayer();
			component.playerEffects.AddSlow(this.amount, this.duration, atacker);
		}
		Stacking component2 = base.GetComponent<Stacking>();
		if (component2)
		{
			ProjectileHit component3 = gameObject.GetComponent<ProjectileHit>();
			component2.GetStacking(component3.damage);
		}
		return HitEffect.CanContinue;
	}

	public float amount = 1f;

	public float duration;
}
