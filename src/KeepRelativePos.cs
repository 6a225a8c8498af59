using UnityEngine;
using UnityEngine.Events;

// Token: 0x0200055F RID: 1375
public class KeepRelativePos : MonoBehaviour
{
	// Token: 0x060026CD RID: 9933 RVA: 0x000A8D96 File Offset: 0x000A6F96
	private void Awake()
	{
		// DoOnAwake picks whether the offset is captured in Awake or Start; target must be set by
		// then.
		if (this.DoOnAwake)
		{
			this.Init();
		}
	}

	// Token: 0x060026CE RID: 9934 RVA: 0x000A8DA6 File Offset: 0x000A6FA6
	private void Start()
	{
		if (!this.DoOnAwake)
		{
			this.Init();
		}
	}

	// Token: 0x060026CF RID: 9935 RVA: 0x000A8DB8 File Offset: 0x000A6FB8
	private void Init()
	{
		if (this.useTransformPos)
		{
			// Local axes and point are stored in the target's space so this object follows the
			// target's rotation as well as its position.
			this.forw = this.target.InverseTransformDirection(base.transform.forward);
			this.up = this.target.InverseTransformDirection(base.transform.up);
			this.delta = this.target.InverseTransformPoint(base.transform.position);
		}
		else
		{
			// Plain mode keeps a world-space offset only; the target's rotation and scale are
			// ignored.
			this.delta = base.transform.position - this.target.position;
		}
		if (this.ev != null)
		{
			this.ev.Invoke();
		}
	}

	// Token: 0x060026D0 RID: 9936 RVA: 0x000A8E70 File Offset: 0x000A7070
	public void LateUpdate()
	{
		if (this.useTransformPos)
		{
			base.transform.rotation = Quaternion.LookRotation(this.target.TransformDirection(this.forw), this.target.TransformDirection(this.up));
			base.transform.position = this.target.TransformPoint(this.delta);
			return;
		}
		base.transform.position = this.target.position + this.delta;
	}

	// Token: 0x04002768 RID: 10088
	public UnityEvent ev;

	// Token: 0x04002769 RID: 10089
	public Transform target;

	// Token: 0x0400276A RID: 10090
	public bool useTransformPos;

	// Token: 0x0400276B RID: 10091
	private Vector3 delta;

	// Token: 0x0400276C RID: 10092
	private Vector3 forw;

	// Token: 0x0400276D RID: 10093
	private Vector3 up;

	// Token: 0x0400276E RID: 10094
	public bool DoOnAwake;
}
