/*
 * Fills one leaderboard row with placement, player name and value, and tints all three texts with
 * localPlayerColor for the local player.
 */
using UnityEngine;
using TMPro;

namespace Landfall.TABG.UI {
    public class LeaderboardUICell : MonoBehaviour {
        public TextMeshProUGUI placementText;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI valueText;

        public Color localPlayerColor;

        public void Configure(string playerName, int value, int placement, bool localPlayer) {
            placementText.text = placement.ToString();
            // noparse keeps any rich-text tags in a player name from being rendered as markup.
            nameText.text = "<noparse>" + playerName + "</noparse>";
            valueText.text = value.ToString();

            if (localPlayer) {
                placementText.color = localPlayerColor;
                nameText.color = localPlayerColor;
                valueText.color = localPlayerColor;
            }
        }
    }
}
