/*
 * On Start, starts the parent BossController from this object's position and forward direction.
 */
using UnityEngine;

public class BossControllerSpawn : MonoBehaviour
{
    void Start()
    {
        GetComponentInParent<BossController>().StartBoss(transform.position, transform.forward);
    }
}
