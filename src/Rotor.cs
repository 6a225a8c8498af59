/*
 * Spins this object about its local axes. Each physics step with forward input adds rot to the
 * spin velocity, and Update applies that velocity per second.
 */
using UnityEngine;

public class Rotor : MonoBehaviour
{
	private void Start()
	{
		this.input = base.GetComponentInParent<GenericInputHandler>();
	}

	private void FixedUpdate()
	{
		if (this.input.inputDirection.z > 0f)
		{
			this.rotVel += this.rot;
		}
		// If rot is added on every step, v = 0.99(v + rot) settles at 99 × rot.
		this.rotVel *= 0.99f;
	}

	private void Update()
	{
		base.transform.Rotate(this.rotVel * Time.deltaTime, Space.Self);
	}

	public Vector3 rot;

	private Vector3 rotVel;

	private GenericInputHandler input;
}
