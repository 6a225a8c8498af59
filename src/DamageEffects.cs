/*
 * Drives a screen-damage value as a damped spring and spawns directional hit particles. TakeDamage
 * clamps the hit to magnitude 100 and adds up to 1 to damageVelocity. FixedUpdate damps that
 * velocity and pulls it back against damageValue. Update integrates it into damageValue, but only
 * while the root's HasControl reports visual control.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DamageEffects : MonoBehaviour
{
	private void Start()
	{
		this.player = base.GetComponent<Player>();
		this.hasControl = base.transform.root.GetComponent<HasControl>();
		this.death = base.transform.root.GetComponent<PlayerDeath>();
		this.screenShake = base.transform.root.GetComponentInChildren<WobbleShake>();
		this.hip = base.transform.root.GetComponentInChildren<Transform>().transform;
		if (base.transform.root.GetComponentInChildren<PlayerCamera>(true))
		{
			this.comparedTransform = base.transform.root.GetComponentInChildren<IgnoreLocalAxis>(true).transform;
		}
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
		if (this.hasControl && this.hasControl.hasVisualControl)
		{
			// The frame time is capped at 0.03, so a long frame cannot push damageValue too far in
			// one step.
			this.damageValue += this.damageVelocity * Mathf.Clamp(Time.deltaTime, 0f, 0.03f) * 20f;
		}
	}

	private void FixedUpdate()
	{
		this.damageVelocity *= 0.6f;
		// Velocity keeps 60 percent per physics step and is pulled back by 5 percent of the
		// current value, so damageValue settles back toward zero.
		this.damageVelocity -= this.damageValue * 0.05f;
	}

	public void TakeDamage(Vector3 damage, bool noPart = false)
	{
		damage = Vector3.ClampMagnitude(damage, 100f);
		// A hit of magnitude 30 adds 0.6; any hit of 50 or more adds the full 1.
		float amount = damage.magnitude * 0.02f;
		amount = Mathf.Clamp(amount, 0f, 1f);
		this.damageVelocity += amount;
		if (!noPart)
		{
			this.DirectionalParticles(damage);
		}
	}

	private void DirectionalParticles(Vector3 damage)
	{
		if (!this.particleParent)
		{
			return;
		}
		damage = this.player.playerDir.transform.TransformDirection(damage);
		// The hit direction is mapped into the particle parent's plane, with x mirrored and z made
		// vertical, and the copy is turned to face along it.
		damage = new Vector3(-damage.x, damage.z, 0f);
		GameObject particles = UnityEngine.Object.Instantiate<GameObject>(this.particleParent.gameObject, this.particleParent.transform.position, this.particleParent.transform.rotation, this.particleParent.transform.parent);
		// Each burst is a fresh copy of particleParent with a three-second RemoveAfterSeconds, so
		// overlapping hits do not restart each other's particles.
		particles.AddComponent<RemoveAfterSeconds>().seconds = 3f;
		this.dmgParts = particles.GetComponentsInChildren<ParticleSystem>();
		particles.transform.localRotation = Quaternion.LookRotation(damage);
		for (int i = 0; i < this.dmgParts.Length; i++)
		{
			this.dmgParts[i].Play();
		}
	}

	private WobbleShake screenShake;

	private Transform comparedTransform;

	public float damageValue;

	public float damageVelocity;

	private Transform hip;

	private PlayerDeath death;

	private HasControl hasControl;

	private Player player;

	public Transform particleParent;

	private ParticleSystem[] dmgParts;
}
