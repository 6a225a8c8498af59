/*
 * A shield surface with health. It takes each projectile's damage only once, plays hit particles
 * and a wobble, and breaks when health reaches zero. With syncHealth, damage done on this client
 * is sent through the parent's ProjectileSyncWatcher, and damage received from other clients comes
 * back through TakeDamage. Breaking invokes dieEvent, plays the parent CurveAnimation out, invokes
 * breakEvent and forgets past damagers.
 */
using System;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class ProjectileHitSurfaceShield : ProjectileHitSurface
{
    private void Start()
    {
        // The watcher is looked up only when syncing, so sw is null otherwise.
        if (this.syncHealth)
        {
            this.sw = base.GetComponentInParent<ProjectileSyncWatcher>();
            this.sw.DoStuffWithFloatAction += this.TakeDamage;
        }
        this.wobble = base.transform.parent.GetComponentInChildren<ShieldWobble>();
        this.currentHealth = this.health;
    }

	public void TakeDamage(float dmg)
	{
		this.currentHealth -= dmg;
	}

    public override HitEffect HitSurface(RaycastHit hit, GameObject projectile)
    {
        projectile.transform.position = hit.point;
        // A projectile that already hit is only snapped to the surface and not damaged again.
        if (this.damagers.Contains(projectile))
        {
            return HitEffect.CanContinue;
        }
        // Projectiles heading within 90° of the parent's forward are not absorbed.
        if (this.checkParentForward && Vector3.Angle(base.transform.parent.forward, projectile.transform.forward) < 90f)
        {
            return HitEffect.MustReturn;
        }
        this.damagers.Add(projectile);
        for (int i = 0; i < this.parts.Length; i++)
        {
            this.parts[i].transform.position = hit.point;
            this.parts[i].transform.rotation = Quaternion.LookRotation(hit.normal);
            this.parts[i].Play();
        }
        float num = projectile.GetComponent<ProjectileHit>().Damage();
        this.currentHealth -= num;
        // On the breaking hit the damage is not sent; only surviving hits are synced.
        if (this.currentHealth <= 0f)
        {
            this.Die();
        }
        else if (this.syncHealth)
        {
            this.sw.CallDoStuffWithFloat(num, false, false, false);
        }
        this.wobble.OnHit(hit.point);
        return HitEffect.CanContinue;
    }

	private void Die()
	{
		this.dieEvent.Invoke();
		this.DieEffects();
	}

	public void DieEffects()
	{
		CurveAnimation componentInParent = base.transform.GetComponentInParent<CurveAnimation>();
		componentInParent.PlayOut();
		componentInParent.Stop();
		componentInParent.ResetAnimationState();
		this.breakEvent.Invoke();
		this.damagers.Clear();
	}

	public float GetCurrentHealth()
	{
		return this.currentHealth;
	}

	/// <summary>
	/// Clamped to between -1 and health; for example, health 100 and current 95 plus 20 gives 100.
	/// </summary>
	internal void AddHP(float v)
	{
		this.currentHealth += v;
		this.currentHealth = Mathf.Clamp(this.currentHealth, -1f, this.health);
	}

	/// <summary>
	/// Restores health but keeps the damagers list.
	/// </summary>
	public void Reset()
	{
		this.currentHealth = this.health;
	}

	private List<GameObject> damagers = new List<GameObject>();

	public bool syncHealth;

	public bool checkParentForward;

	private ShieldWobble wobble;

	public ParticleSystem[] parts;

	public UnityEvent breakEvent;

	public UnityEvent dieEvent;

	public float health;

	private float currentHealth;

	private ProjectileSyncWatcher sw;
}
