/*
 * A grappling hook projectile. On its first hit it either pulls its own player toward the hook
 * (Self) or pulls a hit player toward the shooter's torso (Target). A coroutine applies the pull
 * force each physics step. In a network match, player hits are sent through the
 * ProjectileSyncWatcher, and remote copies replay them through DoNetworkHit. LateUpdate keeps the
 * hook fixed to the hit point, turns it back beyond range, and destroys it once the weapon is
 * gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

public class ProjectileHitGrapple : ProjectileHitEffect
{
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		// done is set by the first hit or by exceeding range, so later hits do nothing.
		if (this.done)
		{
			return HitEffect.MustReturn;
		}
		bool flag = hit.transform.root.GetComponent<Player>();
		// The owner sends player hits as a rig plus a local point, so every client attaches the
		// hook to the same spot on the body; copies controlled elsewhere wait for that message
		// instead.
		if (this.syncWatcher && PhotonServerConnector.IsNetworkMatch)
		{
			if (flag)
			{
				if (this.controlledElsewhere)
				{
					return HitEffect.MustReturn;
				}
				this.syncWatcher.CallDoStuffWithRigAndVector3(hit.rigidbody, hit.rigidbody.transform.InverseTransformPoint(hit.point), false, true, false);
				this.DoNetworkHit(hit.rigidbody, hit.rigidbody.transform.InverseTransformPoint(hit.point));
				return HitEffect.MustReturn;
			}
		}
		// Self mode pulls this player even when the hook hits terrain; Target mode pulls only when
		// a player is hit, and otherwise just stops the hook.
		if (this.grabTarget == ProjectileHitGrapple.GrabTarget.Self)
		{
			base.StartCoroutine(this.DoGrapple(this.player.GetComponent<RigidbodyHolder>(), base.transform));
			base.transform.position = hit.point;
			this.targetTransform = hit.transform;
			// Stored in the target's local space so LateUpdate can keep the hook attached as the
			// target moves.
			this.targetLocal = this.targetTransform.InverseTransformPoint(hit.point);
		}
		else if (flag)
		{
			base.StartCoroutine(this.DoGrapple(hit.transform.root.GetComponent<RigidbodyHolder>(), this.player.m_torso.transform));
			base.transform.position = hit.point;
			this.targetTransform = hit.transform;
			this.targetLocal = this.targetTransform.InverseTransformPoint(hit.point);
		}
		this.DoShared();
		return HitEffect.MustReturn;
	}

	/// <summary>
	/// Receives a synced hit and rebuilds the hook's world position from the rig and local point,
	/// then pulls that rig's player toward this player's torso.
	/// </summary>
	private void DoNetworkHit(Rigidbody targetRig, Vector3 localHitPoint)
	{
		this.DoShared();
		this.targetTransform = targetRig.transform;
		this.targetLocal = localHitPoint;
		base.transform.position = this.targetTransform.TransformPoint(this.targetLocal);
		base.StartCoroutine(this.DoGrapple(targetRig.transform.root.GetComponent<RigidbodyHolder>(), this.player.m_torso.transform));
	}

	private void DoShared()
	{
		this.done = true;
		base.GetComponent<MoveTransform>().enabled = false;
		base.GetComponent<ProjectileHit>().enabled = false;
	}

	private IEnumerator DoGrapple(RigidbodyHolder targetToBePulled, Transform pulledTo)
	{
		// Starts at magnitude 5 and is blended toward the pulled rigs' velocities; if they stall,
		// it drops below 1 and the pull ends.
		Vector3 vel = (pulledTo.position - targetToBePulled.transform.position).normalized * 5f;
		float seconds = 0f;
		StandingDataHandler stand = targetToBePulled.GetComponent<StandingDataHandler>();
		Rigidbody torso = targetToBePulled.GetComponent<Player>().m_torso.rig;
		// The pull also ends when the weapon is destroyed or the torso comes within letGoRange of
		// the anchor.
		while (vel.magnitude > 1f && this.weaponObject && Vector3.Distance(pulledTo.position, torso.transform.position) > this.letGoRange)
		{
			yield return new WaitForFixedUpdate();
			// Resets sinceGrounded each step while the player is being pulled.
			stand.sinceGrounded = 0f;
			seconds += Time.fixedDeltaTime;
			foreach (Rigidbody rigidbody in targetToBePulled.AllRigs.ToArray())
			{
				// The pull is an acceleration, so it does not depend on mass, and forceCurve
				// scales it over time since the grab.
				rigidbody.AddForce((pulledTo.position - rigidbody.transform.position).normalized * this.force * this.forceCurve.Evaluate(seconds), ForceMode.Acceleration);
				vel = Vector3.Lerp(vel, rigidbody.velocity, Time.deltaTime * 3f);
			}
		}
		if (this.grabTarget == ProjectileHitGrapple.GrabTarget.Target)
		{
			// Target mode then damps the pulled player for 0.3 s; at a 0.02 s step that is about
			// 15 steps at ×0.9 each, leaving roughly 0.2 of the speed.
			for (float c = 0f; c < 0.3f; c += Time.fixedDeltaTime)
			{
				yield return new WaitForFixedUpdate();
				foreach (Rigidbody rigidbody2 in targetToBePulled.AllRigs.ToArray())
				{
					rigidbody2.velocity *= 0.9f;
				}
			}
		}
		yield break;
	}

	private void Start()
	{
		// Without a right-hand weapon, weaponObject stays unset and LateUpdate destroys the hook
		// on its first run.
		this.player = Player.GetNetWorkOwner(base.gameObject);
		WeaponHandler component = this.player.GetComponent<WeaponHandler>();
		if (component.rightWeapon)
		{
			this.weaponObject = component.rightWeapon.gameObject;
		}
		this.lineEffect = base.GetComponentInChildren<LineEffect>();
		if (component.rightWeapon)
		{
			this.lineEffect.Play(base.transform, component.rightWeapon.transform, 0f);
		}
		this.syncWatcher = base.GetComponent<ProjectileSyncWatcher>();
		NetworkOwner component2 = base.GetComponent<NetworkOwner>();
		// A copy that another client owns only reacts to synced hits.
		if (component2 && !component2.IsMine() && this.syncWatcher)
		{
			this.controlledElsewhere = true;
		}
		if (this.controlledElsewhere)
		{
			this.syncWatcher.DoStuffWithRigAndVector3Action += this.DoNetworkHit;
		}
	}

	private void LateUpdate()
	{
		if (!this.weaponObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (this.targetTransform)
		{
			base.transform.position = this.targetTransform.TransformPoint(this.targetLocal);
		}
		// Beyond range, the hook stops accepting hits and flies back at half speed.
		if (!this.done && Vector3.Distance(base.transform.position, this.weaponObject.transform.position) > this.range)
		{
			this.done = true;
			base.GetComponent<MoveTransform>().velocity *= -0.5f;
		}
	}

	public float force = 1f;

	public float range = 25f;

	public float letGoRange = 3f;

	private Player player;

	private GameObject weaponObject;

	public AnimationCurve forceCurve;

	private bool done;

	private LineEffect lineEffect;

	public ProjectileHitGrapple.GrabTarget grabTarget;

	private ProjectileSyncWatcher syncWatcher;

	private bool controlledElsewhere;

	private Transform targetTransform;

	private Vector3 targetLocal;

	public enum GrabTarget
	{
		Self,
		Target
	}
}
