/*
 * Pairs a gear prefab with its icon, Gear component and database index; itemID returns the prefab
 * name that catalogue lookups match.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public struct GearDataEntry
{
    public GameObject m_prefab;
    public Sprite m_icon;
    [HideInInspector]
    public Gear m_gear;
    public int m_index;

    public string itemID => m_prefab.gameObject.name;

    public GearDataEntry(GameObject prefab, int index)
    {
        this.m_prefab = prefab;
        this.m_gear = prefab.GetComponent<Gear>();
        m_index = index;
        m_icon = null;
    }
}
