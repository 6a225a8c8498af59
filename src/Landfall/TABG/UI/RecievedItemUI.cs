/*
 * Fills one received-reward tile from a Battlepass item. The MC icon shows only for MoneyCoins and
 * the item icon for every other type. The sprite and name text come from the field that matches
 * the item's type, and the gradient marks its importance.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Landfall.TABG.UI {
    public class RecievedItemUI : MonoBehaviour {
        public TextMeshProUGUI itemText;
        public Image MCIcon;
        public Image ItemIcon;
        public Image gradient;

        public void Setup (Battlepass.Item item) {
            bool moneyCoins = item.itemType == Battlepass.Item.ItemType.MoneyCoins;
            MCIcon.enabled = moneyCoins;
            ItemIcon.enabled = !moneyCoins;

            // Types without a case set no sprite or text, so the tile keeps whatever the prefab
            // already had.
            switch (item.itemType) {
                case Battlepass.Item.ItemType.ClothingItem:
                    ItemIcon.sprite = GearDatabase.Instance.GetDataEntry(item.clothingItem.Index).m_icon;
                    itemText.text = item.clothingItem.DisplayName;
                    break;
                case Battlepass.Item.ItemType.MoneyCoins:
                    // MoneyCoins rewards show only the amount, e.g. 500 becomes "500 MC", beside
                    // the MC icon.
                    itemText.text = string.Format("{0} MC", item.moneyCoins);
                    break;
                case Battlepass.Item.ItemType.ItemPack:
                    ItemIcon.sprite = item.itemSet.icon;
                    itemText.text = item.itemSet.m_displayName;
                    break;
                case Battlepass.Item.ItemType.Equipable:
                    ItemIcon.sprite = item.equipable.icon;
                    itemText.text = item.equipable.displayName;
                    break;
                case Battlepass.Item.ItemType.VoicePack:
                    ItemIcon.sprite = item.voice.Icon;
                    itemText.text = item.voice.DisplayName;
                    break;
                default:
                    break;
            }
            // The gradient is hidden for Non importance; otherwise it takes the color
            // Battlepass.GetColor returns for that importance.
            gradient.enabled = item.itemImportance != Battlepass.Item.ItemImportance.Non;
            gradient.color = Battlepass.GetColor(item.itemImportance);
        }
    }
}
