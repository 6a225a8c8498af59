/*
 * On Start, moves this object by radius in a random direction. When disableIfNoPlacer is set and
 * no PhysicsPlacer allows house physics spawns, it also destroys the object.
 */
using UnityEngine;

public class AddRandomPosition : MonoBehaviour
{

    public float radius = 2;
    public bool disableIfNoPlacer = true;

    void Start()
    {
        if(disableIfNoPlacer)
        {
            if(PhysicsPlacer.instance == null || !PhysicsPlacer.instance.allowHousePhysicsSpawn)
            {
                Destroy(gameObject);
            }
        }

        transform.position += Random.onUnitSphere * radius;
    }
}
