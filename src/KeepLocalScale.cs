using UnityEngine;

// Token: 0x0200055C RID: 1372
public class KeepLocalScale : MonoBehaviour
{
	// Token: 0x060026C4 RID: 9924 RVA: 0x000A8CB3 File Offset: 0x000A6EB3
	private void Start()
	{
		this.startScale = base.transform.localScale;
	}

	// Token: 0x060026C5 RID: 9925 RVA: 0x000A8CC6 File Offset: 0x000A6EC6
	private void LateUpdate()
	{
		// Only the parent's x scale is divided out, which assumes uniform parent scale; a parent
		// scaled 2 makes this child's local scale half its start value.
		base.transform.localScale = this.startScale / base.transform.parent.localScale.x;
	}

	// Token: 0x04002764 RID: 10084
	private Vector3 startScale;
}
