using UnityEngine;

// Token: 0x02000537 RID: 1335
public class JetPack : MonoBehaviour
{
	// Token: 0x060025A4 RID: 9636 RVA: 0x000A3952 File Offset: 0x000A1B52
	private void Start()
	{
		this.standingData = base.transform.root.GetComponent<StandingDataHandler>();
	}

	// Token: 0x060025A5 RID: 9637 RVA: 0x000A396C File Offset: 0x000A1B6C
	private void FixedUpdate()
	{
		// Decay of velocity still runs without a rig, so a boost from Use fades even if nothing
		// has been assigned yet.
		if (this.rig)
		{
			// Upward thrust lowers sinceGrounded (clamped 0.5 to 25), so the player counts as
			// nearly grounded while flying.
			this.standingData.sinceGrounded = Mathf.Clamp(this.standingData.sinceGrounded - this.velocity.y * 0.3f, 0.5f, 25f);
			this.rig.AddForce(this.velocity * 25f, ForceMode.Acceleration);
		}
		// Per-step decay: vertical keeps 93%, horizontal 95%; one Use gives about 1 upward that
		// drops to 0.5 after roughly ten physics steps.
		this.velocity.y = this.velocity.y * 0.93f;
		this.velocity.x = this.velocity.x * 0.95f;
		this.velocity.z = this.velocity.z * 0.95f;
	}

	// Token: 0x060025A6 RID: 9638 RVA: 0x000A3A2D File Offset: 0x000A1C2D
	public void Use(Rigidbody r, Vector3 dir)
	{
		this.rig = r;
		// Every Use adds one unit up plus 0.2 of dir, so repeated uses stack.
		this.velocity += Vector3.up + dir * 0.2f;
	}

	// Token: 0x04002696 RID: 9878
	private StandingDataHandler standingData;

	// Token: 0x04002697 RID: 9879
	private Vector3 velocity;

	// Token: 0x04002698 RID: 9880
	private Rigidbody rig;
}
