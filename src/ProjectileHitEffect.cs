using UnityEngine;

/// <summary>
/// An on-hit behaviour of a projectile. ProjectileHit runs each one in turn; MustReturn stops the hit
/// there, so the projectile takes no damage step and is not removed.
/// </summary>
public abstract class ProjectileHitEffect : MonoBehaviour
{
	public abstract HitEffect Hit(RaycastHit hit, GameObject gameObject);
}
