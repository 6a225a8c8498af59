/*
 * An asset listing the vehicle prefabs; a vehicle's index is its place in the list. It is loaded on
 * first use from Resources and then cached in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class CarDatabase : ScriptableObject
{
    [SerializeField]
    private List<GameObject> m_Cars = new List<GameObject>();

    private static CarDatabase instance;

    public static CarDatabase Instance
    {
        get
        {
            if (!instance)
            {
                // Looks for an asset named CarDatabase in a Resources folder.
                instance = (CarDatabase)Resources.Load("CarDatabase");
            }
            return instance;
        }
    }

    /// <summary>
    /// An index outside the list gives an entry with Index int.MinValue and no prefab.
    /// </summary>
    public CarDataEntry GetDataEntry(int index)
    {
        if (index < 0 || index >= m_Cars.Count)
        {
            return new CarDataEntry(int.MinValue, null);
        }
        return new CarDataEntry(index, m_Cars[index]);
    }
}
