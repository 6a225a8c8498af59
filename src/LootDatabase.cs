/*
 * Holds every loot item keyed by its item index, the number the network sends for an item. The
 * Instance getter loads the asset from Resources once and runs Init, which takes each entry's
 * Pickup from its prefab and writes the key into that Pickup's m_itemIndex.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class LootDatabase : Sirenix.OdinInspector.SerializedScriptableObject
{
    [SerializeField] private Dictionary<int, PickupDataEntry> m_items;

    static LootDatabase instance;
    public static LootDatabase Instance
    {
        get
        {
            if (!instance)
            {
                instance = Resources.Load<LootDatabase>("LootDatabase");
                instance.Init();
            }
            return instance;
        }
    }

    public void Init()
    {
        if (this.m_items == null)
        {
            this.m_items = new Dictionary<int, PickupDataEntry>();
        }
        foreach (KeyValuePair<int, PickupDataEntry> i in m_items)
        {
            i.Value.pickup = i.Value.prefab.GetComponent<Pickup>();
            i.Value.pickup.m_itemIndex = i.Key;
        }
    }

    public bool HasDataEntry(int index)
    {
        return this.m_items.ContainsKey(index);
    }

    /// <summary>
    /// Returns null for an index with no entry; callers that may see unknown indices check
    /// HasDataEntry first.
    /// </summary>
    public PickupDataEntry GetDataEntry(int index)
    {
        if (this.m_items.ContainsKey(index))
            return this.m_items[index];
        return null;
    }
}
