/*
 * UI for one half of an inventory weapon slot. SetWeaponSlot binds it to an inventory sub-slot and
 * shows that half's icon. wp links back to the parent WeaponSlot for the pair's inventory data and
 * attachment slots. Place handles swaps: a two-handed item clears both halves and drops their
 * pickups. A one-handed item placed onto an occupied first half, while the second half is empty,
 * moves the displaced weapon into the second half.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stack = Inventory.Stack;

namespace Landfall.TABG.UI
{
    public class WeaponSubSlot : Slot
    {
        /// <summary>
        /// Parent slot; Place and GetAttatchmentSlots read through it, so it must be assigned.
        /// </summary>
        public WeaponSlot wp;

        [SerializeField]
        private GameObject WeaponNameTooltip;
        [SerializeField]
        private GameObject WeaponIconTooltip;
        [SerializeField]
        private GameObject WeaponAmmoTooltip;

        public Image icon;

        /// <summary>
        /// Null until SetWeaponSlot; Remove checks for this and returns an empty stack.
        /// </summary>
        private Inventory.WeaponSlot.SubWeaponSlot weaponSlot;

        public override bool CanPlace(Pickup p)
        {
            return p.weaponType == Pickup.WeaponType.Weapon;
        }

        public override Pickup GetItemInSlot()
        {
            return weaponSlot.WeaponInSlot;
        }

        public override string GetSlotTooltip()
        {
            return "ONE HANDED";
        }

        public override void OnSelection()
        {
            m_selectionImage.enabled = true;
        }

        public override void OnDelection()
        {
            m_selectionImage.enabled = false;
        }

        /// <summary>
        /// With fromSlotLogic false, the weapon handler is not refreshed here; Place passes false
        /// and refreshes once at its end.
        /// </summary>
        public override Stack Remove(int quanitity, bool fromSlotLogic = true)
        {
            if (weaponSlot != null)
            {
                Pickup returnValue = weaponSlot.WeaponInSlot;
                weaponSlot.EquipWeapon(null);
                if(fromSlotLogic)
                {
                    Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
                }
                return new Stack(returnValue, 1); 
            }

            return new Stack(null, 0);
        }

        public override Stack Place(Stack item)
        {
            // Read before Remove, so it reflects the second half as it was before this placement.
            bool secondHalfFilled = wp.inventorySlot.Slot02.WeaponInSlot != null;
            Stack removed = Remove(1,false);

            if(item.Pickup)
            {
                // A two-handed item empties both halves and drops each removed pickup from the
                // player's inventory.
                if(!item.Pickup.OneHanded)
                {
                    Pickup[] pickups = wp.inventorySlot.RemoveAll();
                    for (int i = 0; i < pickups.Length; i++)
                    {
                        Player.localPlayer.m_inventory.DropItem(new Stack(pickups[i], 1));
                    }

                }

                // Swap case. For example, the first half holds a pistol, the second is empty, and
                // a one-handed knife is placed. The knife goes to the first half, the pistol to
                // the second, and an empty stack is returned.
                if(wp.inventorySlot.Slot01 == weaponSlot && wp.inventorySlot.Slot02.WeaponInSlot == null)
                {
                    if(removed.Pickup != null && item.Pickup.OneHanded && !secondHalfFilled)
                    {
                        weaponSlot.EquipWeapon(item.Pickup);
                        wp.inventorySlot.Slot02.EquipWeapon(removed.Pickup);
                        removed = new Stack(null, 0);
                    }
                    else if(removed.Pickup != null && item.Pickup.OneHanded && secondHalfFilled)
                    {
                        weaponSlot.EquipWeapon(item.Pickup);
                        wp.inventorySlot.Slot02.EquipWeapon(removed.Pickup);
                    }
                }
                
                // Covers the remaining cases, such as a two-handed item or placing into the second
                // half.
                if(weaponSlot.WeaponInSlot != item.Pickup)
                {
                    weaponSlot.EquipWeapon(item.Pickup);
                }
            }

            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;


            // The displaced weapon, or an empty stack when it was moved into the other half.
            return removed;
        }

        public void SetWeaponSlot(Inventory.WeaponSlot.SubWeaponSlot slot)
        {
            weaponSlot = slot;
            gameObject.SetActive(true);
            // An empty sub-slot stays active but hides its icon and marks itself empty.
            if(slot.WeaponInSlot == null)
            {
                isEmpty = true;
                icon.enabled = false;
            }
            else
            {
                isEmpty = false;
                icon.enabled = true;
                icon.sprite = slot.WeaponInSlot.icon;
            }
        }

        public AttatchmentSlot[] GetAttatchmentSlots()
        {
            return wp.GetAttatchmentSlots();
        }

        public void TurnOffSubslot()
        {
            gameObject.SetActive(false);
        }

        public override GameObject[] GetTooltipComponents()
        {
            List<GameObject> returnObjects = new List<GameObject>();
            returnObjects.Add(WeaponNameTooltip);
            returnObjects.Add(WeaponIconTooltip);
            // GetItemInSlot is this half's weapon; the ammo tooltip is added only for a gun with
            // an ammo type.
            var gun = GetItemInSlot().Gun;
            if (gun && gun.m_ammoType)
            {
                returnObjects.Add(WeaponAmmoTooltip);
            }
            return returnObjects.ToArray();
        }

        public override int GetQuanitityInSlot()
        {
            return 1;
        }
    }
}
