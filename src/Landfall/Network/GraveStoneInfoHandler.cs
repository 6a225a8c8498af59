/*
 * Fills the three grave stone labels, assigned in the inspector, with a player's name, death
 * phrase and stats text.
 */
using UnityEngine;
using TMPro;
namespace Landfall.Network {
    public class GraveStoneInfoHandler : MonoBehaviour
    {
        [SerializeField]
        TextMeshPro m_PlayerNameText;
        [SerializeField]
        TextMeshPro m_PlayerDeathPhraseText;

        [SerializeField]
        TextMeshPro m_PlayerStatsText;

        /// <summary>
        /// Overwrites all three labels on each call.
        /// </summary>
        public void Init(string playerName, string deathPhrase,string statsText)
        {
            m_PlayerNameText.text = playerName;
            m_PlayerDeathPhraseText.text = deathPhrase;
            m_PlayerStatsText.text = statsText;
        }
    }
}
