using UnityEngine;

/// <summary>
/// Current muscle strength of the character, 0 to 1, that the body forces are scaled by. It drops
/// at once when the character falls or dies and comes back at recoverySpeed per second.
/// </summary>
public class Strength : MonoBehaviour
{
    public float strength = 1f;

    public float recoverySpeed = 1f;

    private PlayerDeath death;

    private RagdollHandler ragdoll;

    private void Start()
    {
        death = GetComponent<PlayerDeath>();
        ragdoll = GetComponent<RagdollHandler>();
    }

    private void FixedUpdate()
    {
        float target = death.muscleFunction * ragdoll.notRagdollMultiplier;
        if (death.dead || ragdoll.timeToFall > 0f)
        {
            target = 0f;
        }
        if (target < strength)
        {
            strength = target;
        }
        else
        {
            strength = Mathf.MoveTowards(strength, target, Time.fixedDeltaTime * recoverySpeed);
        }
    }
}
