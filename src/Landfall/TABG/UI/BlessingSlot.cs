/*
 * Shows one of the local player's blessing slots and lets the drag-and-drop slot logic swap
 * blessings in and out of the inventory's BlessingSlots array. Configure must run first, because
 * it stores the array index that every other member reads and writes. Remove and Place edit the
 * array directly, and Place then rebuilds the blessings once and tells InventoryUI about the new
 * pickup. A blessing slot always counts as holding one item, and its tooltip is built from a name,
 * an icon and a blessing description.
 */
using Landfall.TABG.UI.Tooltip;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class BlessingSlot :Slot
    {
        public Image image;
        public Image RarityImage;

        [SerializeField]
        private GameObject ItemNameTooltip;
        [SerializeField]
        private GameObject ItemIconTooltip;
        [SerializeField]
        private GameObject BlessingDescriptionTooltip;

        public override string GetSlotTooltip()
        {
            return "BLESSING SLOT";
        }

        /// <summary>
        /// Index into the local player's BlessingSlots array; it is set by Configure and used by
        /// the get, remove and place calls.
        /// </summary>
        private int blessingIndex;
        public override void OnDelection()
        {
          
        }

        public override void OnSelection()
        {
           
        }

        /// <summary>
        /// Sets the slot index and redraws from the inventory; the icon shows only when the entry
        /// is non-null, while the rarity colour is set in both cases.
        /// </summary>
        public void Configure(int index)
        {
            blessingIndex = index;
            Pickup item = GetItemInSlot();

            isEmpty = item == null;
            image.enabled = !isEmpty;

            if (!isEmpty) 
            {
                image.sprite = item.icon;
            }
            RarityImage.color = GetItemBGColor(item);
        }

        /// <summary>
        /// Reads live from the inventory each time, so it always matches the array rather than a
        /// cached copy.
        /// </summary>
        public override Pickup GetItemInSlot()
        {
            return Player.localPlayer.m_inventory.BlessingSlots[blessingIndex];
        }

        public override bool CanPlace(Pickup p)
        {
            return p.weaponType == Pickup.WeaponType.Blessing;
        }

        /// <summary>
        /// Clears the array entry and hands back what was there as a stack of one, whatever
        /// quantity is asked for; an empty slot returns a stack with a null pickup.
        /// </summary>
        public override Inventory.Stack Remove(int quantity, bool fromSlotLogic = true)
        {
            Pickup item = GetItemInSlot();
            Player.localPlayer.m_inventory.BlessingSlots[blessingIndex] = null;
            // Blessings are rebuilt here only for callers outside the slot logic; Place relies on
            // the default of true to skip this, because it rebuilds once itself after storing the
            // new blessing.
            if (!fromSlotLogic)
            {
                Player.localPlayer.m_inventory.UpdateBlessings();

            }
         
            return new Inventory.Stack(item, 1);
        }

        /// <summary>
        /// Swaps blessings: the old one is taken out without a rebuild, the new one is stored,
        /// blessings are rebuilt once, and the old stack is returned to the caller.
        /// </summary>
        public override Inventory.Stack Place(Inventory.Stack item)
        {
           Inventory.Stack s = Remove(1);
            Player.localPlayer.m_inventory.BlessingSlots[blessingIndex] = item.Pickup;
            Player.localPlayer.m_inventory.UpdateBlessings();
            InventoryUI.instance.OnBlessingPickedup(item.Pickup);
            return s;
        }

        public override GameObject[] GetTooltipComponents()
        {
            List<GameObject> tooltips = new List<GameObject>();
            tooltips.Add(ItemNameTooltip);
            tooltips.Add(ItemIconTooltip);
            tooltips.Add(BlessingDescriptionTooltip);
            return tooltips.ToArray();
        }

        public override int GetQuanitityInSlot()
        {
            return 1;
        }
    }
}
