/*
 * Stores the most recently awakened instance in a static field and holds a single spawn flag.
 */
using UnityEngine;

public class PhysicsPlacer : MonoBehaviour
{
    public bool allowHousePhysicsSpawn = true;

    public static PhysicsPlacer instance;

    private void Awake()
    {
        instance = this;
    }
}
