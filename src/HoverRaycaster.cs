using UnityEngine;

// Token: 0x02000684 RID: 1668
public class HoverRaycaster : MonoBehaviour
{
	// Token: 0x06002DBA RID: 11706 RVA: 0x000E4E86 File Offset: 0x000E3086
	private void Start()
	{
		this.wheel = base.GetComponent<Wheel>();
		this.car = base.transform.root.GetComponentInChildren<Car>();
	}

	// Token: 0x06002DBB RID: 11707 RVA: 0x000E4EA9 File Offset: 0x000E30A9
	private void FixedUpdate()
	{
		if (this.car && this.active)
		{
			this.DoRaycasts();
		}
	}

	// Token: 0x06002DBC RID: 11708 RVA: 0x000E4ECC File Offset: 0x000E30CC
	private void DoRaycasts()
	{
		// The car reference can still be set while the Car component is disabled; hover forces
		// stop in that state.
		if (this.car && !this.car.enabled)
		{
			return;
		}
		RaycastHit raycastHit = this.RayCastGround(base.transform.position);
		if (raycastHit.transform)
		{
			float num = 1f;
			// Only the wheel on the side away from the turn gets the lean factor: steering left (x
			// < 0) scales the right wheel, steering right scales the left one.
			if (this.car.input.inputDirection.x < 0f && this.rightWheel)
			{
				// Scaling the ray distance by lean (0.6) makes the curve read the wheel as closer
				// to the ground, e.g. 2 m is evaluated as 1.2 m.
				num = this.lean;
			}
			if (this.car.input.inputDirection.x > 0f && !this.rightWheel)
			{
				num = this.lean;
			}
			this.car.mainRig.AddTorque(this.car.mainRig.transform.forward * this.hoverCurve.Evaluate(raycastHit.distance) * this.car.input.inputDirection.x * this.troqueLean, ForceMode.Acceleration);
			Vector3 normalized = this.car.mainRig.transform.up;
			// Push direction is the average of body up and world up, scaled by 0.7; when upright
			// this gives (0,1.4,0) scaled by 0.7, i.e. 1.4 world up.
			Vector3 vector = (this.car.mainRig.transform.up + Vector3.up) * 0.7f;
			this.car.mainRig.AddForceAtPosition(vector * this.hoverForce * this.hoverCurve.Evaluate(raycastHit.distance * num), base.transform.position + base.transform.up * this.offsetY, ForceMode.Acceleration);
			// Only the velocity component along the body up axis is damped; the in-plane motion
			// keeps its speed.
			Vector3 vector2 = Vector3.ProjectOnPlane(this.car.mainRig.velocity, normalized);
			Vector3 a = this.car.mainRig.velocity - vector2;
			// Drag falls off with the curve, so the damping fades as the wheel leaves the hover
			// range.
			a -= a * this.hoverDrag * Time.fixedDeltaTime * this.hoverCurve.Evaluate(raycastHit.distance);
			this.car.mainRig.velocity = vector2 + a;
			if (this.hoverCurve.Evaluate(raycastHit.distance) > 0f && this.wheel)
			{
				this.wheel.sinceGrounded = 0f;
			}
			if (this.wheel)
			{
				this.wheel.groundAmount = this.hoverCurve.Evaluate(raycastHit.distance);
			}
		}
	}

	// Token: 0x06002DBD RID: 11709 RVA: 0x000E5168 File Offset: 0x000E3368
	private RaycastHit RayCastGround(Vector3 pos)
	{
		pos += base.transform.up * this.offsetY;
		RaycastHit result;
		// The ray starts offsetY above the wheel and reaches 15 units; with no hit the returned
		// struct has a null transform, which DoRaycasts tests.
		Physics.Raycast(new Ray(pos, -base.transform.up), out result, 15f, this.hoverMask);
		return result;
	}

	// Token: 0x04002E80 RID: 11904
	public float offsetY;

	// Token: 0x04002E81 RID: 11905
	public float lean = 0.6f;

	// Token: 0x04002E82 RID: 11906
	public float troqueLean = 0.6f;

	// Token: 0x04002E83 RID: 11907
	public bool active = true;

	// Token: 0x04002E84 RID: 11908
	public bool rightWheel = true;

	// Token: 0x04002E85 RID: 11909
	public LayerMask hoverMask;

	// Token: 0x04002E86 RID: 11910
	public AnimationCurve hoverCurve;

	// Token: 0x04002E87 RID: 11911
	public float hoverForce;

	// Token: 0x04002E88 RID: 11912
	public float hoverDrag;

	// Token: 0x04002E89 RID: 11913
	private bool hasPlayedGroundSound;

	// Token: 0x04002E8A RID: 11914
	private Car car;

	// Token: 0x04002E8B RID: 11915
	private Wheel wheel;
}
