/*
 * Turns this object toward the holding player's camera rotation at up to speed degrees per second,
 * starting from the stored rotation. Snap jumps straight to the camera rotation. Nothing moves
 * while no player holds the object.
 */
using UnityEngine;

public class RotateTowardsHoldingPlayerLook : MonoBehaviour
{
	private void Start()
	{
		this.holdable = base.GetComponentInParent<HoldableObject>();
	}

	public void Snap()
	{
		this.current = this.holdable.m_player.m_playerCamera.transform.rotation;
	}

	private void Update()
	{
		if (this.holdable.m_player)
		{
			this.current = Quaternion.RotateTowards(this.current, this.holdable.m_player.m_playerCamera.transform.rotation, this.speed * Time.deltaTime);
			base.transform.rotation = this.current;
		}
	}

	private HoldableObject holdable;

	private Quaternion current;

	public float speed = 10f;
}
