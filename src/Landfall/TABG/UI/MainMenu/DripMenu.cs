/*
 * Manages the player's cosmetic loadout. It equips, colors and removes gear on every character
 * gear handler and keeps one slot UI per gear type in step. The first handler serves as the
 * reference: after each change its gear indices are saved locally and passed to
 * PlayFabManager.SetDrip. Disabling the menu also sends the drip. Load and OnGotGear restore a
 * loadout from an index array or a drip string.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Landfall.TABG;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripMenu : MonoBehaviour
    {
        public CharacterGearHandler[] characterGearHandlers;

        public DripGearList gearList;

        public DripColorSelection dripColorSelection;

        /// <summary>
        /// Filled on the first EquipItem call from the child slots, including inactive ones, with
        /// one slot per gear type.
        /// </summary>
        private Dictionary<Gear.GearType, DripEquipSlot> DripSlots = new Dictionary<Gear.GearType, DripEquipSlot>();
        
        private DripEquipSlot selectedSlot;

        public void Load(int[] gearIndicies)
        {
            // The array holds pairs of a gear index followed by a color index. For example, [5, 2,
            // 9, -1] equips gear 5 with color 2, then gear 9 with no color.
            for (int i = 0; i < gearIndicies.Length; i += 2)
            {
                // A trailing unpaired value is ignored.
                if (i >= gearIndicies.Length - 1)
                {
                    break;
                }

                // A negative gear index marks an empty pair.
                if (gearIndicies[i] < 0)
                {
                    continue;
                }

                GearDataEntry gear = GearDatabase.Instance.GetDataEntry(gearIndicies[i]);
                if (gear.Equals(null))
                {
                    continue;
                }

                Gear.GearType gearType = gear.m_gear.GearT;
                // If the first handler already has an entry for the torso or head type, the item
                // goes to the armor or helmet slot instead. The order of the pairs therefore
                // decides which piece lands where.
                if (characterGearHandlers[0].GetEquiped().ContainsKey(gear.m_gear.GearT))
                {
                    if (gear.m_gear.GearT == Gear.GearType.TORSO)
                    {
                        gearType = Gear.GearType.ARMOR;
                    }
                    else if (gear.m_gear.GearT == Gear.GearType.HEAD)
                    {
                        gearType = Gear.GearType.HELMET;
                    }
                }

                EquipItem(gear, gearType);

                // The color uses the remapped type, so it applies to the slot the gear went into.
                if (gearIndicies[i + 1] >= 0)
                {
                    Color(gearType, gearIndicies[i + 1]);
                }
            }
        }

        /// <summary>
        /// Accepts null, which only deselects. For a real slot, it rebuilds the gear list for the
        /// slot's type, and in every case it refreshes the color grid.
        /// </summary>
        public void SelectSlot(DripEquipSlot slot)
        {
            if (selectedSlot)
            {
                selectedSlot.Deselect();
            }

            selectedSlot = slot;

            if (slot)
            {
                slot.Select();
                gearList.SpawnGear(slot.GearType);
            }

            dripColorSelection.Check();
        }

        public DripEquipSlot GetSelectedSlot()
        {
            return selectedSlot;
        }

        public void RemoveFromSlot(DripEquipSlot dripEquipSlot)
        {
            foreach (CharacterGearHandler characterGearHandler in characterGearHandlers)
            {
                characterGearHandler.RemoveGear(dripEquipSlot.GearType);
            }
            // Handler 0's indices are saved as the loadout for all handlers.
            int[] gearIndices = characterGearHandlers[0].GetAllGearIndices();
            GearDatabase.Instance.SaveLocalGear(gearIndices);

            dripEquipSlot.Setup(null);
            PlayFabManager.SetDrip(gearIndices);

            dripColorSelection.Check();
        }

        public void EquipItem(GearDataEntry gear, Gear.GearType gearType)
        {
            if (DripSlots.Count == 0)
            {
                // Passing true lets the search also find slots under inactive objects.
                DripEquipSlot[] allDripSlots = GetComponentsInChildren<DripEquipSlot>(true);
                for (int i = 0; i < allDripSlots.Length; i++)
                {
                    RegisterDripSlot(allDripSlots[i]);
                }
            }

            // Throws if no child slot has this type.
            DripSlots[gearType].Setup(gear);

            // Clears this type on every handler before attaching the new gear.
            for (int i = 0; i < characterGearHandlers.Length; i++)
            {
                characterGearHandlers[i].RemoveGear(gearType);
            }

            int[] gearIndices;
            for (int i = 0; i < characterGearHandlers.Length; i++)
            {
                List<Gear> gears = characterGearHandlers[i].AttachGear(gear.m_gear, gearType).ToList();
                gears.ForEach(delegate (Gear g)
                {
                    // Each attached piece takes its handler's layer. The lambda reads i while the
                    // loop is still on it, because ForEach runs immediately.
                    g.gameObject.SetLayerRecursively(characterGearHandlers[i].gameObject.layer, -1);
                });
            }

            gearIndices = characterGearHandlers[0].GetAllGearIndices();
            GearDatabase.Instance.SaveLocalGear(gearIndices);
            PlayFabManager.SetDrip(gearIndices);
        }

        public void RegisterDripSlot(DripEquipSlot dripEquipSlot)
        {
            // The first slot seen for a type is kept; later duplicates are ignored.
            if (!DripSlots.ContainsKey(dripEquipSlot.GearType))
            {
                DripSlots.Add(dripEquipSlot.GearType, dripEquipSlot);
            }
        }

        public void Color(Gear.GearType type, int index)
        {
            for (int i = 0; i < characterGearHandlers.Length; i++)
            {
                // Applies the same color index to this gear type on every handler.
                characterGearHandlers[i].SetMaterialOnGear(type, index);
            }

            int[] gearIndices = characterGearHandlers[0].GetAllGearIndices();
            GearDatabase.Instance.SaveLocalGear(gearIndices);
            PlayFabManager.SetDrip(gearIndices);
        }

        public void ColorSelected(int index)
        {
            // Needs a selected slot; with none, selectedSlot is null and this throws.
            Color(selectedSlot.GearType, index);
        }

        private void OnDisable()
        {
            int[] gearIndices = characterGearHandlers[0].GetAllGearIndices();
            GearDatabase.Instance.SaveLocalGear(gearIndices);
            PlayFabManager.SetDrip(gearIndices);
            // Only here is the drip also sent with SendDrip; other changes save it and call
            // SetDrip.
            PlayFabManager.SendDrip();
        }

        public void OnGotGear(string dripValue)
        {
            int[] gearIndices = PlayFabManager.ConvertFromDripString(dripValue);
            Load(gearIndices);
        }
    }
}
