using System;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Resolves a projectile's hits, handed over by RaycastTrail, RaycastAllTrail or BouncyRayCastTrail.
/// A surface on the hit collider may stop the hit; otherwise the projectile is placed at the hit
/// point and each ProjectileHitEffect may stop it there. A hit that goes on is reported through
/// hitAction, the hit objects are spawned, the owning client deals the damage and the projectile
/// is removed, unless destroyOnHit is cleared so that a RaycastAllTrail pierces on.
/// </summary>
public class ProjectileHit : MonoBehaviour
{
	public float damage = 25f;

	public bool destroyOnHit = true;

	public ProjectileHitSpawn[] objectsToSpawn = new ProjectileHitSpawn[0];

	[HideInInspector]
	public bool damageSelfOnly;

	[HideInInspector]
	public int bulletBatchID;

	[HideInInspector]
	public int bulletBatchSize;

	[HideInInspector]
	public float healingMultiplier;

	[HideInInspector]
	public Transform gunThatShotMe;

	public Action<RaycastHit> hitAction;

	private bool isMine;

	private List<Transform> ignoredRoots = new List<Transform>();

	private ProjectileHitEffect[] effects;

	private SpawnerHolder spawnerHolder;

	private BulletHitSfx sfx;

	private void Awake()
	{
		// Outside a network match every projectile deals its damage; in a match only the shooter's
		// copy does, as set through SetOwnership.
		this.isMine = !PhotonServerConnector.IsNetworkMatch;
	}

	private void Start()
	{
		this.effects = base.GetComponentsInChildren<ProjectileHitEffect>();
		this.spawnerHolder = base.GetComponent<SpawnerHolder>();
		this.sfx = base.GetComponent<BulletHitSfx>();
	}

	/// <summary>
	/// The damage a hit deals after the global damage scale.
	/// </summary>
	public float Damage()
	{
		return this.damage * PlayerDeath.globalDmgMultiplier;
	}

	public void SetOwnership(bool mine)
	{
		this.isMine = mine;
	}

	public void AddIgnoredRoot(Transform root)
	{
		this.ignoredRoots.Add(root);
	}

	/// <summary>
	/// Returns false when the hit is passed through, because the projectile is spent or the hit lies
	/// under an ignored root, so the caller can try the next hit along the path.
	/// </summary>
	public bool Hit(RaycastHit hit)
	{
		if (!base.enabled || this.ignoredRoots.Contains(hit.transform.root))
		{
			return false;
		}
		ProjectileHitSurface surface = hit.collider.GetComponent<ProjectileHitSurface>();
		if (surface && surface.HitSurface(hit, base.gameObject) == HitEffect.MustReturn)
		{
			return true;
		}
		base.transform.position = hit.point;
		for (int i = 0; i < this.effects.Length; i++)
		{
			if (this.effects[i] && this.effects[i].Hit(hit, base.gameObject) == HitEffect.MustReturn)
			{
				return true;
			}
		}
		this.hitAction?.Invoke(hit);
		int groundID = TagToGroundID.GetGroundID(hit.collider.tag);
		bool hitPlayer = hit.transform.root.GetComponent<Player>();
		this.SpawnObjects(hit, hitPlayer, groundID == 5);
		if (this.sfx)
		{
			this.sfx.PlaySound(groundID, hit.point);
		}
		if (this.isMine)
		{
			this.DealDamage(hit);
		}
		if (this.destroyOnHit)
		{
			base.enabled = false;
			UnityEngine.Object.Destroy(base.gameObject);
		}
		return true;
	}

	/// <summary>
	/// Each entry spawns on any hit when any is set, else on a player hit when onPlayerHit is set,
	/// on water when onWaterHit is set, and on other surfaces when neither is set.
	/// </summary>
	private void SpawnObjects(RaycastHit hit, bool hitPlayer, bool hitWater)
	{
		for (int i = 0; i < this.objectsToSpawn.Length; i++)
		{
			ProjectileHitSpawn spawn = this.objectsToSpawn[i];
			bool matches = hitPlayer ? spawn.onPlayerHit : (hitWater ? spawn.onWaterHit : (!spawn.onPlayerHit && !spawn.onWaterHit));
			if (!spawn.any && !matches)
			{
				continue;
			}
			Quaternion rotation = Quaternion.identity;
			switch (spawn.spawnRotation)
			{
				case ProjectileHitSpawn.SpawnRotation.normal:
					rotation = Quaternion.LookRotation(hit.normal);
					break;
				case ProjectileHitSpawn.SpawnRotation.forward:
					rotation = Quaternion.LookRotation(base.transform.forward);
					break;
				case ProjectileHitSpawn.SpawnRotation.up:
					rotation = Quaternion.LookRotation(Vector3.up);
					break;
			}
			if (spawn.effectObject)
			{
				UnityEngine.Object.Instantiate<GameObject>(spawn.effectObject, hit.point, rotation);
			}
			if (spawn.effectID != -1)
			{
				ParticlePlayer.PlayEffect(spawn.effectID, hit.point, rotation * Vector3.forward, null);
			}
		}
	}

	/// <summary>
	/// With damageSelfOnly only the shooter's own body is hurt. A positive healingMultiplier heals a
	/// hit player by that share of the damage instead of hurting them.
	/// </summary>
	private void DealDamage(RaycastHit hit)
	{
		Damagable damagable = hit.collider.GetComponentInParent<Damagable>();
		if (!damagable)
		{
			return;
		}
		if (this.damageSelfOnly && (!this.spawnerHolder || !this.spawnerHolder.IsSpawnerRoot(hit.transform)))
		{
			return;
		}
		float healing = this.damage * this.healingMultiplier;
		PlayerDeath playerDeath = hit.transform.root.GetComponent<PlayerDeath>();
		if (healing > 0f && playerDeath)
		{
			playerDeath.Heal(healing);
		}
		else
		{
			healing = 0f;
			damagable.TakeDamage(base.transform.forward * this.damage, hit.point, true, null, base.GetComponentInParent<NetworkOwner>(), this.damageSelfOnly, false);
		}
		if (Player.localPlayer)
		{
			Player.localPlayer.m_player2dSFX.PlayHit(hit.point, this.damage, damagable.multiplier, damagable, healing, null);
		}
	}
}
