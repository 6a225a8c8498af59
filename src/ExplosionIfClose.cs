/*
 * While the local player's torso is within range, calls Explode on this object's Explosion
 * component about every 0.2 seconds.
 */
using UnityEngine;

public class ExplosionIfClose : MonoBehaviour
{
	private Transform hip;

	private Explosion expl;

	private float counter;

	public float range = 100f;

	private void Start()
	{
		hip = Player.localPlayer.m_torso.transform;
		expl = GetComponent<Explosion>();
	}

	private void Update()
	{
		if (!(Vector3.Distance(base.transform.position, hip.transform.position) < range))
		{
			return;
		}
		// The counter only advances while the player is in range, and it keeps its value when they
		// leave.
		counter += Time.deltaTime;
		if (counter > 0.2f)
		{
			counter = 0f;
			expl.Explode();
		}
	}
}
