/*
 * Creates one backpack slot UI per inventory entry and redraws them all. Init must run before
 * Redraw, and Redraw expects the local inventory to have the same number of entries.
 */
using System;
using UnityEngine;

namespace Landfall.TABG.UI
{
	public class ItemSlots : MonoBehaviour
	{
		public void Init(Inventory inventory)
		{
			this.slots = new ItemSlot[inventory.ItemSlots.Length];
			for (int i = 0; i < this.slots.Length; i++)
			{
				ItemSlot component = UnityEngine.Object.Instantiate<GameObject>(this.itemSlotPrefab, base.transform).GetComponent<ItemSlot>();
				component.slotIndex = i;
				this.slots[i] = component;
			}
		}

		public void Redraw()
		{
			Inventory inventory = Player.localPlayer.m_inventory;
			for (int i = 0; i < this.slots.Length; i++)
			{
				this.slots[i].Configure(inventory.ItemSlots[i]);
			}
		}

		public ItemSlot[] slots;

		public GameObject itemSlotPrefab;
	}
}
