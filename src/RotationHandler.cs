/*
 * Turns the character's hip, torso and head toward a RotationTarget on each managed fixed step.
 * Each part gets yaw torque in proportion to how far the target lies to its right or left. The
 * offsets are local x positions, optionally clamped, then scaled by strength and rotationTorque.
 * No torque is applied while dead or simplified.
 */
using UnityEngine;

public class RotationHandler : ManagedFixedUpdateObject
{
	private Transform rotationTarget;

	private Rigidbody hip;

	private Rigidbody torso;

	private Rigidbody head;

	public float rotationTorque;

	public float clamp;

	private InputHandler input;

	private PlayerDeath death;

	[HideInInspector]
	public float hipCorrectionAmount;

	private Strength str;

	private Sitting sitting;

	private Player player;

	public bool useHip = true;

	public bool useTorso = true;

	public bool useHead = true;

	protected override void Start()
	{
		player = GetComponent<Player>();
		death = GetComponent<PlayerDeath>();
		str = GetComponent<Strength>();
		sitting = GetComponent<Sitting>();
		// Each lookup needs the matching component in the children. A missing one throws here.
		rotationTarget = GetComponentInChildren<RotationTarget>().transform;
		hip = GetComponentInChildren<Hip>().GetComponent<Rigidbody>();
		torso = GetComponentInChildren<Torso>().GetComponent<Rigidbody>();
		head = GetComponentInChildren<Head>().GetComponent<Rigidbody>();
		input = GetComponent<InputHandler>();
		base.Start();
	}

	public override void ManagedFixedUpdate()
	{
		if (death.dead)
		{
			return;
		}
		if (player.isSimplified)
		{
			return;
		}
		// The target's local x is its sideways offset from that part, positive to the right and
		// negative to the left, so the torque turns each part toward the target.
		float num = head.transform.InverseTransformPoint(rotationTarget.position).x;
		float num2 = torso.transform.InverseTransformPoint(rotationTarget.position).x;
		// Public, and it keeps the clamped value, so other code reads the hip's limited offset.
		hipCorrectionAmount = hip.transform.InverseTransformPoint(rotationTarget.position).x;
		float num3 = str.strength;
		// A clamp of 0 means no limit. With clamp 0.5, an offset of 2 becomes 0.5.
		if (clamp != 0f)
		{
			hipCorrectionAmount = Mathf.Clamp(hipCorrectionAmount, 0f - clamp, clamp);
			num = Mathf.Clamp(num, 0f - clamp, clamp);
			num2 = Mathf.Clamp(num2, 0f - clamp, clamp);
		}
		if (useHip)
		{
			// Acceleration mode ignores mass, so the same settings turn every part alike
			// regardless of its weight.
			hip.AddTorque(Vector3.up * num3 * rotationTorque * hipCorrectionAmount, ForceMode.Acceleration);
		}
		if (useTorso)
		{
			torso.AddTorque(Vector3.up * num3 * rotationTorque * num2, ForceMode.Acceleration);
		}
		if (useHead)
		{
			head.AddTorque(Vector3.up * num3 * rotationTorque * num, ForceMode.Acceleration);
		}
	}
}
