/*
 * Shows a parrot or music kit reward by its icon. Selecting a parrot spawns it in the preview
 * scene. Every other equipable type is handled as a music kit, which plays its preview and mutes
 * the game music. Deselect and OnDestroy both call StopPreviewingMusicKit, which restores the
 * cached music volume once one has been stored.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Landfall.TABG;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlepassEquipableUI : BattlePassItemUI
    {
        public Image iconImage;

        private DatabaseEntry equipable;

        private bool previewingMusicKit;

        public override void Setup(Battlepass.Item item, int lvl, int clothingIndex, bool free, bool hasReached)
        {
            Setup(item, free, hasReached, lvl);

            this.item = item;

            level = lvl;

            Sprite icon = item.equipable.icon;
            iconImage.sprite = icon; 

            equipable = item.equipable;
        }

        public override void Select()
        {
            base.Select();

            // Any type other than Parrot falls through to the music kit branch.
            if (item.equipableType == EquipableType.Parrot)
            {
                BattlepassUI.PreviewParrot(equipable);
            }
            else
            {
                BattlepassUI.PreviewMusicKit(equipable);
                previewingMusicKit = true;
            }
        }

        public override void Deselect()
        {
            base.Deselect();
            // Also called for parrots; StopPreviewingMusicKit changes the volume only after a
            // music kit preview has cached it.
            BattlepassUI.StopPreviewingMusicKit();
            previewingMusicKit = false;
        }

        private void OnDestroy()
        {
            if (previewingMusicKit)
            {
                BattlepassUI.StopPreviewingMusicKit();
            }
        }
    }
}
