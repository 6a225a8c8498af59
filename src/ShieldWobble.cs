using UnityEngine;

/// <summary>
/// Knocks a shield or field visual away from a hit point and springs it back to where it rests.
/// </summary>
public class ShieldWobble : MonoBehaviour
{
	public float force = 1f;

	public float spring = 150f;

	public float damping = 10f;

	private Vector3 restPosition;

	private Vector3 offset;

	private Vector3 velocity;

	private void Start()
	{
		this.restPosition = base.transform.localPosition;
	}

	public void OnHit(Vector3 point)
	{
		this.velocity += (base.transform.position - point).normalized * this.force;
	}

	private void Update()
	{
		this.velocity -= (this.offset * this.spring + this.velocity * this.damping) * Time.deltaTime;
		this.offset += this.velocity * Time.deltaTime;
		base.transform.localPosition = this.restPosition;
		base.transform.position += this.offset;
	}
}
