/*
 * Stacks slow effects into the player's speed multiplier. AddSlow queues an effect and bursts
 * particles. Each FixedUpdate updates every effect, multiplies their slows together, drops expired
 * ones and writes the result.
 */
using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;

public class PlayerMovementSlowHandler : MonoBehaviour
{
	private List<StatusEffect> statusEffects = new List<StatusEffect>();

	public ParticleSystem cameraParticles;

	public ParticleSystem worldParticles;

	private Player player;

	private RigidbodyHolder rigHolder;

	private void Start()
	{
		rigHolder = GetComponentInParent<RigidbodyHolder>();
		player = GetComponentInParent<Player>();
	}

	private void FixedUpdate()
	{
		float num = 1f;
		for (int i = 0; i < statusEffects.Count; i++)
		{
			statusEffects[i].UpdateStatusEffect(null);
			// Each effect scales the running value by 1 minus its amount, clamped to 0–1. Two
			// effects of 0.5 give 1, then 0.5, then 0.25; with no effects the multiplier is 1.
			num = Mathf.Lerp(num, 0f, statusEffects[i].amount);
			if (statusEffects[i].duration <= 0f)
			{
				// Step the index back after removing so the next effect is still processed this step.
				statusEffects.Remove(statusEffects[i]);
				i--;
			}
		}
		player.stats.speedMultiplier = num;
	}

	internal void AddSlow(float amount, float duration, TABGPlayerClient sender)
	{
		// The amount grows by 1.2 before use, so 0.5 becomes 0.6 and emits 6 particles in each
		// system.
		amount *= 1.2f;
		StatusEffect statusEffect = new StatusEffect();
		statusEffect.duration = duration;
		statusEffect.amount = amount;
		statusEffect.sender = sender;
		if (cameraParticles)
		{
			cameraParticles.Emit((int)(amount * 10f));
		}
		if (worldParticles)
		{
			worldParticles.Emit((int)(amount * 10f));
		}
		statusEffects.Add(statusEffect);
	}
}
