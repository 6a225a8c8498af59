/*
 * UI for one inventory weapon slot, which holds two halves. Configure redraws it from the
 * inventory. When either half holds a one-handed weapon, both WeaponSubSlot children show their
 * halves and the second header and ammo line are filled. Otherwise the large icon shows the first
 * half's weapon and the sub-slots are hidden. Remove, Place, GetItemInSlot and the tooltips act
 * only on the first half. After each change, the player's current weapon is reassigned to itself.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Landfall.TABG;
using Stack = Inventory.Stack;

namespace Landfall.TABG.UI
{
    public class WeaponSlot : Slot
    {
        [SerializeField]
        private TextMeshProUGUI m_header;
        [SerializeField]
        private TextMeshProUGUI m_header02;

        [SerializeField]
        private TextMeshProUGUI ammoText01;
        [SerializeField]
        private TextMeshProUGUI ammoText02;

        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private WeaponSubSlot subSlot01;
        [SerializeField]
        private WeaponSubSlot subSlot02;

        [SerializeField]
        private AttatchmentSlot[] attatchmentSlots;

        /// <summary>
        /// Set by Configure; the other methods read it and rely on Configure having run first.
        /// </summary>
        [System.NonSerialized]
        public Inventory.WeaponSlot inventorySlot;

        [SerializeField]
        private GameObject WeaponNameTooltip;
        [SerializeField]
        private GameObject WeaponIconTooltip;
        [SerializeField]
        private GameObject WeaponAmmoTooltip;

        public override void OnSelection()
        {
            m_selectionImage.enabled = true;
        }

        public override void OnDelection()
        {
            m_selectionImage.enabled = false;
        }

        public void Configure(Inventory.WeaponSlot slot)
        {
            inventorySlot = slot;
            // An empty slot clears both headers and ammo lines, hides the icon and turns off both
            // sub-slots.
            isEmpty = slot.IsEmpty;
            if(isEmpty)
            {
                    m_header.text = "EMPTY";
                    m_header02.text = "";

                    ammoText01.text = "";
                    ammoText02.text = "";

                    subSlot01.TurnOffSubslot();
                    subSlot02.TurnOffSubslot();
                    m_icon.enabled = false;
            }
            else
            {
                // && binds tighter than ||, so this is true when either half holds a one-handed
                // weapon.
                if(slot.Slot01.WeaponInSlot && slot.Slot01.WeaponInSlot.OneHanded || slot.Slot02.WeaponInSlot && slot.Slot02.WeaponInSlot.OneHanded)
                {
                    m_icon.enabled = false;

                    subSlot01.SetWeaponSlot(slot.Slot01);
                    subSlot02.SetWeaponSlot(slot.Slot02);

                    if(slot.Slot02.WeaponInSlot)
                    {
                        m_header02.text = slot.Slot02.WeaponInSlot.itemName;
                        if(slot.Slot02.WeaponInSlot.Gun)
                        {
                            // Ammo reads as ammo in the half over bulletsInMag, e.g. 12 and 30
                            // give "12 / 30". Non-gun weapons leave it blank.
                            ammoText02.text = slot.Slot02.ammo.ToString() + " / " + slot.Slot02.WeaponInSlot.Gun.bulletsInMag.ToString();
                        }
                        else
                        {
                            ammoText02.text = "";
                        }

                    }
                    else
                    {
                        m_header02.text = "";
                        ammoText02.text = "";
                    }
                }
                else
                {
                    // When neither half is one-handed, the first half's weapon icon fills the
                    // large icon and the sub-slots are hidden.
                    m_icon.sprite = slot.Slot01.WeaponInSlot.icon;
                    m_icon.enabled = true;
                    subSlot01.TurnOffSubslot();
                    subSlot02.TurnOffSubslot();
                }
                // The first header and ammo line are filled in both layouts, split or single icon.
                if(slot.Slot01.WeaponInSlot)
                {
                    m_header.text = slot.Slot01.WeaponInSlot.itemName;

                    if (slot.Slot01.WeaponInSlot.Gun)
                    {
                        ammoText01.text = slot.Slot01.ammo.ToString() + " / " + slot.Slot01.WeaponInSlot.Gun.bulletsInMag.ToString();
                    }
                    else
                    {
                        ammoText01.text = "";
                    }
                }
                else
                {
                    m_header.text = "";
                    ammoText01.text = "";
                }
            }

            // Attachment slots are refreshed on every Configure, whether the slot is empty or not.
            for(int j = 0; j < attatchmentSlots.Length; j++)
            {
                attatchmentSlots[j].Configure();
            }
        }

        public AttatchmentSlot[] GetAttatchmentSlots()
        {
            return attatchmentSlots;
        }

        public override string GetSlotTooltip()
        {
            return "WEAPON SLOT";
        }

        public override GameObject[] GetTooltipComponents()
        {
            List<GameObject> returnObjects = new List<GameObject>();
            returnObjects.Add(WeaponNameTooltip);
            returnObjects.Add(WeaponIconTooltip);
            // GetItemInSlot gives the first half's weapon; the ammo tooltip is added only for a
            // gun with an ammo type.
            var gun = GetItemInSlot().Gun;
            if(gun && gun.m_ammoType)
            {
                returnObjects.Add(WeaponAmmoTooltip);
            }
            return returnObjects.ToArray();
        }

        public override Pickup GetItemInSlot()
        {
            return inventorySlot.Slot01.WeaponInSlot;
        }

        public override bool CanPlace(Pickup p)
        {
            // Accepts any pickup whose weapon type is Weapon, one-handed or not.
            return p.weaponType == Pickup.WeaponType.Weapon;
        }

        /// <summary>
        /// Ignores quantity and returns a stack of one holding the first half's weapon, which is
        /// null when that half was empty.
        /// </summary>
        public override Stack Remove(int quantity, bool fromSlotLogic = true)
        {
            Pickup returnPickup = inventorySlot.Slot01.WeaponInSlot;
            inventorySlot.Slot01.EquipWeapon(null);
            // Assigns the handler's current weapon to itself after the slot changes; as a property
            // set, this reruns whatever its setter does.
            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
            return new Stack(returnPickup, 1);
        }

        public override Stack Place(Stack item)
        {
            // The old first-half weapon is removed first and returned, so the caller receives what
            // was displaced.
            Stack s = Remove(1);
            inventorySlot.Slot01.EquipWeapon(item.Pickup);
            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
            return s;
        }

        public override int GetQuanitityInSlot()
        {
            return 1;
        }
    }
}
