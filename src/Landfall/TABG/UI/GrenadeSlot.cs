/*
 * Shows one of the local player's grenade slots and handles placing and removing grenade stacks in
 * the inventory's GrenadeSlots array, at the index set in grenadeIndex. Configure redraws the icon
 * and count from the stored stack. Place either merges a matching stackable stack into the slot,
 * or swaps the stored stack out and hands it back to the caller. Remove passes the call on to the
 * stored stack's own Remove. The tooltip adds a description only when the grenade carries a
 * BlessingPickup.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class GrenadeSlot : Slot
    {
        public TextMeshProUGUI countText;
        public Image icon;
        public int grenadeIndex;

        [SerializeField]
        private GameObject ItemNameTooltip;
        [SerializeField]
        private GameObject ItemIconTooltip;
        [SerializeField]
        private GameObject BlessingDescriptionTooltip;
        public void Configure()
        {
            Inventory.Stack item = Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex];
            // The stack counts as empty when its pickup is missing.
            isEmpty = !item.Pickup;

            icon.enabled = !isEmpty;
            countText.enabled = !isEmpty;

            if (!isEmpty)
            {
                // The count shows only for more than one; a quantity of 3 reads "3x", and a single
                // grenade hides the label.
                if (item.Quantity > 1)
                {
                    countText.text = item.Quantity + "x";
                }
                else
                {
                    countText.enabled = false;
                }
                icon.sprite = item.Pickup.icon;
            }
        }

        public override string GetSlotTooltip()
        {
            return "GRENADE SLOT";
        }

        public override bool CanPlace(Pickup p)
        {
            return p.weaponType == Pickup.WeaponType.Grenade;
        }

        public override Pickup GetItemInSlot()
        {
            return Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex].Pickup;
        }

        public override int GetQuanitityInSlot()
        {
            return Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex].Quantity;
        }

        public override void OnSelection()
        {
            m_selectionImage.enabled = true;
        }

        public override void OnDelection()
        {
            m_selectionImage.enabled = false;
        }

        public override Inventory.Stack Place(Inventory.Stack item)
        {
            Pickup current = GetItemInSlot();
            //IF the item being placed is the SAME as the CURRENT item, combine the stacks.
            if (current && item.Pickup.m_itemIndex == current.m_itemIndex && InventoryUtility.IsStackable(item.Pickup))
            {
                // In a merge the incoming quantity is added to the slot, e.g. 2 held plus 3 placed
                // gives 5, and an empty stack is returned so nothing stays in hand.
                Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex].Quantity += item.Quantity;
                return new Inventory.Stack();
            }
            //Remove the item here- this keeps the slot logict working
            //Each new Remove should be treated as the player picking it up.
            Inventory.Stack returnStack = Remove(GetQuanitityInSlot());

            Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex] = item;

            // Plays the FMOD event given by this GUID only while the interface is in use and the
            // local player has control.
            if (Player.usingInterface && Player.localPlayer.GetComponent<HasControl>().hasControl)
            {
                RuntimeManager.PlayOneShot("{fed56343-9c48-45b5-9fae-8320ae9919a9}");
            }

            // The caller gets the stack that was in the slot before, which becomes the item now
            // being dragged.
            return returnStack;
        }

        public override Inventory.Stack Remove(int quanitity, bool fromSlotLogic = true)
        {
            //Each new Remove should be treated as the player picking it up.
            return Player.localPlayer.m_inventory.GrenadeSlots[grenadeIndex].Remove(quanitity);
        }

        public override GameObject[] GetTooltipComponents()
        {
            List<GameObject> tooltips = new List<GameObject>();
            tooltips.Add(ItemNameTooltip);
            tooltips.Add(ItemIconTooltip);

            // Adds the description part only when the held pickup also has a BlessingPickup
            // component.
            if(GetItemInSlot().GetComponent<BlessingPickup>())
            {
                tooltips.Add(BlessingDescriptionTooltip);
            }
            return tooltips.ToArray();
        }
    }

}
