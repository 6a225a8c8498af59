/*
 * Invokes hitEvent whenever its projectile reports a hit. It finds ProjectileHit on a parent, or
 * through UnparentAndFollow's target when detached, and subscribes Hit to hitAction.
 */
using UnityEngine;

public class BulletHitEvent : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent hitEvent;
    // Start is called before the first frame update
    void Start()
    {
        ProjectileHit projectileHit = GetComponentInParent<ProjectileHit>();
        if (!projectileHit) {
            UnparentAndFollow unparentAndFollow = GetComponentInParent<UnparentAndFollow>();
            if (unparentAndFollow) {
                projectileHit = unparentAndFollow.target.GetComponent<ProjectileHit>();
            }
        }

        if (projectileHit) {
            projectileHit.hitAction += Hit;
        }
    }

    public void Hit(RaycastHit hit)
    {
        hitEvent.Invoke();
    }
}
