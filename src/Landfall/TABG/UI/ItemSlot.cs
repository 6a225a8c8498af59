/*
 * A backpack slot bound by slotIndex to one entry of the local player's inventory. Configure draws
 * that entry and caches whether it is empty. The getters, Remove and Place work on the inventory
 * entry directly, so the drawing only catches up on the next redraw. Right-click either moves an
 * attachment onto the current weapon or uses a healing item.
 */
using Landfall.TABG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Landfall.TABG.UI
{
	public class ItemSlot : Slot
	{
		public override string GetSlotTooltip()
		{
			return "Item Slot";
		}

		public override void OnSelection()
		{
			this.m_selectionImage.enabled = true;
		}

		public override void OnDelection()
		{
			this.m_selectionImage.enabled = false;
		}

		public void Configure(Inventory.ItemSlot itemSlot)
		{
			// An entry with no item prefab counts as empty. The background colour is set before
			// this check, so empty slots get the default colour.
			isEmpty = itemSlot.itemPrefab == null;
			this.itemIcon.enabled = !isEmpty;
			this.quantity.enabled = !isEmpty;
			this.RarityImage.color = GetItemBGColor(itemSlot.itemPrefab);

			this.notUsedImage.enabled = false;

			if (!isEmpty)
			{
				bool isStackable = InventoryUtility.IsStackable(itemSlot.itemPrefab);
				this.itemIcon.sprite = itemSlot.itemPrefab.icon;
				// Only stackable items show a count, for example "30x".
				this.quantity.text = isStackable ? (itemSlot.quantity + "x") : "";
				// if item is ammo and we arent using it, then mark as "not used"
				if (itemSlot.itemPrefab.weaponType == Pickup.WeaponType.Ammo)
				{
                    // Ammo that the player is not using gets the not-used marker and a fixed
                    // background colour; the marker also adds the not-used tooltip.
                    notUsedImage.enabled = !Player.localPlayer.m_inventory.IsUsingAmmoType(itemSlot.itemPrefab.m_itemIndex);
					if (notUsedImage.enabled)
					{
						RarityImage.color = new Color(0.3962264f, 0.1470025f, 0.1401744f, 1f);
					}
                }
			}
		}

		public override GameObject[] GetTooltipComponents()
		{
			List<GameObject> items = new List<GameObject>();
			items.Add(ItemNameTooltip);
			items.Add(ItemIconTooltip);

			if (GetItemInSlot().GetComponent<BlessingPickup>())
			{
				items.Add(BlessingDescriptionTooltip);
			}

			if (notUsedImage.enabled)
			{
				items.Add(NotUsedTooltip);
			}
			return items.ToArray();
		}

		public override Pickup GetItemInSlot()
		{
			return Player.localPlayer.m_inventory.ItemSlots[this.slotIndex].itemPrefab;
		}

		public override int GetQuanitityInSlot()
		{
			return Player.localPlayer.m_inventory.ItemSlots[this.slotIndex].quantity;
		}

		public override void OnBeginDrag()
		{
			base.OnBeginDrag();
			Color color = this.itemIcon.color;
			color.a = 0.25f;
			this.itemIcon.color = color;
		}

		public override void OnEndDrag()
		{
			base.OnEndDrag();
			Color color = this.itemIcon.color;
			color.a = 1f;
			this.itemIcon.color = color;
		}

		/// <summary>
		/// Accepts anything that is not a weapon.
		/// </summary>
		public override bool CanPlace(Pickup p)
		{
			return p.weaponType != Pickup.WeaponType.Weapon;
		}

		public override Inventory.Stack Remove(int quantity, bool fromSlotLogic = true)
		{
			return Player.localPlayer.m_inventory.RemoveItemFromSlot(slotIndex, quantity);
		}

		/// <summary>
		/// A stackable item with the same item index is merged into the existing count, and nothing
		/// is returned. Otherwise the whole current content is taken out and returned as displaced,
		/// and the new stack is written in.
		/// </summary>
		public override Inventory.Stack Place(Inventory.Stack item)
		{
			Pickup itemInSlot = this.GetItemInSlot();
			if (itemInSlot && item.Pickup.m_itemIndex == itemInSlot.m_itemIndex && InventoryUtility.IsStackable(item.Pickup))
			{
				Player.localPlayer.m_inventory.AddQuantity(this.slotIndex, item.Quantity);
				return default(Inventory.Stack);
			}
			Inventory.Stack result = Player.localPlayer.m_inventory.RemoveItemFromSlot(slotIndex, this.GetQuanitityInSlot());
			Player.localPlayer.m_inventory.PlaceItemIntoSlot(slotIndex, item);
			return result;
		}

		public override void RightClick()
		{
			Player localPlayer = Player.localPlayer;
			Pickup itemInSlot = this.GetItemInSlot();
			if (itemInSlot == null)
			{
				return;
			}
			if (itemInSlot.weaponType == Pickup.WeaponType.WeaponAttatchment)
			{
				// One attachment is taken out first. If the current weapon cannot take it, Place
				// puts it back.
				Inventory.Stack stack = this.Remove(1, true);
				Pickup pickup = stack.Pickup;
				Inventory.WeaponSlot weaponSlot = Player.localPlayer.m_inventory.GetWeaponSlot(localPlayer.m_weaponHandler.CurrentWeapon);
				// Needs a current weapon slot with a weapon in either sub-slot and room for this
				// attachment.
				if (weaponSlot != null && (weaponSlot.Slot01.WeaponInSlot != null || weaponSlot.Slot02.WeaponInSlot != null) && weaponSlot.HasSpaceForAttatchment(pickup))
				{
					AttatchmentType attatchType = InventoryUtility.ConvertAttatchSlot(pickup.GetComponent<WeaponAttatchment>().m_attatchSlot);
					weaponSlot.AddAttatchment(new Inventory.Stack(pickup, 1), attatchType);
					localPlayer.m_weaponHandler.CurrentWeapon = localPlayer.m_weaponHandler.CurrentWeapon;
					InventoryUI.Redraw();
					return;
				}
				this.Place(stack);
				InventoryUI.Redraw();
				return;
			}
			else if (itemInSlot.weaponType == Pickup.WeaponType.Instant)
			{
				HealingItem component = itemInSlot.GetComponent<HealingItem>();
                // The healing amount is multiplied by the healing multiplier, and the time is
                // divided by the speed multiplier. For example, 50 over 4 s with 1.2 and 2 heals
                // 60 over 2 s. One item is then used up and the inventory is closed.
                Player.localPlayer.m_healing.StartHealing(component.healingAmount * Player.localPlayer.stats.healingMultipier, component.healingTime / Player.localPlayer.stats.healingSpeedMultipier, itemInSlot);
                Player.localPlayer.m_inventory.RemoveItem(itemInSlot.m_itemIndex, 1, Pickup.EquipSlots.None);
				InventoryUI.Redraw();
				InventoryUI.SetInventoryState(false);
			}
		}

		public TextMeshProUGUI quantity;

		public Image itemIcon;

		public Image RarityImage;

		public Image notUsedImage;

		[SerializeField]
		private GameObject ItemNameTooltip;

		[SerializeField]
		private GameObject ItemIconTooltip;

		[SerializeField]
		private GameObject BlessingDescriptionTooltip;

		[SerializeField]
		private GameObject NotUsedTooltip;

		/// <summary>
		/// Index into the inventory's ItemSlots, assigned by ItemSlots.Init.
		/// </summary>
		public int slotIndex;
	}
}
