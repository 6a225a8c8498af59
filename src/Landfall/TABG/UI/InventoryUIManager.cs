/*
 * Drives the inventory screen. It tracks which slot the pointer is over, runs mouse drag and drop
 * between slots, and rebuilds the weapon, blessing, grenade, backpack and nearby-item panels on
 * request. Slots report hover through SelectSlot and UnSelectSlot. Update starts a drag on a left
 * press, changes the carried amount with the scroll wheel, chooses a target slot, and on release
 * calls DragDrop, which removes from the source and places into the target. In network matches, a
 * drag out of a nearby item first requests a partial pickup and caches the move, which
 * OnPartialPickup later carries out.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Landfall.Network;
using Landfall.TABG.UI;
using FMODUnity;
using TMPro;

namespace Landfall.TABG.UI
{
	public class InventoryUIManager : MonoBehaviour
	{
		/// <summary>
		/// Runs as a coroutine so the redraw can wait one frame. It reads Player.localPlayer right
		/// away, so the local player has to be set up by the time this starts.
		/// </summary>
		private IEnumerator Start () 
		{
			// The true argument includes inactive children, so attachment slots on hidden panels
			// are collected too.
			this.attatchmentSlots = this.GetComponentsInChildren<AttatchmentSlot>(true);
			this.ItemSlots.Init(Player.localPlayer.m_inventory);

			//Redrawing inventory on start with a delay frame, to make sure "old" objects have been destroyed.
			yield return null;
			InventoryUI.Redraw();
			yield break;
		}

		/// <summary>
		/// Rounds values from 10 to 99 to the nearest 10 and values of 100 or more to the nearest
		/// 100. Values below 10 pass through unchanged.
		/// </summary>
		private int DragRound(int value)
		{
			int num = 1;
			if (value >= 100)
			{
				num = 100;
			}
			else if (value >= 10)
			{
				num = 10;
			}
			if (num != 1)
			{
				if (num <= 0 || num % 10 != 0)
				{
					throw new ArgumentOutOfRangeException("v", "Must round to a positive multiple of 10");
				}
				// 5 * num / 10 is half a step (5 or 50), added before integer division so halves
				// round up. For example, 15 gives (15+5)/10*10 = 20, 149 gives 199/100*100 = 100,
				// and 150 gives 200.
				return (value + 5 * num / 10) / num * num;
			}
			return value;
		}

		/// <summary>
		/// Returns a tenth of the amount, rounded, and never less than 1. For 37 it is
		/// RoundToInt(3.7) = 4; for 3 it is 0, which clamps to 1.
		/// </summary>
		private int GetValueToRemove(int value)
		{
			return Mathf.Clamp(Mathf.RoundToInt((float)value * 0.1f), 1, int.MaxValue);
		}

		private void Update()
		{
			// Unscaled time keeps the tooltip easing toward the cursor even when Time.timeScale is
			// zero.
			this.tooltip.transform.position = Vector3.Lerp(this.tooltip.transform.position, Input.mousePosition, Time.unscaledDeltaTime * 12f);
			if (isDragging)
			{
                // Each scroll notch up adds a tenth of the current amount and each notch down
                // subtracts it. For example, carrying 50 and scrolling one notch up gives 55,
                // which is then clamped to between 1 and the source's quantity.
                int num = Mathf.RoundToInt(Input.mouseScrollDelta.y);
                draggingAmount += num * GetValueToRemove(draggingAmount);
                draggingAmount = Mathf.Clamp(draggingAmount, 1, draggingMaxAmount);

				Slot potentialSlot = this.selectedSlot;
				// The stored amount stays unrounded so small scroll steps can add up. Only the
				// shown and dropped amount is rounded, and it is clamped again because rounding up
				// can pass the maximum: 95 of 97 rounds to 100 and clamps to 97.
				int draggingAmount_clamped = Mathf.Clamp(DragRound(this.draggingAmount), 1, this.draggingMaxAmount);
				this.DraggingItem.SetAmount(draggingAmount_clamped);
				bool flag = false;
				// If the hovered weapon slot rejects the item, the first of its attachment slots
				// that accepts it becomes the target. This lets an attachment be dropped onto the
				// weapon itself.
				if (this.selectedSlot)
				{
					flag = this.selectedSlot.CanPlace(this.DraggingItem.Item);
					if (!flag && this.selectedSlot is WeaponSlot)
					{
						AttatchmentSlot[] comp = (this.selectedSlot as WeaponSlot).GetAttatchmentSlots();
						for (int i = 0; i < comp.Length; i++)
						{
							if (comp[i].CanPlace(this.DraggingItem.Item))
							{
								potentialSlot = comp[i];
								flag = true;
								break;
							}
						}
					}
					else if (!flag && this.selectedSlot is WeaponSubSlot)
					{
						AttatchmentSlot[] comp2 = (this.selectedSlot as WeaponSubSlot).GetAttatchmentSlots();
						for (int i = 0; i < comp2.Length; i++)
						{
							if (comp2[i].CanPlace(this.DraggingItem.Item))
							{
								potentialSlot = comp2[i];
								flag = true;
								break;
							}
						}
					}
					else if (!flag && this.selectedSlot is OffhandWeaponSlot)
					{
						AttatchmentSlot[] comp = (this.selectedSlot as OffhandWeaponSlot).GetAttatchmentSlots();
						for (int i = 0; i < comp.Length; i++)
						{
							if (comp[i].CanPlace(this.DraggingItem.Item))
							{
								potentialSlot = comp[i];
								flag = true;
								break;
							}
						}
					}
				}

				if (flag)
				{
					//If there is an item in the slot, check if the item from the slot we are dragging from fits into the new slot
					Pickup itemInSlot = potentialSlot.GetItemInSlot();
					// NearbyItem.CanPlace always returns false, so this swap check is skipped for
					// drags from the ground; otherwise they could never land on an occupied slot.
					if (itemInSlot && !(draggingFromSlot is NearbyItem))
					{
						flag = this.draggingFromSlot.CanPlace(itemInSlot);
					}
				}

				// A valid target shrinks the dragged icon to 0.7 scale. The drop zone never gets
				// this, even though it can accept the item.
				if (flag && !(potentialSlot is DropSlot))
				{
					this.DraggingItem.targetScale = 0.7f;
					correctSlotSFX = true;
				}
				else
				{
					this.DraggingItem.targetScale = 1f;
					correctSlotSFX = false;
				}

				// The drop is resolved on the first frame the left button is seen up.
				isDragging = Input.GetMouseButton(0);
				if (!isDragging)
				{
					StopDragging();
					if (flag)
					{
						if (potentialSlot)
						{
							if (PhotonServerConnector.IsNetworkMatch && (draggingFromSlot is NearbyItem) && draggingFromSlot.GetItemInSlot())
							{
								//On network, we need to wait for server to respond with partial pickup success, before we can drag and drop
								this.cachedFromSlot = draggingFromSlot;
								this.cahcedToSlot = potentialSlot;
								this.cachedAmount = draggingAmount_clamped;
								Player.localPlayer.m_interactionHandler.PickUp(this.draggingFromSlot.GetItemInSlot(), false, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Partial);
								// Returning here skips DragDrop for now. OnPartialPickup performs
								// it with the cached values once the server confirms.
								return;
							}

							DragDrop(potentialSlot, draggingFromSlot, draggingAmount_clamped);
						}
					}
					else
					{
						// The release was over no valid target, so a one-shot FMOD event plays and
						// the item stays where it was.
						RuntimeManager.PlayOneShot("{cdf0375d-e10d-4061-bc49-fd7dcb168050}", default(Vector3), 1f, 1f, "", 0f, false);
					}
				}
			}
			else
			{
				// Dragging and right-click actions start only when the hovered slot is not empty.
				if (Input.GetMouseButtonDown(0) && selectedSlot && !this.selectedSlot.IsEmpty())
				{
					this.StartDragging();
				}
				if (Input.GetMouseButtonDown(1) && selectedSlot && !this.selectedSlot.IsEmpty())
				{
					this.selectedSlot.RightClick();
				}
			}
		}

		/// <summary>
		/// The slot checks use Unity's bool conversion, which is false for null and for destroyed
		/// components. itemIndex is not read.
		/// </summary>
		public void OnPartialPickup(int itemIndex) {
			if (this.cahcedToSlot && this.cachedFromSlot) {
				DragDrop(this.cahcedToSlot, this.cachedFromSlot, this.cachedAmount);
			}
		}

		/// <summary>
		/// Remove returns the moved stack and Place returns whatever it displaced. A displaced item
		/// is dropped into the world when a non-weapon source fed a weapon slot. Otherwise it goes
		/// back into the source if that is now empty, or else into the backpack.
		/// </summary>
		private void DragDrop(Slot newSlot, Slot originalSlot, int quantity)
		{
			//Set an item into the picker for the duration of the shuffle.
			Inventory.Stack pickerStack = originalSlot.Remove(quantity, false);
			Inventory.Stack pickerStack2 = newSlot.Place(pickerStack);

			// A stack with a null Pickup means nothing was displaced.
			if (pickerStack2.Pickup != null)
			{
				if (!this.IsWeaponSlot(originalSlot) && this.IsWeaponSlot(newSlot))
				{
					Player.localPlayer.m_inventory.DropItem(pickerStack2);
				}
				else
				{
					// This redraw comes before the emptiness check; ItemSlot updates its cached
					// emptiness only in Configure.
					InventoryUI.Redraw();
					if (originalSlot.IsEmpty())
					{
						originalSlot.Place(pickerStack2);
					}
					else
					{
						Player.localPlayer.m_inventory.PickupToBackpack(pickerStack2.Pickup, pickerStack2.Quantity);
					}
				}
			}
			if (this.IsWeaponSlot(originalSlot))
			{
				// Assigns the current weapon to itself, the same step the weapon slots take after
				// changing what is equipped.
				Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
			}
			if (originalSlot is NearbyItem)
			{
				// Reports the stack taken from the ground list, so the pickup is announced after
				// the move.
				InventoryUI.instance.OnItemPickedUp(pickerStack.Pickup);
			}
			InventoryUI.Redraw();
		}

		private bool IsWeaponSlot(Slot slot)
		{
			return slot is WeaponSlot ||
					slot is WeaponSubSlot ||
					slot is OffhandWeaponSlot;
		}

		private void StopDragging()
		{
			this.DropSlot.Hide();
			this.draggingFromSlot.OnEndDrag();
			this.isDragging = false;
			this.DraggingItem.Hide();
		}

		/// <summary>
		/// Starts by carrying the slot's full quantity, which the scroll wheel can then lower. The
		/// drop zone appears only when the source is not exactly a NearbyItem.
		/// </summary>
		private void StartDragging()
		{
			Slot slot = this.selectedSlot;
			Pickup itemInSlot = slot.GetItemInSlot();
			if (itemInSlot)
			{
				RuntimeManager.PlayOneShot("{65c82720-9b7d-4584-a8ef-f909f76e987f}", default(Vector3), 1f, 1f, "", 0f, false);
				this.draggingFromSlot = slot;
				slot.OnBeginDrag();
				this.tooltip.HideTooltip();
				this.isDragging = true;
				this.draggingMaxAmount = slot.GetQuanitityInSlot();
				this.draggingMinAmount = 1;
				this.draggingAmount = this.draggingMaxAmount;
				this.DraggingItem.Show(itemInSlot, this.draggingAmount);
				if (slot.GetType() != typeof(NearbyItem))
				{
					this.DropSlot.Show();
				}
			}
		}

		/// <summary>
		/// The two main weapon slots receive their inventory slots here, while the offhand slot
		/// looks up WeaponSlot03 itself.
		/// </summary>
		public void RedrawWeapons()
		{
			Inventory inventory = Player.localPlayer.m_inventory;
			Inventory.WeaponSlot weaponSlot = inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot01);
			this.WeaponSlot01.Configure(weaponSlot);
			Inventory.WeaponSlot weaponSlot2 = inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot02);
			this.WeaponSlot02.Configure(weaponSlot2);

            this.WeaponSlot03.Configure();
        }

		/// <summary>
		/// Configures one UI slot per blessing by index, so BlessingsSlots needs at least as many
		/// entries as there are blessings. Only Blessing_CharacterStats curses are passed to the
		/// curse panel.
		/// </summary>
		public void RedrawBlessings()
		{
			Pickup[] blessings = Player.localPlayer.m_inventory.GetBlessings();
			for (int i = 0; i < blessings.Length; i++)
			{
				BlessingsSlots[i].Configure(i);
			}
			Curse[] allCurses = Player.localPlayer.curseHandler.currentCurses.Where(c => c is Blessing_CharacterStats).ToArray();
			curseUI.Redraw(allCurses);
		}

		public void RedrawGrenadeSlots()
		{
			for (int i = 0; i < this.GrenadeSlots.Length; i++)
			{
				this.GrenadeSlots[i].Configure();
			}
		}

		public void RedrawBackpackSlots()
		{
			this.ItemSlots.Redraw();
		}

		public void UnSelectSlot()
		{
			this.selectedSlot = null;
			this.tooltip.HideTooltip();
		}

		public void SelectSlot(Slot slot)
		{
			if (!this.isDragging)
			{
				this.tooltip.ShowTooltip(slot);
			}
			this.selectedSlot = slot;
		}

		/// <summary>
		/// Groups the pickups by weapon type, with categories ordered by each type's first
		/// appearance and items kept in pickup order. For example, Ammo, Weapon, Ammo gives an Ammo
		/// category with two stacks, followed by a Weapon category.
		/// </summary>
		public void RedrawNearby(List<Pickup> pickups)
		{
			List<NearbyCatagory> nearbyCatagories = new List<NearbyCatagory>();
			// Returns the index of the type's category, or -1 if that type has no category yet.
			int CatagoryExsists(Pickup.WeaponType type)
			{
				for (int i = 0; i < nearbyCatagories.Count; i++)
				{
					if (nearbyCatagories[i].weaponType == type)
					{
						return i;
					}
				}
				return -1;
			}
			for (int i = 0; i < pickups.Count; i++)
			{
				int num = CatagoryExsists(pickups[i].weaponType);
				if (num == -1)
				{
					num = nearbyCatagories.Count;
					nearbyCatagories.Add(new NearbyCatagory(pickups[i].weaponType));
				}
				// NearbyCatagory is a struct, but items is a list reference, so adding through the
				// indexed copy reaches the stored list.
				nearbyCatagories[num].items.Add(new Inventory.Stack(pickups[i], pickups[i].m_quanitity));
			}
			NearbyList.Redraw(nearbyCatagories.ToArray());
		}

		public void OnItemPickedupIntoSlot(int slot)
		{
			inventorySlotVisualizer.OnItemPickedUp(slot);
		}

		[SerializeField]
		private InventoryTooltip tooltip;

		public WeaponSlot WeaponSlot01;

		public WeaponSlot WeaponSlot02;

        public OffhandWeaponSlot WeaponSlot03;

        public AttatchmentSlot[] attatchmentSlots;

		public BlessingSlot[] BlessingsSlots;

		public ItemSlots ItemSlots;

		public DropSlot DropSlot;

		public GrenadeSlot[] GrenadeSlots;

		public DraggedItem DraggingItem;

		public InventoryNearbyList NearbyList;

		public InventorySlotVisualiser inventorySlotVisualizer;

		public CurseUI curseUI;

		/// <summary>
		/// The slot under the pointer; it is null when none is hovered.
		/// </summary>
		private Slot selectedSlot;

		/// <summary>
		/// Source of the current drag. It stays set after the drag ends and is used again when the
		/// drop is resolved.
		/// </summary>
		private Slot draggingFromSlot;

		[HideInInspector]
		public bool isDragging;

		private bool correctSlotSFX = true;

		/// <summary>
		/// Unrounded carried amount, kept between 1 and draggingMaxAmount during a drag; it is -1
		/// before any drag.
		/// </summary>
		private int draggingAmount = -1;

		private int draggingMaxAmount = -1;

		private int draggingMinAmount = -1;

		/// <summary>
		/// The move waiting for the server's partial pickup reply, which OnPartialPickup replays.
		/// </summary>
		private Slot cachedFromSlot;
		private Slot cahcedToSlot;
		private int cachedAmount;

		/// <summary>
		/// One ground-list heading, holding a weapon type and its stacks. RedrawNearby fills these
		/// and passes them to NearbyList.
		/// </summary>
		public struct NearbyCatagory
		{
			public NearbyCatagory(Pickup.WeaponType weaponType)
			{
				this.weaponType = weaponType;
				this.items = new List<Inventory.Stack>();
			}

			public List<Inventory.Stack> items;

			public Pickup.WeaponType weaponType;
		}
	}
}
