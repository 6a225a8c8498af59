/*
 * Runs fire, poison and assassin-poison damage over time on a player. AddDot turns total damage
 * into a per-tick amount and queues a StatusEffect. Update advances every effect, and on each tick
 * deals damage, emits particles and plays the attacker's hit sound. Expired effects are then
 * removed. Offline, damage is applied directly. Online, only the client that controls this player
 * applies it, tagged with the sender as owner.
 */
using Landfall.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDamageOverTimeHandler : MonoBehaviour
{
    public ParticleSystem cameraParticlesFire;
    public ParticleSystem worldParticlesFire;
    public ParticleSystem cameraParticlesPoison;
    public ParticleSystem worldParticlesPoison;

    public ParticleSystem cameraAssassinParticlesPoison;
    public ParticleSystem worldAssassinParticlesPoison;

    /// <summary>
    /// Active effects, in the order they were added.
    /// </summary>
    private List<StatusEffect> statusEffects = new List<StatusEffect>();

    private Player player;

	private float totalFireDmg;

	private float totalDMG;

    void Start()
    {
        player = GetComponentInParent<Player>();
    }

    void Update()
    {
        for (int i = 0; i < statusEffects.Count; i++)
        {
            // The delegate runs inside UpdateStatusEffect, before the removal check below, so
            // statusEffects[i] still refers to the ticking effect.
            statusEffects[i].UpdateStatusEffect(delegate
            {
                // Offline outside a boss fight: the damage points straight up, with no owner, and
                // is not self-damage.
                if (!PhotonServerConnector.IsNetworkMatch && !BossFightHandler.IN_BOSS_FIGHT && player)
                {
                    player.m_playerDeath.TakeDamage(Vector3.up * statusEffects[i].amount, player.Torso.transform.position, downDamage: false, null, shouldDamageTimer: false, dealSelfDamage: false, null, null, false, statusEffects[i].lethal, false);
                }
                else if (player == Player.localPlayer && player && player.m_hasControl && player.m_hasControl.hasControl && !statusEffects[i].sender.IsDead)
                {
                    InternalNetworkOwner owner = new InternalNetworkOwner(statusEffects[i].sender.PlayerIndex, null);
                    // This gives a random horizontal direction: a sphere point with y zeroed, then
                    // normalized.
                    Vector3 randomDirection = UnityEngine.Random.onUnitSphere;
                    randomDirection.y = 0f;
                    randomDirection = randomDirection.normalized;
                    player.m_playerDeath.TakeDamage(randomDirection * statusEffects[i].amount, player.Torso.transform.position, downDamage: false, null, shouldDamageTimer: false, dealSelfDamage: true, null, owner, false, statusEffects[i].lethal, true);
                }
                // Particles are emitted on every tick, whichever damage branch ran.
                EmitParts(statusEffects[i].effectType, statusEffects[i].amount);
                // The hit sound is for the attacker, so it never plays on the victim's own player.
                if (!(player == Player.localPlayer))
                {
                    // Offline, the local player counts as the attacker, unless the target is dead
                    // or down.
                    if (!PhotonServerConnector.IsNetworkMatch)
                    {
                        if (!player.m_playerDeath.dead && !player.m_playerDeath.isDown)
                        {
                            Player.localPlayer.m_player2dSFX.PlayHit(player.Torso.transform.position, statusEffects[i].amount, 1f, null, 0, statusEffects[i]);
                        }
                    }
                    else
                    {
                        InternalNetworkOwner owner2 = new InternalNetworkOwner(statusEffects[i].sender.PlayerIndex, null);
                        // Online, the hit sound plays only on the sender's own client.
                        if (owner2.IsMine() && !player.m_playerDeath.dead && !player.m_playerDeath.isDown)
                        {
                            Player.localPlayer.m_player2dSFX.PlayHit(player.Torso.transform.position, statusEffects[i].amount, 1f, null, 0, statusEffects[i]);
                        }
                    }
                }
            });
            // Removing at the current index and stepping back keeps the next effect updating in
            // this frame.
            if (statusEffects[i].duration <= 0f)
            {
                statusEffects.RemoveAt(i);
                i--;
            }
        }
    }
    
    /// <summary>
    /// The local player gets the camera systems and others the world systems, with fire as the
    /// default choice. The local branch requires cameraParticlesFire to exist, even for poison.
    /// </summary>
    private void EmitParts(PlayerEffectType effectType, float amount) {
        if (player == Player.localPlayer) {
            if (cameraParticlesFire) {
                ParticleSystem ps = cameraParticlesFire;
                if (effectType == PlayerEffectType.Poison) {
                    ps = cameraParticlesPoison;
                }

                if (effectType == PlayerEffectType.AssassinPoison) {
                    ps = cameraAssassinParticlesPoison;
                }

                if (ps) {
                    // Count is amount × 3, truncated and clamped to 1..10: 2.5 gives 7, 0.1 gives
                    // 1, 5 gives 10.
                    ps.Emit(Mathf.Clamp((int)(amount * 3), 1, 10));
                }
            }
        } else {
            ParticleSystem ps = worldParticlesFire;
            if (effectType == PlayerEffectType.Poison) {
                ps = worldParticlesPoison;
            }
            if (effectType == PlayerEffectType.AssassinPoison) {
                ps = worldAssassinParticlesPoison;
            }
            if (ps) {
                ps.Emit(Mathf.Clamp((int)(amount * 3), 1, 10));
            }
        }
    }

    /// <summary>
    /// Types other than the three listed keep the StatusEffect defaults: tick 0.3, not lethal,
    /// audio 1, black.
    /// </summary>
    public void AddDot(float damage, float duration, TABGPlayerClient sender, PlayerEffectType effectType)
    {
        totalDMG += damage;
        StatusEffect statusEffect = new StatusEffect();
        statusEffect.duration = duration;
        statusEffect.sender = sender;
        statusEffect.effectType = effectType;
        if (effectType == PlayerEffectType.Fire)
        {
            statusEffect.tickRate = 0.25f;
            statusEffect.lethal = true;
            statusEffect.audioMultiplier = 0.025f;
            statusEffect.effectColor = new Color(1f, 0.6392157f, 0.2509804f);
        }

        if (effectType == PlayerEffectType.Poison)
        {
            statusEffect.lethal = false;
            statusEffect.tickRate = 0.5f;
            statusEffect.audioMultiplier = 0.025f;
            statusEffect.effectColor = new Color(0.2509804f, 1f, 0.3137255f);
        }

        if (effectType == PlayerEffectType.AssassinPoison)
        {
            statusEffect.lethal = false;
            statusEffect.audioMultiplier = 0.025f;
            statusEffect.effectColor = new Color(0.3882353f, 0.2509804f, 1f);
            statusEffect.tickRate = 0.5f;
        }

        // Example: fire with 10 damage over 2 s at a 0.25 tick gives 8 ticks of 1.25. The real
        // tick count depends on frame times.
        damage /= duration / statusEffect.tickRate;
        statusEffect.amount = damage;
        // One burst of particles is shown as soon as the effect is added.
        EmitParts(effectType, statusEffect.amount);
        statusEffects.Add(statusEffect);
    }
}
