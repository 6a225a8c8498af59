using UnityEngine;

// Token: 0x02000430 RID: 1072
public class JumpPlatform : MonoBehaviour
{
	// Token: 0x060020FB RID: 8443 RVA: 0x0008B241 File Offset: 0x00089441
	private void Start()
	{
		this.sc = base.GetComponent<AddScreenShake>();
	}

	// Token: 0x060020FC RID: 8444 RVA: 0x0008B250 File Offset: 0x00089450
	private void OnCollisionEnter(Collision c)
	{
		Player component = c.transform.root.GetComponent<Player>();
		if (!component)
		{
			return;
		}
		// A 0.3 s cooldown shared by all players stops several contact frames from launching the
		// same body repeatedly.
		if (Time.time < this.lastTime + 0.3f)
		{
			return;
		}
		this.lastTime = Time.time;
		// sinceGrounded is reset before Jump(true) so the jump is allowed while the player is in
		// the air.
		component.standingData.sinceGrounded = 0f;
		component.GetComponent<MovementHandler>().Jump(true);
		component.GetComponent<PlayerKnockback>().AddForce(Vector3.up * this.force);
		component.GetComponent<PlayerKnockback>().AddForceOverTime(Vector3.up * this.forceOverTime);
		if (this.sc != null)
		{
			this.sc.DoShake();
		}
	}

	// Token: 0x04002350 RID: 9040
	private float lastTime;

	// Token: 0x04002351 RID: 9041
	public float force;

	// Token: 0x04002352 RID: 9042
	public float forceOverTime;

	// Token: 0x04002353 RID: 9043
	private AddScreenShake sc;
}
