/*
 * Picks one loot preset at random and applies it to the active loot set. Loot tags under the team
 * parent, if it is active, or else the solo parent, get the high, medium, low or attach preset by
 * their parent's name and then decide their loot. Every sibling under the same parent then copies
 * that loot by index.
 */
using Landfall.Network;
using UnityEngine;

[System.Serializable]
public class BrawlLootPreset {
    public LootPreset highLoots;
    public LootPreset medLoots;
    public LootPreset lowLoots;
    public LootPreset attachLoot;
    /// <summary>
    /// Chance from 0 to 1 that a pick of this preset is thrown away and redrawn.
    /// </summary>
    public float redoChance;
}

public class BrawlLootSelector : MonoBehaviour
{
    public Transform teamLootParent;
    public Transform soloLootParent;
    public BrawlLootPreset[] lootPresets;
    public LootPreset[] selectedLootPool;

    public void Init() {
        int r = Random.Range(0, lootPresets.Length);

        // A rejected pick recurses until a preset passes; with redoChance 0.25 a drawn preset is
        // kept about three times in four.
        if (lootPresets[r].redoChance > Random.value) {
            Init();
            return;
        }

        Transform target = teamLootParent.gameObject.activeInHierarchy ? teamLootParent : soloLootParent;
        Transform copyTarget = target.parent;
        LootTAG[] lootTag = target.GetComponentsInChildren<LootTAG>();

        for (int i = 0; i < lootTag.Length; i++)
        {
            if (lootTag[i] == null) continue;

            // Tags whose parent name matches none of the four names keep their existing preset.
            if (lootTag[i].transform.parent.name == "High") {
                lootTag[i].lootPreset = lootPresets[r].highLoots;
            }

            if (lootTag[i].transform.parent.name == "Med") {
                lootTag[i].lootPreset = lootPresets[r].medLoots;
            }

            if (lootTag[i].transform.parent.name == "Low") {
                lootTag[i].lootPreset = lootPresets[r].lowLoots;
            }

            if (lootTag[i].transform.parent.name == "Attach") {
                lootTag[i].lootPreset = lootPresets[r].attachLoot;
            }

            lootTag[i].DecideYou();

        }

        // Each sibling copy gets the same loot, matched by index, so every copy needs the same tag
        // order; tags past the shorter list are skipped.
        for (int c = 0; c < copyTarget.childCount; c++)
        {
            LootTAG[] copyLootTag = copyTarget.GetChild(c).gameObject.GetComponentsInChildren<LootTAG>();
            for (int i = 0; i < Mathf.Min(copyLootTag.Length, lootTag.Length); i++)
            {
                if (copyLootTag[i] == null) continue;
                if (lootTag[i] == null) continue;
                if (lootTag[i].lootPreset != null) {
                    copyLootTag[i].lootPreset = lootTag[i].lootPreset;
                    copyLootTag[i].GiveDecidedLoot(lootTag[i].GetLoot());
                }
            }
        }


    }

}
