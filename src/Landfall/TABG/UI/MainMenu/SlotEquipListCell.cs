/*
 * One row in the equip list. Setup keeps the item and shows its name and icon. The highlight
 * follows pointer enter and exit, and a click passes the stored item to the list's EquipItem. The
 * equipList reference is a public field on the cell, not something Setup assigns.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class SlotEquipListCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public SlotEquipList equipList;
        public Image selectedImage;
        public TextMeshProUGUI nameText;
        public Image iconImage;
        private DatabaseEntry item;

        public void Setup(DatabaseEntry item)
        {
            this.item = item;

            // The item is dereferenced directly here, so Setup needs a non-null item.
            this.nameText.text = item.displayName;
            this.iconImage.sprite = item.icon;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this.selectedImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.selectedImage.enabled = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            this.equipList.EquipItem(this.item);
        }
    }
}
