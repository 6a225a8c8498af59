/*
 * When the sticky projectile attaches to a rigidbody belonging to a player, spawns a balloon at
 * the projectile and attaches it to that rigidbody. The handler is added in Start and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;

public class ProjectileHitStickBalloon : MonoBehaviour
{
	private void Awake()
	{
		this.m_Sticky = base.GetComponent<ProjectileHitSticky>();
	}

	private void Start()
	{
		this.m_Sticky.stickRigAction += this.Stick;
	}

	private void OnDestroy()
	{
		this.m_Sticky.stickRigAction -= this.Stick;
	}

	private void Stick(Rigidbody hit)
	{
		if (!hit.transform)
		{
			return;
		}
		// Looks for a Player anywhere under the hit object's root.
		if (!hit.transform.root.GetComponentInChildren<Player>())
		{
			return;
		}
		// The balloon is spawned facing straight up.
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.balloonObject, base.transform.position, Quaternion.LookRotation(Vector3.up));
		Balloon component = gameObject.GetComponent<Balloon>();
		component.Stick(hit);
	}

	public GameObject balloonObject;

	private ProjectileHitSticky m_Sticky;
}
