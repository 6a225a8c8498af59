/*
 * Represents a curse as a display-only slot: it keeps a character-stats object for the tooltip,
 * turns down every placement, and gives back empty defaults from Place, Remove and GetItemInSlot.
 * Setup marks the slot as not empty, so the tooltip shows curse details and not the empty view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class CurseSlot : Slot
    {
        public Blessing_CharacterStats curse;
        public void Setup(Blessing_CharacterStats curse)
        {
            this.curse = curse;
            // Without this the tooltip would treat the slot as empty and never ask for the curse.
            isEmpty = false;
        }
        public override bool CanPlace(Pickup p)
        {
            return false;
        }

        public override Pickup GetItemInSlot()
        {
            return null;
        }

        public override string GetSlotTooltip()
        {
            return "ERROR";
        }

        public override void OnDelection()
        {
            
        }

        public override void OnSelection()
        {
            
        }

        public override Inventory.Stack Place(Inventory.Stack item)
        {
            return default;
        }

        public override Inventory.Stack Remove(int amount, bool fromSlotLogic = true)
        {
            return default;
        }

        public Blessing_CharacterStats GetCurse()
        {
            return curse;
        }

        public override int GetQuanitityInSlot()
        {
            return 0;
        }
    }
}
