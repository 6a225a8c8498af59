/*
 * One entry in the list of items on the ground near the player, holding the stack it was set up
 * with. It never accepts drops, and anything placed on it goes into the backpack or is dropped
 * into the world. Taking from it lowers the world pickup's own quantity and destroys the pickup
 * and this entry when none remain.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public class NearbyItem : Slot
	{
		public override bool CanPlace(Pickup p)
		{
			return false;
		}

		public override Pickup GetItemInSlot()
		{
			return this.stack.Pickup;
		}

		public override int GetQuanitityInSlot()
		{
			return this.stack.Quantity;
		}

		public override string GetSlotTooltip()
		{
			return "GONE";
		}

		public override void OnDelection()
		{
		}

		public override void OnSelection()
		{
		}

		public override Inventory.Stack Place(Inventory.Stack item)
		{
			if (!Player.localPlayer.m_inventory.PickupToBackpack(item.Pickup, item.Quantity))
			{
				Player.localPlayer.m_inventory.DropItem(item);
			}
			return default(Inventory.Stack);
		}

		public override Inventory.Stack Remove(int quantity, bool fromSlotLogic = true)
		{
			// The clamp means asking for 0 still takes one. Taking 20 of 30 leaves 10 and returns
			// 20 on the loot database's pickup for that item index, not on the world object.
			quantity = Mathf.Clamp(quantity, 1, this.stack.Pickup.m_quanitity);
			this.stack.Pickup.m_quanitity -= quantity;
			this.stack.Quantity = this.stack.Pickup.m_quanitity;
			Pickup pickup = LootDatabase.Instance.GetDataEntry(this.stack.Pickup.m_itemIndex).pickup;
			this.countText.text = ((this.stack.Quantity == 1) ? "" : (this.stack.Quantity + "x"));
			if (this.stack.Pickup.m_quanitity <= 0)
			{
				// The returned stack refers to the database pickup, so it outlives these destroyed
				// objects.
				UnityEngine.Object.Destroy(this.stack.Pickup.gameObject);
				UnityEngine.Object.Destroy(base.gameObject);
			}
			return new Inventory.Stack(pickup, quantity);
		}

		public void Setup(Inventory.Stack item)
		{
			this.stack = item;
			this.isEmpty = false;
			this.image.sprite = item.Pickup.icon;
			this.countText.text = ((item.Quantity == 1) ? "" : (item.Quantity + "x"));
			this.RarityImage.color = GetItemBGColor(item.Pickup);
		}

		public override GameObject[] GetTooltipComponents()
		{
			List<GameObject> items = new List<GameObject>();
			items.Add(ItemNameTooltip);
			items.Add(ItemIconTooltip);

			var item = GetItemInSlot();
            Gun gun = item.Gun;

			if (gun && gun.m_ammoType)
			{
				items.Add(WeaponAmmoTooltip);
			}

            if (item.GetComponent<BlessingPickup>())
            {
				items.Add(BlessingDescriptionTooltip);
            }
            return items.ToArray();
		}

		/// <summary>
		/// Requests a full pickup of this item through the interaction handler.
		/// </summary>
		public override void RightClick()
		{
			Player.localPlayer.m_interactionHandler.PickUp(GetItemInSlot(), false, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
		}

		/// <summary>
		/// Marks the entry as empty so it cannot start a drag, and fades the icon almost
		/// completely.
		/// </summary>
		public void SetEmpty()
		{
			this.isEmpty = true;
			this.image.color = new Color(1f, 1f, 1f, 0.025f);
			this.countText.text = "";
		}

		public Image image;

		public Image RarityImage;

		public TextMeshProUGUI countText;

		[SerializeField]
		private GameObject ItemNameTooltip;

		[SerializeField]
		private GameObject ItemIconTooltip;

		[SerializeField]
		private GameObject WeaponAmmoTooltip;

		[SerializeField]
		private GameObject BlessingDescriptionTooltip;

		private Inventory.Stack stack;
	}
}
