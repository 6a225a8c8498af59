/*
 * A button in the drip gear list. Setup stores a gear entry, its slot type and its display name,
 * which Filter searches. Clicking equips that gear into the stored slot type through the scene's
 * DripMenu, and hovering lights up the selection images.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripGearListButton : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Image[] selectionImages;

        public Image icon;

        public TextMeshProUGUI gearName;

        public string itemName;

        private GearDataEntry gear;
        
        private Gear.GearType gearType;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Searches the scene on every click and uses the first DripMenu it finds.
            FindObjectOfType<DripMenu>().EquipItem(gear, gearType);
            RuntimeManager.PlayOneShot("{3aab356b-65f5-452a-85dd-134e04318d33}");
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            RuntimeManager.PlayOneShot("{f2d2a6af-3aa0-4901-8315-1e60baab7e13}");

            for (int i = 0; i < selectionImages.Length; i++)
            {
                selectionImages[i].enabled = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            for (int i = 0; i < selectionImages.Length; i++)
            {
                selectionImages[i].enabled = false;
            }
        }

        public DripGearListButton Setup(GearDataEntry gearData, Gear.GearType gearType)
        {
            this.gearType = gearType;

            this.gear = gearData;

            icon.sprite = gearData.m_icon;

            string name = gearData.m_gear.DisplayName;
            gearName.text = name;

            // Stored separately so DripGearList can filter by it.
            this.itemName = name;

            // Activates the spawned button and returns it, so the caller can add it to its list in
            // one step.
            gameObject.SetActive(true);
            return this;
        }
    }
}
