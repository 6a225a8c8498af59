/*
 * A surface that pushes its TrejectoryCalculator along the projectile's direction, at most once
 * per cooldown, and always returns MustReturn.
 */
using UnityEngine;

public class ProjectileHitSurfaceLeaf : ProjectileHitSurface
{
	public override HitEffect HitSurface(RaycastHit hit, GameObject projectile)
	{
		// With cooldown 0.2, a hit at t=1.0 pushes, one at 1.1 is ignored, and one at 1.25 pushes
		// again.
		if (this.lastTime + this.cooldown > Time.time)
		{
			return HitEffect.MustReturn;
		}
		this.lastTime = Time.time;
		this.trejCol.Push(projectile.transform.forward * this.force);
		return HitEffect.MustReturn;
	}

	private void Start()
	{
		this.trejCol = base.GetComponent<TrejectoryCalculator>();
	}

	private TrejectoryCalculator trejCol;

	private float lastTime;

	public float cooldown = 0.2f;

	public float force = 10f;
}
