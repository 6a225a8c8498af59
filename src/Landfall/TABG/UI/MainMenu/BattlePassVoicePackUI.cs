/*
 * Shows a catch phrase voice reward by its icon and plays the voice preview while the entry is
 * selected. previewingVoice records whether a preview was started, so destroying the entry
 * mid-preview still hides the voice preview.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlePassVoicePackUI : BattlePassItemUI
    {
        public Image iconImage;

        private CatchPhraseVoice voice;

        private bool previewingVoice;

        public override void Setup(Battlepass.Item item, int lvl, int clothingIndex, bool free, bool hasReached)
        {
            Setup(item, free, hasReached, lvl);

            this.item = item;

            level = lvl;

            Sprite icon = item.voice.Icon;
            iconImage.sprite = icon;

            voice = item.voice;
        }

        public override void Select()
        {
            base.Select();

            BattlepassUI.PreviewVoice(voice);
            // Set after the preview starts; Deselect and OnDestroy read and clear it.
            previewingVoice = true;
        }

        public override void Deselect()
        {
            base.Deselect();

            BattlepassUI.StopPreviewingVoice();
            previewingVoice = false;
        }

        public void OnDestroy()
        {
            if (previewingVoice)
            {
                BattlepassUI.StopPreviewingVoice();
            }
        }
    }
}
