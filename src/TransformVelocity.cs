/*
 * Records displacement per physics step, not units per second: each FixedUpdate stores the
 * position change since the previous step.
 */
using UnityEngine;

public class TransformVelocity : MonoBehaviour
{
	public Vector3 velocity;

	private Vector3 lastPosition;

	private void Start()
	{
		lastPosition = base.transform.position;
	}

	private void FixedUpdate()
	{
		velocity = base.transform.position - lastPosition;
		lastPosition = base.transform.position;
	}
}
