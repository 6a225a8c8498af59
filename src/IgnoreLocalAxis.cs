using UnityEngine;

// Token: 0x02000551 RID: 1361
public class IgnoreLocalAxis : MonoBehaviour
{
	// Token: 0x06002642 RID: 9794 RVA: 0x000A838C File Offset: 0x000A658C
	private void LateUpdate()
	{
		// The axes are zeroed one after another in LateUpdate, after animation has written the
		// rotation, so each step reads the result of the one before it.
		if (this.x)
		{
			base.transform.localEulerAngles = new Vector3(0f, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z);
		}
		if (this.y)
		{
			base.transform.localEulerAngles = new Vector3(base.transform.localEulerAngles.x, 0f, base.transform.localEulerAngles.z);
		}
		if (this.z)
		{
			base.transform.localEulerAngles = new Vector3(base.transform.localEulerAngles.x, base.transform.localEulerAngles.y, 0f);
		}
	}

	// Token: 0x04002749 RID: 10057
	public bool x;

	// Token: 0x0400274A RID: 10058
	public bool y;

	// Token: 0x0400274B RID: 10059
	public bool z;
}
