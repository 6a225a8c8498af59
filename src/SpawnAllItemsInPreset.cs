/*
 * On Start, lays out each blessing pickup in a LootPreset as a grid sorted by rarity. Entries are
 * grouped by the rarity of the blessing on the first loot option's BlessingPickup. Each group
 * becomes a row, items step 0.6 units along this object's forward, and rows shift 0, 1, 2 and 3
 * units along world forward for common, rare, epic and legendary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnAllItemsInPreset : MonoBehaviour
{
    public LootPreset preset;

    // Start is called before the first frame update
    void Start()
    {
        List<LootDropWrapper> commons = new List<LootDropWrapper>();
        List<LootDropWrapper> rares = new List<LootDropWrapper>();
        List<LootDropWrapper> epics = new List<LootDropWrapper>();
        List<LootDropWrapper> legendaries = new List<LootDropWrapper>();

        for (int i = 0; i < preset.loot.Count; i++)
        {
            // Only the first m_loot option of each entry is looked at; entries whose loot is null
            // are skipped.
            if (preset.loot[i].m_loot[0].loot)
            {
                // Entries without a current blessing are skipped, and rarities other than the four
                // listed end up in no row.
                if (preset.loot[i].m_loot[0].loot.GetComponent<BlessingPickup>().currentBlessing)
                {
                    if (preset.loot[i].m_loot[0].loot.GetComponent<BlessingPickup>().currentBlessing.rarity == Curse.Rarity.Common)
                    {
                        commons.Add(preset.loot[i]);
                    } 
                    if (preset.loot[i].m_loot[0].loot.GetComponent<BlessingPickup>().currentBlessing.rarity == Curse.Rarity.Rare)
                    {
                        rares.Add(preset.loot[i]);
                    }
                    if (preset.loot[i].m_loot[0].loot.GetComponent<BlessingPickup>().currentBlessing.rarity == Curse.Rarity.Epic)
                    {
                        epics.Add(preset.loot[i]);
                    }
                    if (preset.loot[i].m_loot[0].loot.GetComponent<BlessingPickup>().currentBlessing.rarity == Curse.Rarity.Legendary)
                    {
                        legendaries.Add(preset.loot[i]);
                    }
                }
            }
        }

        for (int i = 0; i < commons.Count; i++)
        {
            // Example: the third rare (i = 2) lands at position + forward * 1.2 + world forward *
            // 1.
            Instantiate(commons[i].m_loot[0].loot, transform.position + transform.forward * i * 0.6f + Vector3.forward * 0f, Quaternion.identity);
        }

        for (int i = 0; i < rares.Count; i++)
        {
            Instantiate(rares[i].m_loot[0].loot, transform.position + transform.forward * i * 0.6f + Vector3.forward * 1f, Quaternion.identity);
        }

        for (int i = 0; i < epics.Count; i++)
        {
            Instantiate(epics[i].m_loot[0].loot, transform.position + transform.forward * i * 0.6f + Vector3.forward * 2f, Quaternion.identity);
        }

        for (int i = 0; i < legendaries.Count; i++)
        {
            Instantiate(legendaries[i].m_loot[0].loot, transform.position + transform.forward * i * 0.6f + Vector3.forward * 3f, Quaternion.identity);
        }
    }
}
