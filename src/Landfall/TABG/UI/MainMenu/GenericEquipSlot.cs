/*
 * Concrete slot that forwards clicks and removals to its EquipableMenu and shows the icon of the
 * equipped item. Equip(null) switches to the empty look and leaves the old sprite assigned but
 * hidden.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Landfall.TABG.UI.MainMenu
{
	public class GenericEquipSlot : EquipSlot
	{
		[FormerlySerializedAs("SelectableType")]
		public EquipableType EquipableType;
		public EquipableMenu SelectableMenu;

		public override void OnClick()
		{
			this.SelectableMenu.Select(this);
		}

		public override void Remove()
		{
			this.SelectableMenu.Remove(this);
		}

		public void Equip(DatabaseEntry item)
		{
			bool empty = item == null;
			this.SetStatus(empty);
			if (item != null)
			{
				this.iconImage.sprite = item.icon;
			}
		}
	}
}
