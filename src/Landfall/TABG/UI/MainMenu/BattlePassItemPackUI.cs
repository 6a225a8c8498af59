/*
 * Shows a battle pass pack of several gear pieces on a single gear camera. It tints that camera
 * while the entry is highlighted and previews the whole set on the preview character when
 * selected. Setup records the camera's starting color so that removing the highlight can restore
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlePassItemPackUI : BattlePassItemUI
    {
        public Color selectedColor;

        public RawImage m_rtIcon;

        private int clothingIndex;

        private Color defaultColor;

        public override void Setup(Battlepass.Item item, int lvl, int clothingIndex, bool free, bool hasReached)
        {
            Setup(item, free, hasReached, lvl);
           
            this.item = item;

            level = lvl;
            // Uses the same +10 camera offset as the single clothing entry. Both entry types draw
            // from one running counter in the page builder, so no two of them share a camera on a
            // page.
            this.clothingIndex = 10 + clothingIndex;

            GearDataEntry[] gd = new GearDataEntry[item.itemSet.m_gearItems.Count];
            for (int i = 0; i < gd.Length; i++)
            {
                gd[i] = GearDatabase.Instance.GetDataEntry(item.itemSet.m_gearItems[i].Index);
            }

            PlayfabStoreUIHandler.SetupGearCamera(gd, this.clothingIndex, m_rtIcon);
            // Read after SetupGearCamera, so the stored color is the one the camera shows before
            // any highlight tint.
            defaultColor = PlayfabStoreUIHandler.GetGearCameraColor(this.clothingIndex);
        }

        public override void SetSelectionUI(bool active)
        {
            base.SetSelectionUI(active);

            if(active)
            {
                PlayfabStoreUIHandler.SetGearCameraColor(clothingIndex, selectedColor);
            }
            else
            {
                PlayfabStoreUIHandler.SetGearCameraColor(clothingIndex, defaultColor);
            }
        }

        public override void Select()
        {
            base.Select();
            BattlepassUI.PreviewClothingItems(item.itemSet.m_gearItems.ToArray());
        }

        public override void Deselect()
        {
            base.Deselect();

            BattlepassUI.StopPreview();
        }
    }
}
