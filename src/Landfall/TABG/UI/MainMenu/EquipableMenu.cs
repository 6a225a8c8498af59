/*
 * Coordinates the equipment slots with the shared SlotEquipList and with PlayFabManager. Clicking
 * a slot selects it, deselecting any previous one, and fills the list with the items the player
 * owns for that slot's type. Picking an item comes back through EquipItem, which updates the slot,
 * records the choice with PlayFabManager and clears the selection. On enable, stored parrot and
 * music choices are applied to matching child slots, and on disable the equipables are sent.
 */
using UnityEngine;
using Landfall.TABG;
using Landfall.TABG.UI.MainMenu;

namespace Landfall.TABG.UI.MainMenu
{
    public class EquipableMenu : MonoBehaviour
    {
        public SlotEquipList EquipList;
        private GenericEquipSlot selectedSlot;

        public void Select(GenericEquipSlot slot)
        {
            // Unselect runs first so the previous slot gets Deselect before selectedSlot is
            // overwritten. Passing null therefore just clears the selection.
            this.Unselect();

            this.selectedSlot = slot;

            if (slot)
            {
                slot.Select();

                DatabaseEntry[] playerOwnedEquipables = PlayFabManager.GetPlayerOwnedEquipables(slot.EquipableType);
                this.EquipList.OnSelectedSlot(slot, playerOwnedEquipables);
            }
        }

        private void Unselect()
        {
            if (this.selectedSlot)
            {
                this.selectedSlot.Deselect();
            }
            this.selectedSlot = null;
        }

        public void Remove(GenericEquipSlot genericEquipSlot)
        {
        }

        /// <summary>
        /// With no selected slot, nothing is equipped or stored, but Unselect still runs at the
        /// end.
        /// </summary>
        public void EquipItem(DatabaseEntry item)
        {
            if (this.selectedSlot)
            {
                this.selectedSlot.Equip(item);
                EquipableType equipableType = this.selectedSlot.EquipableType;
                string itemID = item.itemID;
                PlayFabManager.SetEquipped(equipableType, itemID);
            }
            this.Unselect();
        }

        public void OnGotGear(EquipableType type, string itemID)
        {
            // The true argument includes inactive children, so slots in hidden panels are updated
            // too. Every slot of the matching type receives the same item.
            GenericEquipSlot[] componentsInChildren = this.GetComponentsInChildren<GenericEquipSlot>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                if (componentsInChildren[i].EquipableType == type)
                {
                    componentsInChildren[i].Equip(EquipableDatabase.GetItem(itemID, type));
                }
            }
        }

        private void OnEnable()
        {
            string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_PARROT_KEY);
            // Only non-empty stored IDs are applied. An empty value leaves the slots as they are.
            if (!string.IsNullOrEmpty(playerTitleData))
            {
                this.OnGotGear(EquipableType.Parrot, playerTitleData);
            }
            string playerTitleData2 = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY);
            if (!string.IsNullOrEmpty(playerTitleData2))
            {
                this.OnGotGear(EquipableType.Music, playerTitleData2);
            }
        }

        private void OnDisable()
        {
            PlayFabManager.SendEquipables();
        }
    }
}
