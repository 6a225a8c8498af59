/*
 * Applies slowAmount as movement damage to the first MovementHandler found on the target or its
 * parents.
 */
using UnityEngine;

public class PlayerEffect_Slow : PlayerEffect
{
	public float slowAmount = 100f;

	public override void DoEffect(Transform target, float multiplier)
	{
		MovementHandler component = target.GetComponentInParent<MovementHandler>();
		component?.TakeMovementDamage(slowAmount);
	}
}
