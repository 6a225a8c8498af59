/*
 * Pulse pushes m_force into the PhysicsScaler. Update moves the lerper's target to m_showPos while
 * the local player is down but not dead, and to m_hidePos otherwise.
 */
using UnityEngine;

public class SendImpulse : MonoBehaviour
{
	private void Start()
	{
		this.m_scaler = base.GetComponent<PhysicsScaler>();
		if (Player.localPlayer)
		{
			// The local player's PlayerDeath is read here, or in Update once the player exists.
			this.m_playerDeath = Player.localPlayer.GetComponent<PlayerDeath>();
		}
		this.m_lerper = base.GetComponent<PhysicsLerpToLocalPosition>();
	}

	public void Pulse()
	{
		this.m_scaler.AddForce(this.m_force);
	}

	private void Update()
	{
		if (!this.m_lerper)
		{
			return;
		}
		if (!this.m_playerDeath && Player.localPlayer)
		{
			this.m_playerDeath = Player.localPlayer.GetComponent<PlayerDeath>();
		}
		if (this.m_playerDeath && this.m_playerDeath.isDown && !this.m_playerDeath.dead)
		{
			this.m_lerper.targetPosition = this.m_showPos;
			return;
		}
		this.m_lerper.targetPosition = this.m_hidePos;
	}

	public float m_interval = 1f;

	public float m_force = 5f;

	public Vector3 m_hidePos;

	public Vector3 m_showPos;

	private float m_counter;

	private PhysicsScaler m_scaler;

	private PlayerDeath m_playerDeath;

	private PhysicsLerpToLocalPosition m_lerper;
}
