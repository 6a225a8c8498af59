/*
 * Makes a camera lag behind its vehicle's Rigidbody. Each frame the change in the body's velocity
 * is applied to the camera in reverse, friction damps it, and a pull toward the starting local
 * position brings it back. Rotation eases toward the body's rotation.
 */
using UnityEngine;

public class FPSCarCam : MonoBehaviour
{
	private void Start()
	{
		this.startPos = base.transform.localPosition;
		this.shake = base.transform.root.GetComponentInChildren<WobbleShake>();
	}

	private void Update()
	{
		Vector3 velocityDelta = this.rig.velocity - this.lastRigVelocity;
		this.cameraVelocity -= velocityDelta;
		this.cameraVelocity -= this.cameraVelocity * Time.deltaTime * this.friction;
		Vector3 toStart = base.transform.parent.TransformPoint(this.startPos) - base.transform.position;
		// The pull grows with the square of the distance, so twice the offset gives four times the
		// pull: small offsets drift while large ones snap back.
		this.cameraVelocity += toStart.normalized * Mathf.Pow(toStart.magnitude, 2f) * Time.deltaTime * this.returnAmount;
		base.transform.position += this.cameraVelocity * Time.deltaTime * this.movementAmount;
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, this.rig.rotation, 10f * Time.deltaTime);
		// Stored after the step, so the next frame sees only the change made during that frame.
		this.lastRigVelocity = this.rig.velocity;
	}

	private void FixedUpdate()
	{
	}

	public Rigidbody rig;

	private Vector3 cameraVelocity;

	private Vector3 lastRigVelocity;

	public float movementAmount = 1f;

	public float returnAmount = 1f;

	public float friction = 0.9f;

	private Vector3 startPos;

	private WobbleShake shake;
}
