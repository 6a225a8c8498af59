/*
 * Shows a battle pass clothing reward as a rendered gear icon. While it is the selected entry, it
 * dresses the shared preview character in that gear. Setup must run before Select, because Select
 * reads the gear entry that Setup looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using Landfall.TABG;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlePassClothingItemUI : BattlePassItemUI
    {
        public Color selectedColor;

        public RawImage m_rtIcon;

        public GearDataEntry m_gearEntry;
        
        private int clothingIndex;

        public override void Setup(Battlepass.Item item, int lvl, int clothingIndex, bool free, bool hasReached)
        {
            Setup(item, free, hasReached, lvl);

            this.item = item;

            level = lvl;
            // The index is offset by 10 into the gear camera indices. The page builder passes 0
            // for the first clothing or pack item, so that item uses camera 10.
            this.clothingIndex = 10 + clothingIndex;

            m_gearEntry = GearDatabase.Instance.GetDataEntry(item.clothingItem.Index);
            PlayfabStoreUIHandler.SetupGearCamera(m_gearEntry, this.clothingIndex, m_rtIcon);
        }

        public override void Select()
        {
            base.Select();

            BattlepassUI.PreviewClothingItem(m_gearEntry.m_gear);
        }

        public override void Deselect()
        {
            base.Deselect();

            BattlepassUI.StopPreview();
        }
    }
}
