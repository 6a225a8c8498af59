using UnityEngine;

// Token: 0x0200055E RID: 1374
public class KeepLossyScale : MonoBehaviour
{
	// Token: 0x060026C9 RID: 9929 RVA: 0x000A8CF1 File Offset: 0x000A6EF1
	private void Start()
	{
		this.startScale = base.transform.localScale;
	}

	// Token: 0x060026CA RID: 9930 RVA: 0x000A8D04 File Offset: 0x000A6F04
	private void LateUpdate()
	{
		Transform parent = base.transform.parent;
		Transform transform = base.transform;
		// Moves up parentsToIgnore+1 levels (3 by default), stopping at the root, then sets scale
		// in that space and moves back to the real parent.
		for (int i = 0; i < this.parentsToIgnore + 1; i++)
		{
			if (transform.parent)
			{
				transform = transform.parent;
			}
		}
		base.transform.SetParent(transform);
		base.transform.localScale = this.startScale;
		// Restoring the original parent keeps the hierarchy unchanged, and the local scale
		// produced there compensates for the skipped parents.
		base.transform.SetParent(parent);
	}

	// Token: 0x04002766 RID: 10086
	public int parentsToIgnore = 2;

	// Token: 0x04002767 RID: 10087
	private Vector3 startScale;
}
