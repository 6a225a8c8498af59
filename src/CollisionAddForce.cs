/*
 * When another player's body hits this object, gives all of that player's rigidbodies the same
 * horizontal velocity change away from this object, at most once every 0.5 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionAddForce : MonoBehaviour
{
    public float forceAmount = 25;

    float counter;

    // Update is called once per frame
    void Update()
    {
        counter += Time.deltaTime;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.root == transform.root)
            return;

        Player hitPlayer = collision.gameObject.GetComponentInParent<Player>();

        if (!hitPlayer)
            return;

        if (counter < 0.5f)
            return;

        // The cooldown resets only on hits that pass the checks above.
        counter = 0;

        if (hitPlayer) {
            Vector3 dir = (hitPlayer.m_torso.transform.position - transform.position);
            dir.y = 0;
            dir = dir.normalized;

            List<Rigidbody> rigs = hitPlayer.rigHolder.AllRigs;

            // Iterates over a copy, so the loop does not enumerate the live AllRigs list.
            Rigidbody[] rigsCpy = rigs.ToArray();

            foreach (Rigidbody rig in rigsCpy) {
                rig.AddForce(dir * forceAmount, ForceMode.VelocityChange);
            }
        }
    }
}
