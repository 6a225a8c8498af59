/*
 * Go clones bossController's object once per ShootPosition below this object, parents each clone
 * beside the original and starts it at that position, facing its forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnBossAds : MonoBehaviour
{
	public BossController bossController;

	public void Go()
    {
        StartCoroutine(SpawnAll());
    }

    IEnumerator SpawnAll()
    {
		ShootPosition[] shootPos = GetComponentsInChildren<ShootPosition>();

        for (int i = 0; i < shootPos.Length; i++)
        {
			// A zero-second wait still yields, so clones are spawned one per frame rather than all
			// at once.
			yield return new WaitForSeconds(0f);
			// The clone is created at the origin; StartBoss receives the real position and
			// direction.
			BossController boss = Instantiate(bossController.gameObject, Vector3.zero, Quaternion.identity).GetComponent<BossController>();
			boss.transform.SetParent(bossController.transform.parent);
			boss.StartBoss(shootPos[i].transform.position, shootPos[i].transform.forward);
        }
    }
}
