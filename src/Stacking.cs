using UnityEngine;

/// <summary>
/// Builds up with each hit of the projectile it sits on. Every call adds damage times perDamage and
/// returns the total so far, which hit effects use as a multiplier.
/// </summary>
public class Stacking : MonoBehaviour
{
	public float perDamage = 0.025f;

	private float stacks;

	public float GetStacking(float damage)
	{
		this.stacks += damage * this.perDamage;
		return this.stacks;
	}
}
