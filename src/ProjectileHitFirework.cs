/*
 * When the sticky projectile attaches to a rigidbody, pushes that body each physics step along the
 * projectile's forward direction tilted upward. If the body belongs to a player, it also pushes
 * that player's torso and keeps the player's sinceGrounded value from growing.
 */
using UnityEngine;

public class ProjectileHitFirework : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<ProjectileHitSticky>().stickRigAction += this.Stick;
	}

	private void Stick(Rigidbody hit)
	{
		if (!hit)
		{
			return;
		}
		this.rig = hit;
		Player componentInParent = hit.transform.GetComponentInParent<Player>();
		if (componentInParent != null && componentInParent.m_torso != null)
		{
			this.torso = componentInParent.m_torso.GetComponent<Rigidbody>();
		}
		if (componentInParent)
		{
			this.grav = componentInParent.GetComponent<StandingDataHandler>();
		}
	}

	private void FixedUpdate()
	{
		if (this.rig)
		{
			Vector3 vector = base.transform.forward + Vector3.up * 0.3f;
			vector = vector.normalized;
			float num = 1f;
			// Bodies with drag below 1 get a quarter of the force.
			if (this.rig.drag < 1f)
			{
				num = 0.25f;
			}
			this.rig.AddForce(vector * num * this.force);
			if (this.torso)
			{
				this.torso.AddForce(vector * num * this.torsoForco);
			}
		}
		if (this.grav)
		{
			// Counts sinceGrounded down by each step and clamps it at 0.
			this.grav.sinceGrounded -= Time.fixedDeltaTime;
			if (this.grav.sinceGrounded < 0f)
			{
				this.grav.sinceGrounded = 0f;
			}
		}
	}

	public float force;

	public float torsoForco;

	private Rigidbody rig;

	private Rigidbody torso;

	private StandingDataHandler grav;
}
