/*
 * Pushes every rigidbody of a player's body, either at once or spread over physics steps. AddForce
 * applies one impulse, twenty times the force, to each rig. AddForceOverTime adds to a stored
 * force that FixedUpdate applies the same way each step, shrinking it by 15% until its length is
 * 0.1 or less. Both public methods first refresh the rig list from RigidbodyHolder.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerKnockback : MonoBehaviour
{
    private RigidbodyHolder allRigs;
    private List<Rigidbody> m_rigidbodies;
    private StandingDataHandler standing;
    private WeaponHandler weapons;
    private Vector3 currentForce;
    private void Start()
    {
        this.allRigs = base.GetComponent<RigidbodyHolder>();
        this.m_rigidbodies = this.allRigs.AllRigs;
    }
    private void FixedUpdate()
    {
        if ((double)this.currentForce.magnitude > 0.1)
        {
            for (int i = 0; i < this.m_rigidbodies.Count; i++)
            {
                if (m_rigidbodies[i])
                    this.m_rigidbodies[i].AddForce(this.currentForce * 20f, ForceMode.Impulse);
            }
            // E.g. a force of length 1 is applied 15 times before its length falls to about 0.087.
            this.currentForce *= 0.85f;
        }
    }

    public void AddForce(Vector3 force)
    {
        this.m_rigidbodies = this.allRigs.AllRigs;
        for (int i = 0; i < this.m_rigidbodies.Count; i++)
        {
            if (m_rigidbodies[i])
                m_rigidbodies[i].AddForce(force * 20f, ForceMode.Impulse);
        }
    }

    public void AddForceOverTime(Vector3 force)
    {
        this.m_rigidbodies = this.allRigs.AllRigs;
        this.currentForce += force;
    }
}
