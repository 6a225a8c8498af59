/*
 * Shows one player's scoreboard row (name, kills and deaths), tinting the background grey for the
 * local player. On first use, Populate caches the row's Image and its starting colour, then sets
 * the name, tint and stats text.
 */
using UnityEngine;

using UnityEngine.UI;

using TMPro;



namespace Landfall.Network
{
    public class PlayerStandingScoreboardHandler : MonoBehaviour
    {
        private const string BLANK_SPACE = "               ";
        private string m_LocalColorHEX = "#B2B2B2FF";

        [SerializeField]
        private TextMeshProUGUI m_PlayerNameText;

        [SerializeField]
        private TextMeshProUGUI m_PlayerStatsText;

        private Image m_Image;


        private TABGPlayerClient m_Player;
        private Color m_OGColor;
        private bool m_Local;

        private bool m_Inited = false;
        private void Init()
        {
            m_Image = GetComponent<Image>();
            // Alpha is forced to 1 so that restoring a non-local row's colour is always opaque.
            m_OGColor = m_Image.color;
            m_OGColor.a = 1;

            m_Inited = true;
        }
        public void Populate(TABGPlayerClient client, TABGPlayerClient localPlayer)
        {
            if (!m_Inited)
            {
                Init();
            }
            m_Player = client;

            // Rows are reused for different players, so m_Local is recomputed on every Populate.
            if(m_Player.PlayerIndex == localPlayer.PlayerIndex)
            {
                m_Local = true;
            }
            else
            {
                m_Local = false;
            }




            SetPlayerName();
            SetPlayerStats();
        }
        private void SetPlayerName()
        {
            m_PlayerNameText.text = m_Player.PlayerName;

            if (m_Local)
            {
                Color c = new Color();
                ColorUtility.TryParseHtmlString(m_LocalColorHEX, out c);
                c.a = 1;
                m_Image.color = c;
            }
            else
                m_Image.color = m_OGColor;
        }
        private void SetPlayerStats()
        {
            // BLANK_SPACE pads the gap between the kills and deaths figures inside a single text
            // field.
            m_PlayerStatsText.text = "KILLS: " + m_Player.NumberOfKills.ToString() + BLANK_SPACE + "DEATHS: " + m_Player.NumberOfDeaths.ToString();
        }

    }
}
