/*
 * While the local player's Skydiving component is enabled, pushes each of the player's rigidbodies
 * upward every physics step, by an amount read from curve at that body's height above this object.
 * Start caches the player's components, so Player.localPlayer must exist when this object starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddForceToSkydivingPlayerAboveThisPoint : MonoBehaviour
{
    public AnimationCurve curve;
    public float forceMultiplier = 25f;
    public float torsoMultiplier = 2f;
    private Rigidbody torso;
    private Rigidbody hip;
    private RigidbodyHolder rigs;
    private Skydiving sky;
    private List<Rigidbody> m_rigidbodies;

    private void Start()
    {
        this.sky = Player.localPlayer.GetComponent<Skydiving>();
        this.rigs = Player.localPlayer.GetComponent<RigidbodyHolder>();
        this.torso = Player.localPlayer.GetComponentInChildren<Torso>().GetComponent<Rigidbody>();
        this.hip = Player.localPlayer.GetComponentInChildren<Hip>().GetComponent<Rigidbody>();
        this.m_rigidbodies = this.rigs.AllRigs;
    }

    private void FixedUpdate()
    {
        if (this.sky.enabled)
        {
            for (int index = 0; index < this.m_rigidbodies.Count; ++index)
            {
                Rigidbody rigidbody = this.m_rigidbodies[index];
                if (rigidbody)
                {
                    // A body 10 units above this object samples curve at 10, and a curve value of
                    // 0.5 with the default multiplier of 25 gives 12.5 units/s² upward.
                    float num = this.curve.Evaluate(
                                    rigidbody.transform.position.y - this.transform.position.y) *
                                this.forceMultiplier;
                    
                    // With the default torsoMultiplier, the same case gives the torso 25 units/s².
                    if (rigidbody == this.torso)
                        num *= this.torsoMultiplier;
                    
                    // Acceleration mode ignores mass, so every body at the same height gets the
                    // same lift.
                    rigidbody.AddForce(Vector3.up * num, ForceMode.Acceleration);
                }
            }
        }
    }
}
