using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loot table for a spawn point; each roll picks one entry with equal chance.
/// </summary>
[CreateAssetMenu]
public class LootPreset : ScriptableObject
{
    public List<LootDropWrapper> loot = new List<LootDropWrapper>();

    public Loot[] GetWeaponToSpawn()
    {
        return loot[Random.Range(0, loot.Count)].m_loot;
    }
}
