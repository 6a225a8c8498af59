/*
 * Spins its object each frame about a local axis at a rate scaled by two multipliers and a speed
 * factor. With a TurbineSyncer, Start either picks a random start angle and speed and registers
 * them by position, or reuses the state stored for that position. Update then writes the new
 * rotation back. Without a syncer, Start returns early, so speedFactor stays 1 and no random start
 * is applied.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	public float Mulitpliuer = 1f;

	public Vector3 rotation;

	public Vector3 randomStartDirection;

	public Vector2 randomStartRange;

	public Vector2 randomSpeedRange = Vector2.one;

	private float speedFactor = 1f;

	private TurbineSyncer m_syncer;

	/// <summary>
	/// Public so RotateVelocity can drive it, and it is multiplied into the spin each frame.
	/// </summary>
	[HideInInspector]
	public float muyultiplier = 0.7f;

	private void Start()
	{
		if (m_syncer == null)
		{
			return;
		}
		if (!m_syncer.HasTurbineRotation(base.transform.position))
		{
			base.transform.Rotate(randomStartDirection * Random.Range(randomStartRange.x, randomStartRange.y), Space.Self);
			speedFactor = Random.Range(randomSpeedRange.x, randomSpeedRange.y);
			m_syncer.InitTurbineState(base.transform.position, base.transform.rotation, speedFactor);
		}
		else
		{
			base.transform.rotation = m_syncer.GetTurbineRotation(base.transform.position);
			speedFactor = m_syncer.GetTurbineSpeedFactor(base.transform.position);
		}
	}

	private void Update()
	{
		// The rate in degrees per second is rotation × muyultiplier × Mulitpliuer × speedFactor.
		// For example, rotation (0,90,0) with values 0.7, 1 and 1 turns 63 degrees per second
		// about local Y.
		base.transform.Rotate(rotation * muyultiplier * Time.deltaTime * Mulitpliuer * speedFactor, Space.Self);
		if (!(m_syncer == null))
		{
			m_syncer.SetTurbineState(base.transform.position, base.transform.rotation);
		}
	}
}
