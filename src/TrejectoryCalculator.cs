using UnityEngine;

/// <summary>
/// Flies a thrown or dropped item along a ballistic arc without physics, casting each step against
/// mask. On a hit the item rests at the hit point and this component turns itself off until Push.
/// </summary>
public class TrejectoryCalculator : MonoBehaviour
{
	public float forwardForce;

	public float upForce;

	public LayerMask mask = -1;

	public bool snapRotationNormalOnHit;

	public float gravity = 20f;

	private Vector3 velocity;

	private void Start()
	{
		this.velocity += base.transform.forward * this.forwardForce + Vector3.up * this.upForce;
	}

	private void Update()
	{
		this.velocity += Vector3.down * this.gravity * Time.deltaTime;
		Vector3 step = this.velocity * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast(base.transform.position, step, out hit, step.magnitude, this.mask))
		{
			base.transform.position = hit.point;
			if (this.snapRotationNormalOnHit)
			{
				base.transform.rotation = Quaternion.FromToRotation(base.transform.up, hit.normal) * base.transform.rotation;
			}
			this.velocity = Vector3.zero;
			base.enabled = false;
			return;
		}
		base.transform.position += step;
	}

	/// <summary>
	/// Adds to the velocity and sets the item flying again.
	/// </summary>
	public void Push(Vector3 force)
	{
		this.velocity += force;
		base.enabled = true;
	}
}
