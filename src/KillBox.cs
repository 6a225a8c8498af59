using UnityEngine;

// Token: 0x0200047B RID: 1147
public class KillBox : MonoBehaviour
{
	// Token: 0x060022BB RID: 8891 RVA: 0x00098E5C File Offset: 0x0009705C
	private void OnTriggerStay(Collider other)
	{
		PlayerDeath component = other.transform.root.GetComponent<PlayerDeath>();
		if (component && !component.dead)
		{
			// The cooldown is shared by every collider inside the box, not tracked per player.
			if (this.lastTime + this.cooldown > Time.time)
			{
				return;
			}
			this.lastTime = Time.time;
			// Damage is dmg (1000 by default) pushed straight up at the collider's position.
			component.TakeDamage(this.dmg * Vector3.up, other.transform.position, false, null, false, false, null, null, true, true, false);
		}
	}

	// Token: 0x040024AA RID: 9386
	public float dmg = 1000f;

	// Token: 0x040024AB RID: 9387
	public float cooldown;

	// Token: 0x040024AC RID: 9388
	private float lastTime;
}
