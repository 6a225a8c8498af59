using UnityEngine;

/// <summary>
/// Once stuck to a body, floats with it and pulls it upward every physics step.
/// </summary>
public class Balloon : MonoBehaviour
{
	public float lift = 25f;

	private Rigidbody rig;

	private Vector3 offset;

	public void Stick(Rigidbody rig)
	{
		this.rig = rig;
		this.offset = base.transform.position - rig.position;
	}

	private void FixedUpdate()
	{
		if (this.rig)
		{
			this.rig.AddForce(Vector3.up * this.lift, ForceMode.Acceleration);
		}
	}

	private void LateUpdate()
	{
		if (this.rig)
		{
			base.transform.position = this.rig.position + this.offset;
		}
	}
}
