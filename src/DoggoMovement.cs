/*
 * Steadies a body made of several Rigidbodies in proportion to how much of it touches the ground.
 */
using UnityEngine;

public class DoggoMovement : MonoBehaviour
{
	private void Start()
	{
		this.move = base.transform.root.GetComponent<MovementHandler>();
		this.rigs = base.transform.root.GetComponentsInChildren<Rigidbody>();
		this.checkers = base.transform.root.GetComponentsInChildren<CollisionChecker>();
		this.rig = base.GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// groundedFactor is the share of CollisionCheckers grounded within the last 0.3 seconds:
		// with 4 checkers and 3 of them grounded, it is 0.75.
		float groundedFactor = 0f;
		for (int i = 0; i < this.checkers.Length; i++)
		{
			if (this.checkers[i].sinceGrounded < 0.3f)
			{
				groundedFactor += 1f / (float)this.checkers.Length;
			}
		}
		foreach (Rigidbody rigidbody in this.rigs)
		{
			// Each step removes drag times that share of the velocity, so a drag of 0.1 at a
			// factor of 0.75 removes 7.5 percent.
			rigidbody.velocity = rigidbody.velocity * (1f - this.drag * groundedFactor);
			rigidbody.angularVelocity = rigidbody.angularVelocity * (1f - this.drag * groundedFactor);
		}
		// The torque turns about the axis between local up and world up and grows with the tilt
		// angle, righting the body only as far as it is grounded.
		this.rig.AddTorque(Vector3.Angle(base.transform.up, Vector3.up) * Vector3.Cross(base.transform.up, Vector3.up) * 50f * groundedFactor, ForceMode.Acceleration);
	}

	private CollisionChecker[] checkers;

	private Rigidbody rig;

	private Rigidbody[] rigs;

	public float drag = 0.1f;

	private MovementHandler move;
}
