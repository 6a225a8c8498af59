/*
 * Moves the menu camera toward the average of its target rigidbodies, each led by 0.1 s of its
 * velocity, using a spring. The offset is added to velocity every frame, and FixedUpdate
 * multiplies velocity by drag. Frames over 0.2 unscaled seconds are skipped, and delta time is
 * capped at 0.1.
 */
using UnityEngine;

public class MenuCamPhysics : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (Time.unscaledDeltaTime > 0.2f)
		{
			return;
		}
		float num = Mathf.Clamp(Time.deltaTime, 0f, 0.1f);
		this.avaragePos = Vector3.zero;
		foreach (Rigidbody rigidbody in this.targets)
		{
			// An empty targets array leaves the average at zero, pulling the camera toward the
			// origin.
			this.avaragePos += (rigidbody.position + rigidbody.velocity * 0.1f) / (float)this.targets.Length;
		}
		Vector3 vector = this.avaragePos - base.transform.position;
		Vector3 a = vector * num;
		this.velocity += a;
		base.transform.position += this.velocity * num * this.movementMultiplier;
	}

	private void FixedUpdate()
	{
		this.velocity *= this.drag;
	}

	public Rigidbody[] targets;

	private Vector3 velocity;

	private Vector3 avaragePos;

	public float drag = 0.8f;

	public float movementMultiplier = 1f;
}
