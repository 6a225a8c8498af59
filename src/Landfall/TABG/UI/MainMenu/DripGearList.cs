/*
 * Lists the player's owned gear for the selected slot type as buttons and filters them with a name
 * search. SpawnGear rebuilds the list whenever DripMenu selects a slot, while Filter only toggles
 * the visibility of the existing buttons.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripGearList : MonoBehaviour
    {
        public GameObject gearEntryPrefab;

        public TMP_InputField searchField;
        
        private System.Collections.Generic.List<DripGearListButton> spawnedObjects = new System.Collections.Generic.List<DripGearListButton>();

        public void Filter(string filter)
        {
            // Matching is case-insensitive because both sides are lowercased, so "hat" matches
            // "Top Hat". A filter made only of spaces shows everything.
            filter = filter.ToLower();

            bool showAll = string.IsNullOrEmpty(filter) || string.IsNullOrWhiteSpace(filter);

            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                bool show = showAll || (spawnedObjects[i].itemName.ToLower().Contains(filter));
                spawnedObjects[i].gameObject.SetActive(show);
            }
        }

        public void SpawnGear(Gear.GearType gearType)
        {
            // Clears the search without firing its change callback, so the new list starts
            // unfiltered.
            searchField.SetTextWithoutNotify("");

            Gear.GearType debugCheck = gearType;
            // Helmets and armor are looked up as head and torso items. The buttons keep the
            // original type, so equipping still targets the helmet or armor slot.
            if (gearType == Gear.GearType.HELMET)
            {
                debugCheck = Gear.GearType.HEAD;
            }
            else if (gearType == Gear.GearType.ARMOR)
            {
                debugCheck = Gear.GearType.TORSO;
            }

            System.Collections.Generic.List<GearDataEntry> gears = PlayFabManager.GetPlayerOwnedItems(debugCheck);

            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                // Old buttons are destroyed and the list emptied before respawning, so the list
                // never mixes types.
                Destroy(spawnedObjects[i].gameObject);
            }
            spawnedObjects.Clear();

            for (int i = 0; i < gears.Count; i++)
            {
                DripGearListButton tempGear = Instantiate(gearEntryPrefab, transform).GetComponent<DripGearListButton>();
                spawnedObjects.Add(tempGear.Setup(gears[i], gearType));
            }
        }
    }
}
