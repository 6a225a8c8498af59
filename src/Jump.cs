using UnityEngine;

// Token: 0x0200024D RID: 589
public class Jump : MonoBehaviour
{
	// Token: 0x0600144A RID: 5194 RVA: 0x000646E8 File Offset: 0x000628E8
	private void Start()
	{
		// Needs a Skydiving component on this object; the launch direction is world forward.
		base.GetComponent<Skydiving>().Launch(Vector3.forward);
	}
}
