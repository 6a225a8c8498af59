using UnityEngine;

// Token: 0x020006C0 RID: 1728
public class InvertThis : MonoBehaviour
{
    // Token: 0x06002EC5 RID: 11973 RVA: 0x000Eaea6 File Offset: 0x000e90a6
    private void Start()
    {
    }

    // Token: 0x06002EC6 RID: 11974 RVA: 0x000Eaea8 File Offset: 0x000e90a8
    private void Update()
    {
    }
}
