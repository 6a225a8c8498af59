/*
 * Shows a money coin reward as its amount in text and, when selected, spawns the coin preview
 * model. The clothing index argument is ignored.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Landfall.TABG;

namespace Landfall.TABG.UI.MainMenu
{
    public class BattlePassMCItemUI : BattlePassItemUI
    {
        public TextMeshProUGUI moneyCoinsText;

        private int mcCount;

        public override void Setup(Battlepass.Item item, int lvl, int meh, bool free, bool hasReached)
        {
            Setup(item, free, hasReached, lvl);

            this.item = item;

            level = lvl;
            mcCount = item.moneyCoins;
            // For 500 coins the label reads "500 MC".
            moneyCoinsText.text = string.Format("{0} MC", item.moneyCoins);
        }

        public override void Select()
        {
            base.Select();

            BattlepassUI.PreviewMCItem(mcCount);
        }
    }
}
