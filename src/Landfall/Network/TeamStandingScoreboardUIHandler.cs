/*
 * Fills one team's scoreboard box with a heading (place and name), one player row per member
 * ordered by kills, and the team's total kills. Player rows are reused by index across calls. New
 * rows are instantiated when the team grows, and extras are destroyed when it shrinks. Each row is
 * filled through PlayerStandingScoreboardHandler.Populate, with the local player passed for
 * highlighting.
 */
using System.Collections.Generic;

using UnityEngine;



using TMPro;

using UnityEngine.UI;



namespace Landfall.Network
{
    public class TeamStandingScoreboardUIHandler : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_TeamNameText;

        [SerializeField]
        private TextMeshProUGUI m_KillsPerTeamText;


        [SerializeField]
        private GameObject m_PlayerCell;

        

        private List<PlayerStandingScoreboardHandler> m_PlayerScoresUI = new List<PlayerStandingScoreboardHandler>();

        private TABGPlayerClient[] m_PlayersInTeam;
        private TeamWrapper m_Teamwrapper;
        public void Populate(TeamWrapper team, int place, TABGPlayerClient localPlayer)
        {
            DestroyBoard();
            PopulatePlayersInTeam(team, place, localPlayer);
        }

        private void PopulatePlayersInTeam(TeamWrapper team, int place, TABGPlayerClient localPlayer)
        {
            // place is zero-based, so place 0 prints "TEAM #1".
            m_TeamNameText.text = "TEAM #" + (place + 1).ToString() + "   " + team.TeamName.ToUpper();
            m_Teamwrapper = team;


            m_PlayersInTeam = SortPlayersAccordingToKills(m_Teamwrapper.PlayersInTeam.ToArray());

            Debug.Log("Populating TeamBox with: " + place.ToString() + " : " + m_PlayersInTeam.Length.ToString() + " Players!");
            for (int i = 0; i < m_PlayersInTeam.Length; i++)
            {
                TABGPlayerClient player = m_PlayersInTeam[i];

                GameObject playerCell;
                PlayerStandingScoreboardHandler playerCellHandler;
                if (i >= m_PlayerScoresUI.Count)
                {
                    playerCell = Instantiate(m_PlayerCell);
                    playerCellHandler = playerCell.GetComponent<PlayerStandingScoreboardHandler>();
                    m_PlayerScoresUI.Add(playerCellHandler);
                }
                else
                {
                    playerCell = m_PlayerScoresUI[i].gameObject;
                    playerCellHandler = playerCell.GetComponent<PlayerStandingScoreboardHandler>();
                }



                playerCellHandler.Populate(player, localPlayer);



                // worldPositionStays false keeps the prefab's local layout under this box.
                playerCell.transform.SetParent(transform, false);
                playerCell.SetActive(true);
            }

            if(m_PlayerScoresUI.Count > m_PlayersInTeam.Length)
            {
                // Trimmed from the end backwards so RemoveAt does not disturb lower indices.
                for (int i = m_PlayerScoresUI.Count - 1; i >= m_PlayersInTeam.Length; i--)
                {
                    Destroy(m_PlayerScoresUI[i].gameObject);
                    m_PlayerScoresUI.RemoveAt(i);
                }
            }

            m_KillsPerTeamText.text = "KILLS: " + m_Teamwrapper.Kills.ToString();
        }
        private void DestroyBoard()
        {
        }

        /// <summary>
        /// Bubble sort, descending by kills, done in place on the given array, which is also
        /// returned. Each outer pass settles the lowest remaining count at index i, so kills [2, 5,
        /// 1] become [5, 2, 1]. Ties keep their order because the comparison is strict.
        /// </summary>
        TABGPlayerClient[] SortPlayersAccordingToKills(TABGPlayerClient[] p)
        {
            TABGPlayerClient[] players = p;
            int lenth = players.Length;
            TABGPlayerClient temp;

            for (int i = lenth - 1; i >= 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    if (players[j].NumberOfKills < players[j + 1].NumberOfKills)
                    {
                        temp = players[j];
                        players[j] = players[j + 1];
                        players[j + 1] = temp;
                    }
                }
            }
            return players;
        }
    }
}
