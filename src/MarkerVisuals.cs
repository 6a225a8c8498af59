/*
 * Animates one marker's scale through ScaleShake: PlaceMarker snaps it to 0.01 and targets 1,
 * TurnOff targets 0, and isActive records which was called last. FixedUpdate keeps looking for the
 * local player, falling back to the spectated one, until one is found.
 */
using UnityEngine;

public class MarkerVisuals : MonoBehaviour
{
	private void Awake()
	{
		this.posShake = base.GetComponentInChildren<LocalPositionShake>(true);
	}

	private bool CheckPlayer()
	{
		this.m_Player = Player.localPlayer;
		if (this.m_Player == null)
		{
			this.m_Player = Player.spectatingPlayer;
		}
		return this.m_Player != null;
	}

	private void FixedUpdate()
	{
		if (this.m_Player == null)
		{
			this.CheckPlayer();
		}
	}

	public void PlaceMarker()
	{
		base.transform.localScale = Vector3.one * 0.01f;
		// The transform and ScaleShake both start at 0.01, so the grow begins from near zero.
		base.GetComponent<ScaleShake>().SetCurrentScale(0.01f);
		base.GetComponent<ScaleShake>().SetTarget(1f);
		this.isActive = true;
	}

	public void TurnOff()
	{
		base.GetComponent<ScaleShake>().SetTarget(0f);
		this.isActive = false;
	}

	private Vector3 scaleVelocity;

	public bool isActive;

	private Player m_Player;

	private LocalPositionShake posShake;

	private ScaleShake scaleShake;
}
