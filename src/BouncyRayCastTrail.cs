/*
 * Checks the path a projectile moved since the last frame, and either hits something or bounces. A
 * sphere cast first hands the first qualifying hit to ProjectileHit and stops. Otherwise a ray
 * cast reflects the MoveTransform velocity off colliders without a rigidbody while bounces remain,
 * playing the bounce effect and a ground sound.
 */
using UnityEngine;

public class BouncyRayCastTrail : MonoBehaviour
{
    public int bounceEffectID = -1;
    public int bouncesAllowed = 10;
    ProjectileHit hit;
    Vector3 lastPosition;
    SpawnerHolder spawnerHolder;
    MoveTransform moveTrans;
    public LayerMask mask;
    BulletHitSfx sfx;
    // Start is called before the first frame update
    void Start()
    {
        hit = GetComponent<ProjectileHit>();
        spawnerHolder = GetComponent<SpawnerHolder>();
        lastPosition = transform.position;
        moveTrans = GetComponent<MoveTransform>();
        sfx = GetComponent<BulletHitSfx>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 dir = transform.position - lastPosition;
        Ray testRay = new Ray(lastPosition, dir);
        RaycastHit[] hits = Physics.SphereCastAll(testRay, .4f, Vector3.Distance(transform.position, lastPosition), mask); ;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider)
            {
                // Rigidbody hits, or any hit once bounces run out, count as impacts; hits on the
                // spawner's own root are skipped.
                if (hits[i].rigidbody || bouncesAllowed <= 0)
                {
                    if (!spawnerHolder || !spawnerHolder.spawner || spawnerHolder.spawner != hits[i].transform.root)
                    {
                        hit.Hit(hits[i]);
                        return;
                    }
                }
            }
        }

        hits = Physics.RaycastAll(testRay, Vector3.Distance(transform.position, lastPosition), mask);
        for (int i = 0; i < hits.Length; i++)
        {
            // Each ray hit on a collider without a rigidbody reflects the velocity and uses up one
            // bounce, so one frame can spend several bounces.
            if (hits[i].collider && !hits[i].rigidbody && bouncesAllowed > 0)
            {
                moveTrans.velocity = Vector3.Reflect(moveTrans.velocity, hits[i].normal);
                transform.position = hits[i].point;
                bouncesAllowed--;
                ParticlePlayer.PlayEffect(bounceEffectID, hits[i].point, hits[i].normal);
                if (sfx) {
                    sfx.PlaySound(TagToGroundID.GetGroundID(hits[i].collider.transform.tag), hits[i].point);
                }
            }
        }

        lastPosition = transform.position;
    }

}
