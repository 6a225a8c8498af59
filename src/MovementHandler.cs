using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the body along InputHandler's direction with a force per animation state, scaled by
/// strength, the speed stats and any movement damage taken, and makes the character jump.
/// </summary>
public class MovementHandler : MonoBehaviour
{
    public float force = 20f;

    /// <summary>
    /// Force multiplier per animation state, indexed by AnimationHandler.animationState.
    /// </summary>
    public float[] animationForceAmounts = new float[] { 0f, 1.5f, 1f, 0.3f, 0.8f, 0.3f, 0.5f, 0.2f };

    public float jumpForce = 7f;

    public float jumpCooldown = 0.5f;

    /// <summary>
    /// How fast movement damage wears off, as a fraction per second.
    /// </summary>
    public float movementDamageRecovery = 2f;

    private float movementDamage;

    private float sinceJump = 10f;

    private InputHandler input;

    private AnimationHandler anim;

    private StandingDataHandler standingData;

    private RigidbodyHolder rigs;

    private Strength str;

    private PlayerDeath death;

    private Sitting sitting;

    private Player player;

    private void Start()
    {
        input = GetComponent<InputHandler>();
        anim = GetComponent<AnimationHandler>();
        standingData = GetComponent<StandingDataHandler>();
        rigs = GetComponent<RigidbodyHolder>();
        str = GetComponent<Strength>();
        death = GetComponent<PlayerDeath>();
        sitting = GetComponent<Sitting>();
        player = GetComponent<Player>();
    }

    private void FixedUpdate()
    {
        sinceJump += Time.fixedDeltaTime;
        movementDamage = Mathf.Lerp(movementDamage, 0f, Time.fixedDeltaTime * movementDamageRecovery);
        int state = anim.animationState;
        if (death.dead || state < 0 || input.inputMovementDirection == Vector3.zero)
        {
            return;
        }
        // 100 movement damage halves the speed.
        float speed = force * animationForceAmounts[state] * str.strength * (1f + player.stats.movementSpeedAdd) * player.stats.speedMultiplier / (1f + movementDamage * 0.01f);
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].AddForce(input.inputMovementDirection * speed, ForceMode.Acceleration);
            }
        }
    }

    /// <summary>
    /// Needs the character grounded within the last 0.3 s; ignoreCooldown skips the wait between
    /// jumps.
    /// </summary>
    public void Jump(bool ignoreCooldown = false)
    {
        if (death.dead || death.isDown || sitting.isSeated || standingData.sinceGrounded > 0.3f)
        {
            return;
        }
        if (!ignoreCooldown && sinceJump < jumpCooldown)
        {
            return;
        }
        sinceJump = 0f;
        standingData.sinceGrounded = 0.5f;
        standingData.isGrounded = false;
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                Vector3 velocity = allRigs[i].velocity;
                velocity.y = Mathf.Max(velocity.y, 0f);
                allRigs[i].velocity = velocity + Vector3.up * jumpForce * str.strength;
            }
        }
    }

    public void TakeMovementDamage(float damage)
    {
        movementDamage += damage;
    }
}
