using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI.Tooltip
{
	/// <summary>
	/// Shows the item's icon, which may be null.
	/// </summary>
	public class WeaponIconTooltipComponent : TooltipComponent
	{
		public Image icon;
		public override void Setup(Slot slot)
		{
			Sprite sprite = slot.GetItemInSlot().icon;
			this.icon.sprite = sprite;
		}
	}
}
