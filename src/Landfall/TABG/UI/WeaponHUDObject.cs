/*
 * Draws one weapon slot in the HUD. A one-handed weapon in the first slot gets a small icon, shown
 * beside the second slot's icon when that slot holds a weapon. A two-handed weapon gets the big
 * icon. Every child Image is then drawn opaque when the slot is selected and at 25% opacity
 * otherwise. Slot01 must hold a weapon.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class WeaponHUDObject : MonoBehaviour
    {
        public Image BigWeaponIcon;

        public Image SmallWeaponIcon01;

        public Image SmallWeaponIcon02;

        public Image AloneSmallWeaponIcon;

        public GameObject Setup(Inventory.WeaponSlot slot, bool selected)
        {
            base.gameObject.SetActive(true);
            if (slot.Slot01.WeaponInSlot.OneHanded)
            {
                // Unity's object-to-bool conversion treats a missing or destroyed weapon as an
                // empty slot.
                if ((bool) slot.Slot02.WeaponInSlot)
                {
                    this.SmallWeaponIcon01.enabled = true;
                    this.SmallWeaponIcon01.sprite = slot.Slot01.WeaponInSlot.icon;

                    this.SmallWeaponIcon02.enabled = true;
                    this.SmallWeaponIcon02.sprite = slot.Slot02.WeaponInSlot.icon;
                }
                else
                {
                    this.AloneSmallWeaponIcon.enabled = true;
                    this.AloneSmallWeaponIcon.sprite = slot.Slot01.WeaponInSlot.icon;
                }
            }
            else
            {
                this.BigWeaponIcon.enabled = true;
                this.BigWeaponIcon.sprite = slot.Slot01.WeaponInSlot.icon;
            }

            GetComponentsInChildren<Image>().ToList().ForEach(delegate (Image img)
            {
                // The selected slot gets full white; an unselected one keeps white but with alpha
                // 0.25.
                img.color = (selected ? Color.white : new Color(1f, 1f, 1f, 0.25f));
            });
            return base.gameObject;
        }
    }
}
