/*
 * Reflects the projectile's velocity off each surface it hits during its first forSeconds; after
 * that, hits pass through with CanContinue.
 */
using UnityEngine;

public class ProjectileBounce : ProjectileHitEffect
{
	private void Update()
	{
		this.forSeconds -= Time.deltaTime;
	}

	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		// Update counts forSeconds down without a lower limit, so once it goes negative it stays
		// there.
		if (this.forSeconds < 0f)
		{
			return HitEffect.CanContinue;
		}
		MoveTransform component = base.GetComponent<MoveTransform>();
		if (component)
		{
			component.velocity = Vector3.Reflect(component.velocity, hit.normal);
		}
		return HitEffect.MustReturn;
	}

	public float forSeconds = 1.5f;
}
