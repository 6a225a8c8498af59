/*
 * One row in the report list that shows a player's name and forwards its button click to
 * ReportUI.ReportPlayer with that player.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

namespace Landfall.TABG.UI
{
    public class ReportUIPlayerCell : MonoBehaviour
    {
        public TextMeshProUGUI playerNameText;
        public Button reportButton;

        TABGPlayerBase player;
        ReportUI reportUI;

        public void Setup(TABGPlayerBase playerBase, ReportUI reportUI)
        {
            playerNameText.text = playerBase.PlayerName;

            // A new event drops listeners from earlier Setup calls, so a reused row reports only
            // its current player.
            reportButton.onClick = new Button.ButtonClickedEvent();
            reportButton.onClick.AddListener(OnReportButtonClicked);
            this.reportUI = reportUI;
            this.player = playerBase;
        }

        public void OnReportButtonClicked()
        {
            reportUI.ReportPlayer(player);
        }
    }
}
