/*
 * Finds colliders inside a sphere or an upright capsule and filters them through a chain of
 * inspector flags. For each hit Rigidbody it adds force once per blast, applies falloff-scaled
 * damage or torso healing through Damagable and PlayerDeath, plays hit sounds and knocks ragdolls
 * down. The layer mask is set in Start, and auto makes Start explode at once. The owner credited
 * for damage comes from the argument, an ancestor NetworkOwner when checkForOwner is set, or the
 * holder's root. rigs and hitRoots carry over between calls, which limits repeated hits on the
 * same targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Landfall.Network;
using UnityEngine;

public class Explosion : MonoBehaviour
{
	private void Awake()
	{
		this.holdable = base.GetComponentInParent<HoldableObject>();
	}

	private void Start()
	{
		if (this.onlyLocalPlayer)
		{
			this.mask = LayerMask.GetMask(new string[]
			{
				"LocalPlayer"
			});
		}
		else if (this.onlyDefaultAndLocalPlayer)
		{
			this.mask = LayerMask.GetMask(new string[]
			{
				"Default",
				"LocalPlayer"
			});
		}
		else
		{
			// A mask of -1 sets every bit, so every layer is tested.
			this.mask = -1;
		}
		this.effect = base.GetComponents<PlayerEffect>();
		if (this.auto)
		{
			this.Explode();
		}
	}

	public void AnimationExplode()
	{
		this.Explode(null);
	}

	public void Explode()
	{
		this.Explode(null);
	}

	public void Explode(NetworkOwner netOwner)
	{
		if (BossFightHandler.IN_BOSS_FIGHT)
		{
			return;
		}
		float radius = this.radius;
		if (this.scale)
		{
			// Only the x scale counts: a prefab scaled by 2 gets twice the radius.
			radius *= base.transform.localScale.x;
		}
		if (this.checkForOwner)
		{
			NetworkOwner parentOwner = base.GetComponentInParent<NetworkOwner>();
			if (parentOwner)
			{
				netOwner = parentOwner;
			}
		}
		// An explosion inside a held object credits the holder when no owner was found.
		if (this.holdable && !netOwner && this.holdable.m_player)
		{
			netOwner = this.holdable.m_player.transform.root.GetComponent<NetworkOwner>();
		}
		// With onlyAddForceOncePerTarget set, rigs is kept across calls, so a body already hit by
		// this component gets no further force, damage or knockdown.
		if (!this.onlyAddForceOncePerTarget)
		{
			this.rigs.Clear();
		}
		Collider[] colliders = null;
		if (this.shapeType == Explosion.ShapeType.Sphere)
		{
			colliders = Physics.OverlapSphere(base.transform.position, radius, this.mask);
		}
		else if (this.shapeType == Explosion.ShapeType.Capsule)
		{
			// The capsule stands along world up and is centred on this object, with its end-sphere
			// centres height apart.
			colliders = Physics.OverlapCapsule(base.transform.position + Vector3.down * this.height * 0.5f, base.transform.position + Vector3.up * this.height * 0.5f, radius, this.mask);
		}
		foreach (Collider collider in colliders)
		{
			// Every filter below ends in continue or a skipped block, so a rejected collider has
			// no effect at all.
			if (!this.ignoreSameRoot || !(collider.transform.root.transform == base.transform.root))
			{
				if (this.ignoreOwner)
				{
					SpawnerHolder spawnerHolder = base.GetComponentInParent<SpawnerHolder>();
					if (spawnerHolder && spawnerHolder.spawner && spawnerHolder.spawner.root == collider.transform.root)
					{
						continue;
					}
				}
				if (!this.onlyPlayers || collider.transform.root.GetComponent<Player>())
				{
					if (this.ignoreHolder)
					{
						HoldableObject holder = base.GetComponentInParent<HoldableObject>();
						if (holder)
						{
							Player hitPlayer = collider.transform.root.GetComponent<Player>();
							if (holder.m_player == hitPlayer && hitPlayer)
							{
								continue;
							}
						}
					}
					Damagable damagable = null;
					damagable = collider.GetComponentInParent<Damagable>();
					if (!this.onlyTorso || (damagable && damagable.transform.root.GetComponent<PlayerDeath>() && collider.attachedRigidbody && collider.attachedRigidbody.GetComponent<Torso>()))
					{
						// A nonzero ignoreRootFor blocks further hits on the same root for that
						// many seconds, across calls too, through HoldRoots.
						if (this.ignoreRootFor != 0f)
						{
							if (this.hitRoots.Contains(collider.transform.root))
							{
								continue;
							}
							base.StartCoroutine(this.HoldRoots(collider.transform.root));
						}
						Rigidbody hitRig = collider.GetComponentInParent<Rigidbody>();
						RagdollHandler ragdoll = collider.GetComponentInParent<RagdollHandler>();
						// Colliders on a Grenade body get no force, damage or knockdown.
						if (!hitRig || !hitRig.GetComponent<Grenade>())
						{
							if (hitRig)
							{
								// When a Rigidbody is found, the Damagable on that same object
								// replaces the one found earlier, and each body is handled only
								// once per call.
								damagable = hitRig.GetComponent<Damagable>();
								if (this.rigs.Contains(hitRig))
								{
									continue;
								}
								this.rigs.Add(hitRig);
							}
							float falloff = 0f;
							// needWalls turns the line-of-sight test around, so targets in clear
							// view are skipped and only blocked ones are hit; otherwise, unless
							// ignoreWalls is set, blocked targets are skipped.
							if (!this.ignoreWalls || this.needWalls)
							{
								if (this.needWalls && PhysicsFunctions.CanSee(base.transform.position, collider.transform.position))
								{
									continue;
								}
								if (!this.needWalls && !PhysicsFunctions.CanSee(base.transform.position, collider.transform.position))
								{
									continue;
								}
							}
							if (hitRig)
							{
								// Falloff runs in a straight line from 1 at the centre to 0 at the
								// radius, measured to the Rigidbody's position: with radius 5 and
								// a body 2 units away it is 0.6.
								falloff = (radius - Vector3.Distance(base.transform.position, hitRig.position)) / radius;
								if (this.flatDamage)
								{
									falloff = 1f;
								}
								float forceScale = 1f;
								// deltaTimeForce scales both pushes by the frame time.
								if (this.deltaTimeForce)
								{
									forceScale = Time.deltaTime;
								}
								if (this.allForceForward)
								{
									// force is an impulse, so heavier bodies move less, while
									// unscalingForce is a change of velocity that ignores mass.
									hitRig.AddForce(this.force * forceScale * base.transform.forward, ForceMode.Impulse);
									hitRig.AddForce(this.unscalingForce * forceScale * base.transform.forward, ForceMode.VelocityChange);
								}
								else
								{
									hitRig.AddExplosionForce(this.force * forceScale, base.transform.position, radius, 1f, ForceMode.Impulse);
									hitRig.AddExplosionForce(this.unscalingForce * forceScale, base.transform.position, radius, 1f, ForceMode.VelocityChange);
								}
								if (damagable)
								{
									// PlayerEffects fire only for the main damagable on a body,
									// and they get the falloff before the part adjustments below.
									if (damagable.isMainDamagableOnBody)
									{
										for (int j = 0; j < this.effect.Length; j++)
										{
											this.effect[j].DoEffect(collider.transform.root.transform, falloff);
										}
									}
									// Other parts take a fifth of the damage and highExplosive
									// parts fifteen times as much: falloff 0.6 on a highExplosive
									// part that is not the main one becomes 0.6 × 0.2 × 15 = 1.8.
									if (!damagable.isMainDamagableOnBody)
									{
										falloff *= 0.2f;
									}
									if (damagable.highExplosive)
									{
										falloff *= 15f;
									}
									HasControl control = damagable.GetComponentInParent<HasControl>();
									// Damage or healing applies only to objects with no
									// HasControl, or whose HasControl is in control or a dummy.
									if (!control || control.hasControl || control.isDummy)
									{
										if (this.damage != 0f)
										{
											// Negative damage heals a torso's PlayerDeath by its
											// size, without falloff.
											if (this.damage < 0f)
											{
												PlayerDeath playerDeath = damagable.transform.root.GetComponent<PlayerDeath>();
												if (playerDeath && collider.attachedRigidbody && collider.attachedRigidbody.GetComponent<Torso>())
												{
													playerDeath.Heal(-this.damage);
													// Heal sounds play only for a controlled player
													// below 100 health. A looping heal instance is
													// started when none is playing; otherwise its
													// GrenadeHealPlayer parameter is set to 1.
													if (collider.GetComponentInParent<HasControl>() != null && collider.GetComponentInParent<HasControl>().hasControl && playerDeath.health < 100f)
													{
														string path = "{c416dd1c-841e-4523-8fee-a5a6289f0e40}";
														RuntimeManager.PlayOneShot(path, default(Vector3), 1f, 1f, "", 0f, false);
														this.healingPlayerFMODInstance.getPlaybackState(out this.playbackState);
														if (this.playbackState != PLAYBACK_STATE.PLAYING)
														{
															this.healingPlayerFMODInstance = RuntimeManager.CreateInstance("{0b2a2b99-99f4-4473-8701-fdb7a6c8aad9}");
															this.healingPlayerFMODInstance.start();
															// The instance is released straight after start, so
															// FMOD frees it once it stops, while the handle is
															// kept for state checks, the parameter and the stop
															// in OnDestroy.
															this.healingPlayerFMODInstance.release();
														}
														else
														{
															this.healingPlayerFMODInstance.setParameterByName("GrenadeHealPlayer", 1f, false);
														}
													}
												}
											}
											else
											{
												// The damage vector points from the blast centre to
												// the body with size damage × falloff, and it is
												// passed with selfDamage set and the resolved owner.
												damagable.TakeDamage(this.damage * falloff * (hitRig.position - base.transform.position).normalized, collider.ClosestPoint(base.transform.position), true, null, netOwner, true, false);
											}
										}
									}
									// This block runs even when the control check above skipped
									// the damage.
									if (this.damage > 0f)
									{
										// In a network match the hit sound plays only when the
										// owner's root is the local player; offline the second
										// test plays it for every hit.
										if (netOwner && netOwner.OwnerRoot() && netOwner.OwnerRoot().transform.root.GetComponent<Player>() == Player.localPlayer)
										{
											Player.localPlayer.m_player2dSFX.PlayHit(damagable.transform.position, this.damage * falloff, damagable.multiplier, damagable, 0f, null);
										}
										else if (!PhotonServerConnector.IsNetworkMatch)
										{
											Player.localPlayer.m_player2dSFX.PlayHit(damagable.transform.position, this.damage * falloff, damagable.multiplier, damagable, 0f, null);
										}
									}
								}
							}
							// Ragdolls fall by twice the falloff times knockDownMultiplier; when
							// no Rigidbody was found, falloff stays at 0.
							if (ragdoll)
							{
								ragdoll.Fall(falloff * 2f * this.knockDownMultiplier, false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps a root in hitRoots for ignoreRootFor seconds, then takes it out again.
	/// </summary>
	private IEnumerator HoldRoots(Transform rot)
	{
		this.hitRoots.Add(rot);
		yield return new WaitForSeconds(this.ignoreRootFor);
		this.hitRoots.Remove(rot);
		yield break;
	}

	private void OnDestroy()
	{
		// Stops the heal loop with a fade-out when the explosion object is destroyed.
		this.healingPlayerFMODInstance.stop(STOP_MODE.ALLOWFADEOUT);
	}

	public Explosion.ShapeType shapeType;

	/// <summary>
	/// Used as the sphere radius and also as the capsule radius.
	/// </summary>
	public float radius = 5f;

	/// <summary>
	/// Read only by the capsule shape.
	/// </summary>
	public float height = 5f;

	public float force;

	public float unscalingForce;

	public bool auto;

	private PlayerEffect[] effect;

	public bool ignoreWalls;

	public bool needWalls;

	/// <summary>
	/// Negative values heal torsos instead of doing damage.
	/// </summary>
	public float damage = 15f;

	public float knockDownMultiplier = 1f;

	public bool flatDamage;

	public bool scale;

	public bool checkForOwner;

	public bool deltaTimeForce;

	public bool allForceForward;

	public float ignoreRootFor;

	public bool onlyAddForceOncePerTarget;

	public bool onlyDefaultAndLocalPlayer;

	public bool onlyLocalPlayer;

	public bool ignoreHolder;

	public bool onlyPlayers;

	public bool ignoreOwner;

	public bool ignoreSameRoot;

	public bool onlyTorso;

	/// <summary>
	/// Bodies already pushed by this component; it is cleared at the start of each call unless
	/// onlyAddForceOncePerTarget is set.
	/// </summary>
	private List<Rigidbody> rigs = new List<Rigidbody>();

	private List<Transform> hitRoots = new List<Transform>();

	private EventInstance healingPlayerFMODInstance;

	private bool healingSoundIsPlaying;

	public PLAYBACK_STATE playbackState;

	private LayerMask mask;

	private HoldableObject holdable;

	public enum ShapeType
	{
		Sphere,
		Capsule
	}
}
