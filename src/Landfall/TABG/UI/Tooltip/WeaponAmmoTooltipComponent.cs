/*
 * Shows the ammo a weapon needs. The slot item's Gun ammo type is read as a Pickup, and its icon
 * and name fill the tooltip. Setup therefore expects the item to have a Gun with an ammo type that
 * carries a Pickup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Landfall.TABG.UI.Tooltip
{
    public class WeaponAmmoTooltipComponent : TooltipComponent
    {
        public Image ammoIcon;
        public TextMeshProUGUI ammoText;

        public override void Setup(Slot slot)
        {
            var ammoPickup = slot.GetItemInSlot().Gun.m_ammoType.GetComponent<Pickup>();
            this.ammoIcon.sprite = ammoPickup.icon;
            this.ammoText.text = "Requires <b>" + ammoPickup.itemName;
        }
    }
}
