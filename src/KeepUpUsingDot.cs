using UnityEngine;

// Token: 0x020005DA RID: 1498
public class KeepUpUsingDot : MonoBehaviour
{
	// Token: 0x060028D3 RID: 10451 RVA: 0x000B38A1 File Offset: 0x000B1AA1
	private void Start()
	{
		this.rig = base.GetComponent<Rigidbody>();
		this.car = base.GetComponentInParent<Car>();
		this.wheel = base.transform.root.GetComponentsInChildren<Wheel>();
	}

	// Token: 0x060028D4 RID: 10452 RVA: 0x000B38D0 File Offset: 0x000B1AD0
	private void FixedUpdate()
	{
		// Torque is applied once per active wheel, so more active wheels mean stronger
		// self-righting.
		for (int i = 0; i < this.wheel.Length; i++)
		{
			if (this.wheel[i].isActive)
			{
				// num is 0 when upright and drops to -2 when upside down, so correction grows with
				// tilt.
				float num = Vector3.Dot(base.transform.up, Vector3.up);
				num -= 1f;
				float num2 = 1f;
				// eulerAngles.z is always in 0..360, so only the >180 test changes the sign,
				// picking the roll direction to correct.
				if (base.transform.rotation.eulerAngles.z < 0f || base.transform.rotation.eulerAngles.z > 180f)
				{
					num2 *= -1f;
				}
				// Ground influence is clamped to 0.2..1 so some correction always remains.
				if (this.car)
				{
					num *= Mathf.Clamp(this.car.groundMultiplier, 0.2f, 1f);
				}
				this.rig.AddTorque(base.transform.forward * this.force * num * num2, ForceMode.Acceleration);
			}
		}
	}

	// Token: 0x04002905 RID: 10501
	public float force;

	// Token: 0x04002906 RID: 10502
	private Rigidbody rig;

	// Token: 0x04002907 RID: 10503
	private Car car;

	// Token: 0x04002908 RID: 10504
	private Wheel[] wheel;
}
