using UnityEngine;

/// <summary>
/// Flies a projectile without physics: velocity starts as startForce in local space, gravity pulls
/// it down, and the projectile faces the way it moves.
/// </summary>
public class MoveTransform : MonoBehaviour
{
	public Vector3 startForce = new Vector3(0f, 0f, 300f);

	public float gravity = 9.81f;

	[HideInInspector]
	public Vector3 velocity;

	private bool launched;

	private void Update()
	{
		// Launching on the first Update, not in Start, lets spread and speed changes made in other
		// components' Start take effect first.
		if (!this.launched)
		{
			this.launched = true;
			this.velocity += base.transform.TransformDirection(this.startForce);
		}
		this.velocity += Vector3.down * this.gravity * Time.deltaTime;
		base.transform.position += this.velocity * Time.deltaTime;
		if (this.velocity != Vector3.zero)
		{
			base.transform.rotation = Quaternion.LookRotation(this.velocity);
		}
	}

	/// <summary>
	/// Scales the speed whether or not the projectile has launched yet.
	/// </summary>
	public void MultiplyVel(float multiplier)
	{
		this.velocity *= multiplier;
		this.startForce *= multiplier;
	}
}
