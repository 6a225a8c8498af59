using UnityEngine;

/// <summary>
/// One vehicle of CarDatabase. Index is int.MinValue when the database has no such vehicle.
/// </summary>
public struct CarDataEntry
{
    public int Index;
    public GameObject prefab;

    public CarDataEntry(int index, GameObject prefab)
    {
        Index = index;
        this.prefab = prefab;
    }
}
