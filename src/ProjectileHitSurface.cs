/*
 * Base class for surfaces that decide how a projectile reacts when it hits them.
 */
using UnityEngine;

public abstract class ProjectileHitSurface : MonoBehaviour
{
	public abstract HitEffect HitSurface(RaycastHit hit, GameObject projectile);
}
