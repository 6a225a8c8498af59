using System;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// A punch or a melee weapon swing. Attack drives the body toward where its player looks for
/// swingTime; bodies struck during the swing take damageOnHit and a push of forceOnHit, once per
/// body a swing. A swing in progress is restarted only by a forced attack. A remote swing is only
/// shown, since its owner's client deals the damage. The local player is struck only when
/// allowHiLocalPlayer is set.
/// </summary>
public class MeleeWeapon : MonoBehaviour
{
	public float damageOnHit = 40f;

	public float forceOnHit = 500f;

	public float swingForce = 1500f;

	public float swingTime = 0.2f;

	[HideInInspector]
	public bool allowHiLocalPlayer;

	private Rigidbody rig;

	private HoldableObject holdable;

	private MeleeSFX sfx;

	private MeleeWeaponEffect[] effects;

	private Player player;

	private bool remote;

	private float swingCounter;

	private List<Transform> hitRoots = new List<Transform>();

	private void Awake()
	{
		this.rig = base.GetComponent<Rigidbody>();
		this.holdable = base.GetComponent<HoldableObject>();
		this.sfx = base.GetComponent<MeleeSFX>();
		this.effects = base.GetComponents<MeleeWeaponEffect>();
	}

	public void Attack(Action<ShootWrapper> networkShootAction = null, bool remote = false, bool force = false)
	{
		if (!force && this.swingCounter > 0f)
		{
			return;
		}
		this.player = this.holdable ? this.holdable.m_player : base.GetComponentInParent<Player>();
		this.remote = remote;
		this.swingCounter = this.swingTime;
		this.hitRoots.Clear();
		if (this.sfx)
		{
			this.sfx.PlaySwingSound();
		}
		if (networkShootAction != null)
		{
			networkShootAction(new ShootWrapper(true, WeaponType.Melee, null, BulletEffectType.Nothing));
		}
	}

	private void FixedUpdate()
	{
		if (this.swingCounter <= 0f)
		{
			return;
		}
		this.swingCounter -= Time.fixedDeltaTime;
		if (this.rig && this.player && this.player.m_playerCamera)
		{
			this.rig.AddForce(this.player.m_playerCamera.transform.forward * this.swingForce, ForceMode.Acceleration);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (this.swingCounter <= 0f || this.remote)
		{
			return;
		}
		Transform root = collision.transform.root;
		if ((this.player && root == this.player.transform.root) || this.hitRoots.Contains(root))
		{
			return;
		}
		Player hitPlayer = root.GetComponent<Player>();
		if (hitPlayer && hitPlayer == Player.localPlayer && !this.allowHiLocalPlayer)
		{
			return;
		}
		Vector3 point = collision.collider.ClosestPoint(base.transform.position);
		Damagable damagable = collision.collider.GetComponentInParent<Damagable>();
		if (!damagable)
		{
			if (this.sfx)
			{
				this.sfx.PlayHitWallSound(TagToGroundID.GetGroundID(collision.collider.tag));
			}
			return;
		}
		this.hitRoots.Add(root);
		Vector3 direction = (this.player && this.player.m_playerCamera) ? this.player.m_playerCamera.transform.forward : base.transform.forward;
		NetworkOwner owner = this.player ? this.player.GetComponent<NetworkOwner>() : null;
		damagable.TakeDamage(direction * this.damageOnHit, point, true, null, owner, false, true);
		if (collision.rigidbody)
		{
			collision.rigidbody.AddForce(direction * this.forceOnHit, ForceMode.Impulse);
		}
		for (int i = 0; i < this.effects.Length; i++)
		{
			this.effects[i].HitDamagable(damagable, collision);
		}
		if (this.sfx)
		{
			this.sfx.PlayHitSound(this.player && this.player == Player.localPlayer);
		}
	}
}
