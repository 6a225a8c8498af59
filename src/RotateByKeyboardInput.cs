/*
 * Turns its object directly from WASD input in LateUpdate. D and A drive the X rotation about
 * xVector, in self or world space as chosen by the enum. Optional checks on the root stop the
 * turning while the player lacks control or is dead. Another check scales the turn by muscle
 * function.
 */
using UnityEngine;

public class RotateByKeyboardInput : MonoBehaviour
{
	public enum XSpace
	{
		self,
		world
	}

	public enum YSpace
	{
		self,
		world
	}

	public bool useX;

	public XSpace xSpace;

	public Vector3 xVector;

	public bool useY;

	public YSpace ySpace;

	public Vector3 yVector;

	[Header("Control")]
	public bool needControl;

	public bool needAlive;

	private HasControl hasControl;

	private PlayerDeath death;

	/// <summary>
	/// A strength factor from 0 to 1. It stays 1 unless needAlive updates it.
	/// </summary>
	private float m = 1f;

	private void Start()
	{
		if (needControl)
		{
			hasControl = base.transform.root.GetComponent<HasControl>();
		}
		if (needAlive)
		{
			death = base.transform.root.GetComponent<PlayerDeath>();
		}
	}

	private void LateUpdate()
	{
		Vector3 vector = Vector3.zero;
		if (Input.GetKey(KeyCode.W))
		{
			vector += Vector3.forward;
		}
		if (Input.GetKey(KeyCode.S))
		{
			vector -= Vector3.forward;
		}
		if (Input.GetKey(KeyCode.D))
		{
			vector += Vector3.right;
		}
		if (Input.GetKey(KeyCode.A))
		{
			vector += Vector3.left;
		}
		// Normalizing keeps diagonal input from turning faster. W and D together give about 0.71
		// on each axis.
		vector = vector.normalized;
		// Requires a HasControl on the root whenever needControl was set at Start.
		if (needControl && !hasControl.hasControl)
		{
			return;
		}
		if (needAlive)
		{
			// Set before the dead check. A muscleFunction of 0.5 or more gives full turning, and
			// 0.25 gives half.
			m = Mathf.Clamp(death.muscleFunction * 2f, 0f, 1f);
			if (death.dead)
			{
				return;
			}
		}
		if (useX)
		{
			Vector3 a = xVector;
			if (xSpace == XSpace.self)
			{
				// The axis is mapped through the current rotation and then used in world space,
				// which matches a local-space turn.
				a = base.transform.TransformDirection(a);
			}
			// The step is per frame with no deltaTime. At full input and m of 1 it is 0.8 degrees
			// each frame.
			base.transform.Rotate(a * vector.x * m * 0.8f, Space.World);
		}
		if (useY)
		{
			Vector3 a2 = yVector;
			if (ySpace == YSpace.self)
			{
				a2 = base.transform.TransformDirection(a2);
			}
			// The Y axis of the rotation is driven by vector.z, which W and S change.
			base.transform.Rotate(a2 * vector.z * m * 0.8f, Space.World);
		}
	}
}
