/*
 * Base class for the inventory screen's slots. Pointer enter and exit change the outline alpha,
 * report hover to InventoryUI and call the subclass's selection hooks. Subclasses supply item
 * access, placement rules and the Remove and Place pair that drag and drop is built on. Remove
 * returns the taken stack and Place returns what it displaced.
 */
using Landfall.TABG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public abstract class Slot : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		public enum TooltipSize
		{
			Small,
			Big,
		}

		/// <summary>
		/// Starts true, and subclasses set it when they draw. IsEmpty returns it unless overridden.
		/// </summary>
		protected bool isEmpty = true;

		public Image m_selectionImage;

		public Image m_selectionOutlineImage;

		public Slot.TooltipSize tooltipSize;

		private void Awake()
		{
			// The outline rests at 0.6 alpha and goes to full alpha while hovered.
			this.SetSelectionOutlineAlpha(0.6f);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			this.SetSelectionOutlineAlpha(1f);
			InventoryUI.SelectSlot(this);
			this.OnSelection();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			this.SetSelectionOutlineAlpha(0.6f);
			InventoryUI.UnselectSlot();
			this.OnDelection();
		}

		public virtual GameObject[] GetTooltipComponents()
		{
			return new GameObject[0];
		}

		public virtual bool IsEmpty()
		{
			return this.isEmpty;
		}

		public void SetSelectionOutlineAlpha(float alpha)
		{
			// Slots without an outline image are left unchanged.
			if (this.m_selectionOutlineImage != null)
			{
				Color color = this.m_selectionOutlineImage.color;
				color.a = alpha;
				this.m_selectionOutlineImage.color = color;
			}
		}

		public abstract void OnSelection();

		public abstract void OnDelection();

		public abstract Pickup GetItemInSlot();

		public abstract int GetQuanitityInSlot();

		public virtual void OnBeginDrag() { }
		public virtual void OnEndDrag() { }

		public virtual void RightClick() { }

		public abstract string GetSlotTooltip();

        /// <summary>
        /// Blessing pickups get their blessing's rarity colour. Null and all other pickups get the
        /// default slot background.
        /// </summary>
        public Color GetItemBGColor(Pickup pickup)
        {
			if (pickup)
			{
                var blessingPickup = pickup.GetComponent<BlessingPickup>();
				if (blessingPickup)
				{
                    Curse.Rarity rarity = blessingPickup.currentBlessing.rarity;
					return InventoryUI.instance.BlessingColorLookup.GetColorFromRarity(rarity);
                }
			}

			return new Color(0.1561944f, 0.1561944f, 0.2830189f, 1f);
        }

		public abstract bool CanPlace(Pickup p);

		public abstract Inventory.Stack Remove(int quantity, bool fromSlotLogic = true);

		public abstract Inventory.Stack Place(Inventory.Stack item);
	}

}
