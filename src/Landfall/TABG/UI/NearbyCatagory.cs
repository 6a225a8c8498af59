/*
 * Labels a ground-list heading with the weapon type's enum name, written into every text field it
 * holds.
 */
using TMPro;
using UnityEngine;

namespace Landfall.TABG.UI
{
	public class NearbyCatagory : MonoBehaviour
	{
		public void Setup(InventoryUIManager.NearbyCatagory catagory)
		{
			string text = catagory.weaponType.ToString();
			for (int i = 0; i < catagoryName.Length; i++)
			{
				catagoryName[i].text = text;
			}
		}

		public TextMeshProUGUI[] catagoryName;
	}
}
