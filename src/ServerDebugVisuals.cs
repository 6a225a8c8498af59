/*
 * Holds the prefabs that are assigned in the inspector and used to show players, loot and vehicles
 * on the server debug view. Each prefab is exposed through a read-only property.
 */
using UnityEngine;

public class ServerDebugVisuals : MonoBehaviour
{
    [SerializeField]
    private GameObject m_playerVisualPrefab;

    [SerializeField]
    private GameObject m_lootVisualPrefab;

    [SerializeField]
    private GameObject m_vehicleVisualPrefab;

    public GameObject PlayerVisualsPrefab { get { return m_playerVisualPrefab; } }
    public GameObject LootVisualsPrefab { get { return m_lootVisualPrefab; } }
    public GameObject VehicleVisualPrefab { get { return m_vehicleVisualPrefab; } }
}
