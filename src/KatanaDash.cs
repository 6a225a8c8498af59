using System.Collections;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

// Token: 0x02000563 RID: 1379
public class KatanaDash : MonoBehaviour
{
	// Token: 0x060026FB RID: 9979 RVA: 0x000A964C File Offset: 0x000A784C
	private void Start()
	{
		this.rig = base.GetComponentInParent<Rigidbody>();
		this.holdable = base.GetComponentInParent<HoldableObject>();
	}

	// Token: 0x060026FC RID: 9980 RVA: 0x00096036 File Offset: 0x00094236
	private void OnDisable()
	{
	}

	// Token: 0x060026FD RID: 9981 RVA: 0x000A9668 File Offset: 0x000A7868
	public void DoDash()
	{
		// The holder is read when the dash starts, so a dash with nobody holding the item does
		// nothing.
		this.player = this.holdable.m_player;
		if (!this.player)
		{
			return;
		}
		this.rigHold = this.player.GetComponent<RigidbodyHolder>();
		base.StartCoroutine(this.IDoDash());
	}

	// Token: 0x060026FE RID: 9982 RVA: 0x000A96AA File Offset: 0x000A78AA
	private IEnumerator IDoDash()
	{
		this.dir = this.SetDir();
		this.eventToCall.Invoke();
		float num = 0f;
		// Duration is the time of the last curve key; an empty curve makes this index throw.
		while (num < this.curve.keys[this.curve.length - 1].time)
		{
			yield return new WaitForFixedUpdate();
			if (this.movementDirectionLerp != 0f)
			{
				// Steering eases toward the live direction; a value of 0 locks the dash to the
				// direction from the first frame.
				this.dir = Vector3.Lerp(this.dir, this.SetDir(), Time.deltaTime * this.movementDirectionLerp);
			}
			num += Time.fixedDeltaTime;
			// The list is copied each step so changes to AllRigs during the loop do not affect the
			// iteration.
			Rigidbody[] array = this.rigHold.AllRigs.ToArray();
			if (this.setGrounded && this.player)
			{
				this.player.standingData.sinceGrounded = 0f;
			}
			// The held object's own body gets selfHelp (0.2) of the force given to each player
			// body.
			this.rig.AddForce(this.dir * this.dashForce * this.selfHelp * this.curve.Evaluate(num), ForceMode.Acceleration);
			for (int i = 0; i < array.Length; i++)
			{
				array[i].AddForce(this.dir * this.dashForce * this.curve.Evaluate(num), ForceMode.Acceleration);
				// drag multiplies velocity every physics step, so 0.9 cuts speed by 10% per step
				// and 1 leaves it alone.
				array[i].velocity *= this.drag;
			}
		}
		yield break;
	}

	// Token: 0x060026FF RID: 9983 RVA: 0x000A96BC File Offset: 0x000A78BC
	private Vector3 SetDir()
	{
		switch (this.direction)
		{
		case KatanaDash.Dir.TransformForward:
			return base.transform.forward;
		case KatanaDash.Dir.Up:
			return Vector3.up;
		case KatanaDash.Dir.PlayerForward:
			// PlayerForward and PlayerMovement need a player; the other modes work without one.
			return this.player.m_playerCamera.transform.forward;
		case KatanaDash.Dir.PlayerMovement:
			return this.player.input.inputMovementDirection;
		default:
			return Vector3.zero;
		}
	}

	// Token: 0x04002783 RID: 10115
	public KatanaDash.Dir direction;

	// Token: 0x04002784 RID: 10116
	public bool setGrounded;

	// Token: 0x04002785 RID: 10117
	public float movementDirectionLerp;

	// Token: 0x04002786 RID: 10118
	public float dashForce = 1f;

	// Token: 0x04002787 RID: 10119
	public float drag = 1f;

	// Token: 0x04002788 RID: 10120
	public float selfHelp = 0.2f;

	// Token: 0x04002789 RID: 10121
	public AnimationCurve curve;

	// Token: 0x0400278A RID: 10122
	private RigidbodyHolder rigHold;

	// Token: 0x0400278B RID: 10123
	private HoldableObject holdable;

	// Token: 0x0400278C RID: 10124
	private InputHandler input;

	// Token: 0x0400278D RID: 10125
	public UnityEvent eventToCall;

	// Token: 0x0400278E RID: 10126
	private Rigidbody rig;

	// Token: 0x0400278F RID: 10127
	private Player player;

	// Token: 0x04002790 RID: 10128
	private Vector3 dir;

	// Token: 0x02000564 RID: 1380
	public enum Dir
	{
		// Token: 0x04002792 RID: 10130
		TransformForward,
		// Token: 0x04002793 RID: 10131
		Up,
		// Token: 0x04002794 RID: 10132
		PlayerForward,
		// Token: 0x04002795 RID: 10133
		PlayerMovement
	}
}
