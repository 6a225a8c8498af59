/*
 * Inventory UI slot for one attachment position (muzzle, scope or utility) on a linked weapon
 * slot. Configure resolves the inventory weapon slot from the linked UI slot and sets the icons.
 * GetItemInSlot, Remove and Place all read that cached slot, so Configure has to run first.
 * CanPlace filters which pickups fit, and after an attachment change the current weapon is
 * assigned back to itself.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class AttatchmentSlot : Slot
    {
        public Image emptyIcon;
        public Image icon;

        public Slot weaponSlot;

        Inventory.WeaponSlot invWpSlot;


        [SerializeField] GameObject ItemNameTooltip;
        [SerializeField] GameObject ItemIconTooltip;

        public string slotName;

        public AttatchmentType attatchmentType;

        public void Configure()
        {
            // Cleared first, so it stays null when weaponSlot is neither a WeaponSlot nor an
            // OffhandWeaponSlot.
            invWpSlot = null;
            if (weaponSlot is WeaponSlot wSlot)
            {
                invWpSlot = wSlot.inventorySlot;
            }
            else if (weaponSlot is OffhandWeaponSlot oSlot)
            {
                invWpSlot = oSlot.inventorySlot;
            }

            Pickup p = GetItemInSlot();

            // The empty state drives which of the two icons is shown.
            isEmpty = p == null;

            icon.enabled = !isEmpty;
            emptyIcon.enabled = isEmpty;

            if (!isEmpty)
            {
                icon.sprite = p.icon;
            }
              
        }
        public override string GetSlotTooltip()
        {
            return slotName;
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
        /// Any attachment type outside these three gives null.
        /// </summary>
        public override Pickup GetItemInSlot()
        {
            switch (attatchmentType)
            {
                case AttatchmentType.Muzzle: return invWpSlot.MuzzleAttatchment;
                case AttatchmentType.Scope:  return invWpSlot.ScopeAttatchment;
                case AttatchmentType.Utlity: return invWpSlot.UtlityAttatchment;
            }

            return null;
        }

        public override GameObject[] GetTooltipComponents()
        {
            List<GameObject> tt = new List<GameObject>();
            tt.Add(ItemNameTooltip);
            tt.Add(ItemIconTooltip);
            return tt.ToArray();
        }
        /// <summary>
        /// Barrel attachments fit the muzzle slot and laser sights the utility slot; any other
        /// attachment slot counts as a scope. Pickups that are not attachments, or that lack a
        /// WeaponAttatchment component, never fit.
        /// </summary>
        public override bool CanPlace(Pickup p)
        {
            if (p.weaponType == Pickup.WeaponType.WeaponAttatchment)
            {
                var att = p.GetComponent<WeaponAttatchment>();
                if (att)
                {
                    switch (att.m_attatchSlot)
                    {
                        case TABGWeapon.AttatchSlot.BarrelAttatchment: return attatchmentType == AttatchmentType.Muzzle;
                        case TABGWeapon.AttatchSlot.LaserSight: return attatchmentType == AttatchmentType.Utlity;
                        default: return attatchmentType == AttatchmentType.Scope;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// The quantity is ignored and the whole attachment comes off. The current weapon is
        /// reassigned only when the call does not come from the slot logic.
        /// </summary>
        public override Inventory.Stack Remove(int quanitity, bool fromSlotLogic = true)
        {
            Inventory.Stack stack = invWpSlot.RemoveAttatchment(attatchmentType);
            if (!fromSlotLogic)
            {
                Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;    
            }
            return stack;
        }
        /// <summary>
        /// Swaps attachments: the old one is removed before the new one is added and is returned to
        /// the caller.
        /// </summary>
        public override Inventory.Stack Place(Inventory.Stack item)
        {
            Inventory.Stack oldStack = invWpSlot.RemoveAttatchment(attatchmentType);

            invWpSlot.AddAttatchment(item, attatchmentType);
            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
            
            return oldStack;
        }
        /// <summary>
        /// Moves the attachment into the backpack and puts it back on the weapon if the backpack
        /// refuses it. An empty slot yields no pickup and skips the backpack step, and the UI is
        /// redrawn either way.
        /// </summary>
        public override void RightClick()
        {

            Inventory.Stack stack = Remove(1);
            if (stack.Pickup && !Player.localPlayer.m_inventory.PickupToBackpack(stack.Pickup, stack.Quantity))
            {
                Place(stack);
            }

            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;

            InventoryUI.Redraw();
        }

        /// <summary>
        /// An attachment slot holds one item at most, so it reports 1 even when empty.
        /// </summary>
        public override int GetQuanitityInSlot()
        {
            return 1;
        }
    }
}
