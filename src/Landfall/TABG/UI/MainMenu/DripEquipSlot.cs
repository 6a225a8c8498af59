/*
 * An equip slot for one gear type in the drip menu. Setup fills in its icon and current gear from
 * a database entry, or clears the gear when given null. Clicks and removal are forwarded to the
 * owning DripMenu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripEquipSlot : EquipSlot
    {
        public Gear.GearType GearType;

        public DripMenu dripMenu;

        [System.NonSerialized]
        public Gear gear;

        public void Setup(GearDataEntry? gear)
        {
            bool is_null = gear == null;
            // Tells the base slot whether it is empty.
            SetStatus(is_null);

            if (gear != null)
            {
                iconImage.sprite = gear.Value.m_icon;
                this.gear = gear.Value.m_gear;
            }
            else
            {
                this.gear = null;
            }
        }

        public override void OnClick()
        {
            dripMenu.SelectSlot(this);
        }

        public override void Remove()
        {
            dripMenu.RemoveFromSlot(this);
        }
    }
}
