/*
 * Shows the slot item's name and type. For a blessing, the type line is replaced by the rarity
 * name followed by " blessing", so a rarity named X gives "X blessing".
 */
using UnityEngine;
using TMPro;

namespace Landfall.TABG.UI.Tooltip
{
	public class WeaponNameTooltipComponent : TooltipComponent
	{
		[SerializeField]
		private TextMeshProUGUI WeaponName;

		[SerializeField]
		private TextMeshProUGUI WeaponType;

		[SerializeField]
		private TextMeshProUGUI AmmoCount;

		public override void Setup(Slot slot)
		{
			var slotItem = slot.GetItemInSlot();
			WeaponName.text = slotItem.itemName;
			WeaponType.text = slotItem.itemType;

			BlessingPickup blessing = slotItem.GetComponent<BlessingPickup>();
			if(blessing)
            {
				Curse.Rarity rarity = blessing.currentBlessing.rarity;
				WeaponType.text = rarity.ToString() + " blessing";
				// The colour is set only for blessings, so a non-blessing item keeps whatever
				// colour the type text already had.
				WeaponType.color = InventoryUI.instance.BlessingTextColorLookup.GetColorFromRarity(rarity);
            }
		}
	}
}
