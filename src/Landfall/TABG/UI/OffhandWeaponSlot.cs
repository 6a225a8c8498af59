/*
 * Shows and edits the first sub-slot of the player's WeaponSlot03 as the third weapon slot.
 * Configure must run first because it fetches the inventory slot that every other member reads.
 * The slot accepts only one-handed weapons and reports a quantity of 1. After each equip change it
 * assigns the current weapon to itself.
 */
using Landfall.TABG;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class OffhandWeaponSlot : Slot
    {
        public void Configure()
        {
            // The inventory slot is fetched again on every redraw.
            this.inventorySlot = Player.localPlayer.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot03);
            this.isEmpty = this.inventorySlot.IsEmpty;
            if (this.isEmpty)
            {
                this.m_header.text = "EMPTY";
                ammoText01.text = "";
                m_icon.enabled = false;
            }
            else
            {
                this.m_icon.sprite = this.inventorySlot.Slot01.WeaponInSlot.icon;
                this.m_icon.enabled = true;
                this.m_header.text = this.inventorySlot.Slot01.WeaponInSlot.itemName;

                if (inventorySlot.Slot01.WeaponInSlot.Gun)
                {
                    // Shows the rounds in the sub-slot over the gun's magazine size, for example
                    // "12 / 30". Pickups without a Gun show no text.
                    ammoText01.text = this.inventorySlot.Slot01.ammo + " / " + this.inventorySlot.Slot01.WeaponInSlot.Gun.bulletsInMag;
                }
                else
                {
                    ammoText01.text = "";
                }
            }

            // Attachment slots are configured whether or not a weapon is present.
            for (int i = 0; i < attatchmentSlots.Length; i++)
            {
                attatchmentSlots[i].Configure();
            }
        }

        public override bool CanPlace(Pickup p)
        {
            return p.weaponType == Pickup.WeaponType.Weapon && p.OneHanded;
        }

        public override Pickup GetItemInSlot()
        {
            return this.inventorySlot.Slot01.WeaponInSlot;
        }

        public override string GetSlotTooltip()
        {
            return "WEAPON SLOT";
        }

        public override void OnSelection()
        {
            this.m_selectionImage.enabled = true;
        }

        public override void OnDelection()
        {
            this.m_selectionImage.enabled = false;
        }

        public override Inventory.Stack Remove(int quantity, bool fromSlotLogic = true)
        {
            Pickup weaponInSlot = this.inventorySlot.Slot01.WeaponInSlot;
            // The sub-slot is cleared before returning, so the caller now holds the weapon.
            this.inventorySlot.Slot01.EquipWeapon(null);
            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
            return new Inventory.Stack(weaponInSlot, 1);
        }

        public override Inventory.Stack Place(Inventory.Stack item)
        {
            // The earlier content is returned as displaced. If the slot was empty, that stack has
            // a null Pickup, which DragDrop treats as nothing displaced.
            Inventory.Stack result = this.Remove(1, true);
            this.inventorySlot.Slot01.EquipWeapon(item.Pickup);
            Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
            return result;
        }

        /// <summary>
        /// The drag code uses these when the weapon itself rejects the dragged item.
        /// </summary>
        public AttatchmentSlot[] GetAttatchmentSlots()
        {
            return this.attatchmentSlots;
        }

		public override GameObject[] GetTooltipComponents()
		{
			List<GameObject> items = new List<GameObject>();
			items.Add(WeaponNameTooltip);
			items.Add(WeaponIconTooltip);

			Gun gun = GetItemInSlot().Gun;

			if (gun && gun.m_ammoType)
			{
				items.Add(WeaponAmmoTooltip);
			}

			return items.ToArray();
		}

		public override int GetQuanitityInSlot()
		{
			return 1;
		}

		[SerializeField]
        private TextMeshProUGUI m_header;

        [SerializeField]
        private TextMeshProUGUI ammoText01;

        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private AttatchmentSlot[] attatchmentSlots;

        [SerializeField]
        private GameObject WeaponNameTooltip;

        [SerializeField]
        private GameObject WeaponIconTooltip;

        [SerializeField]
        private GameObject WeaponAmmoTooltip;

        /// <summary>
        /// Not serialized; only Configure sets it.
        /// </summary>
        [NonSerialized]
        public Inventory.WeaponSlot inventorySlot;
    }
}
