/*
 * On each enable, spawns the timeline markers and fills in the header. The header text depends on
 * whether the result is Victory, and the placement reads "#placement/teamCount", so 3rd of 20
 * gives "#3/20".
 */
using UnityEngine;
using TMPro;
using Landfall.Network;

namespace Landfall.TABG.UI.MainMenu
{
    public class ResultScreen : MonoBehaviour
    {
        public TextMeshProUGUI m_teamPlacementText;
        public TextMeshProUGUI m_header;
        public ReslutsScreenTimeline m_timeline;

        private void OnEnable()
        {
            m_timeline.SpawnEvents();

            var teamSize = ResultsStats.teamCount;
            var placement = ResultsStats.teamPlacement;

            m_header.text = ResultsStats.reslut == ResultsStats.Result.Victory ? "VICOTORY" : "YOU DEAD";

            this.m_teamPlacementText.text = string.Format("#{0}/{1}", placement, teamSize);
        }
    }
}
