/*
 * On the owning client, applies a networked player effect to a damageable player hit by a
 * projectile, skipping hits on shield colliders. The effect is either a pull along the
 * projectile's backward direction or an amount scaled by stacking, with a duration.
 */
using UnityEngine;

public class ProjectileHitAddPlayerEffect : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		NetworkOwner networkOwner = base.GetComponentInParent<NetworkOwner>();
		// Only the owner applies the effect, so a hit is not sent once by every client.
		if (networkOwner && !networkOwner.IsMine())
		{
			return HitEffect.CanContinue;
		}
		Player component = hit.transform.root.GetComponent<Player>();
		if (!component)
		{
			return HitEffect.CanContinue;
		}
		if (!hit.transform.GetComponentInParent<Damagable>())
		{
			return HitEffect.CanContinue;
		}
		if (hit.collider.GetComponent<ProjectileHitSurfaceShield>())
		{
			return HitEffect.CanContinue;
		}
		float num = 1f;
		Stacking component2 = base.GetComponent<Stacking>();
		if (component2)
		{
			ProjectileHit component3 = gameObject.GetComponent<ProjectileHit>();
			// The stacking multiplier comes from the damage of the ProjectileHit on the passed-in
			// object.
			num = component2.GetStacking(component3.damage);
		}
		ProjectileHit component4 = base.GetComponentInParent<ProjectileHit>();
		if (component.playerEffects)
		{
			if (this.effectType == PlayerEffectType.PullPlayer)
			{
				// The pull points opposite the projectile's forward and scales with the parent
				// ProjectileHit's damage.
				component.playerEffects.CallNetworkedMiscEffect(this.effectType, -base.transform.forward * this.amount * component4.damage, true);
			}
			else
			{
				component.playerEffects.CallNetworkedMiscEffect(this.effectType, this.amount * num, this.duration, true);
			}
		}
		return HitEffect.CanContinue;
	}

	public PlayerEffectType effectType;

	public float duration;

	public float amount = 1f;
}
