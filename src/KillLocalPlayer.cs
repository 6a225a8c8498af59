using UnityEngine;

// Token: 0x02000423 RID: 1059
public class KillLocalPlayer : MonoBehaviour
{
    // Token: 0x060020C7 RID: 8391 RVA: 0x00089F40 File Offset: 0x00088140
    public void Go()
    {
        // A local player must exist; the damage is large enough to pass the flag set the kill box
        // also uses.
        Player.localPlayer.m_playerDeath.TakeDamage(100000f * Vector3.up, Vector3.zero, false, null, false, false, null, null, true, true, false);
    }
}
