/*
 * Drives the team scoreboard: holding Q shows it and releasing Q hides it. The network handler can
 * also open it for a fixed time, or ask for a refresh when team scores change. Showing rebuilds
 * one team cell per team in ranking order, reusing earlier cells by index and creating or
 * destroying cells to match the team count. The network handler is looked up in Awake and
 * subscribed to in Start, so it must exist in the scene when this object wakes.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



using TMPro;

using UnityEngine.UI;



namespace Landfall.Network
{
    public class ScoreboardUIHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_ScoreBoardObject;

        [SerializeField]
        private GameObject m_TeamBoxCell;

        [SerializeField]
        private Transform m_BoxGridObject;

        [SerializeField]
        private TextMeshProUGUI m_GoalText;

        [SerializeField]
        private Color m_EnemyColor, m_FriendlyColor;

        private PhotonServerHandler m_MultiplayerManager;

        /// <summary>
        /// While true, Update ignores Q so a timed display is not cut short.
        /// </summary>
        private bool m_ShallStayOpen = false;

        private List<TeamStandingScoreboardUIHandler> m_TeamStandingsUI = new List<TeamStandingScoreboardUIHandler>();

        void Awake()
        {
            HideScoreboard();

            m_MultiplayerManager = FindObjectOfType<PhotonServerHandler>();

        } 
        void Start()
        {
            m_MultiplayerManager.AddOnTeamScoresChanged(OnTeamBoardChanged);
            m_MultiplayerManager.AddShowScoreBoardAction(ShowForSeconds);

            
        }

        void Update()
        {
            if (m_ShallStayOpen)
                return;
            if (Input.GetKeyDown(KeyCode.Q))
            {
                ShowScoreboard();
            }

            if (Input.GetKeyUp(KeyCode.Q))
            {
                HideScoreboard();
            }
        }

        private void HideScoreboard()
        {
            m_ScoreBoardObject.SetActive(false);
        }
        private void ShowScoreboard()
        {
            // StartCoroutine runs PopulateTeams up to its first yield at once, so the cells are
            // filled before Finished activates the board; layout is rebuilt a frame later.
            Populate();
            Finished();
        }
        private void Finished()
        {
            m_ScoreBoardObject.SetActive(true);
        }

        private void Populate()
        {
            StartCoroutine(PopulateTeams());
        }
        private IEnumerator PopulateTeams()
        {
            TeamStandings teamsInfo = m_MultiplayerManager.GetTeamStandings();

            m_GoalText.text = "GET " + teamsInfo.KillsToWin.ToString() + " KILLS";

            int numberOfTeams = teamsInfo.GetNumberOfTeams();
            int friendlyIndex = 0;
            // friendlyIndex comes back one-based: a value of 2 colours cell 1 (the second) as
            // friendly, and 0 colours no cell as friendly.
            List<TeamWrapper> top_Teams = teamsInfo.GetTopTeams(numberOfTeams, m_MultiplayerManager.LocalPlayer.GroupIndex, out friendlyIndex);

            Debug.Log("Populating Scoreboard with: " + numberOfTeams.ToString() + " Teams!");

            for (int i = 0; i < numberOfTeams; i++)
            {
                TeamWrapper team = m_MultiplayerManager.GetPlayersInTeam(top_Teams[i].TeamIndex);

                GameObject boxCell;
                TeamStandingScoreboardUIHandler tsCellHandler;

                if (i >= m_TeamStandingsUI.Count)
                {
                    boxCell = Instantiate(m_TeamBoxCell);
                    tsCellHandler = boxCell.GetComponent<TeamStandingScoreboardUIHandler>();
                    m_TeamStandingsUI.Add(tsCellHandler);
                }
                else
                {
                    tsCellHandler = m_TeamStandingsUI[i];
                    boxCell = tsCellHandler.gameObject;
                }

                tsCellHandler.Populate(team, i, m_MultiplayerManager.LocalPlayer);

                //set color
                if(i == friendlyIndex - 1)
                {
                    boxCell.GetComponent<Image>().color = m_FriendlyColor;
                }
                else
                {
                    boxCell.GetComponent<Image>().color = m_EnemyColor;

                }

                // worldPositionStays is true here, so scale is reset to one right after parenting.
                boxCell.transform.SetParent(m_BoxGridObject, true);
                boxCell.transform.localScale = Vector3.one;
                boxCell.SetActive(true);
            }
            //force update layout to fit in new stuff
            yield return 0;
            // After one frame, the grid layout and canvases are forced to recalculate with the new
            // cells.
            m_BoxGridObject.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
            Canvas.ForceUpdateCanvases();

            if(m_TeamStandingsUI.Count > numberOfTeams)
            {
                // Surplus cells are removed from the end backwards so RemoveAt does not shift
                // cells still to be visited.
                for (int i = m_TeamStandingsUI.Count - 1; i >= numberOfTeams; i--)
                {
                    Destroy(m_TeamStandingsUI[i].gameObject);
                    m_TeamStandingsUI.RemoveAt(i);
                }
            }
            // This registration runs on every population.
            m_MultiplayerManager.AddOnScoresChangedAction(OnTeamBoardChanged);
        }
        private IEnumerator WaitFramesThen(int frames , System.Action a)
        {
            for (int i = 0; i < frames; i++)
                yield return 0;

            a();
        }
        private void OnTeamBoardChanged()
        {
            // Refreshes stop once the game has ended, leaving the last board in place.
            if (m_MultiplayerManager.GameEnded)
                return;

            Populate();

        }

        public void ShowForSeconds(float time)
        {
            StartCoroutine(ShowForSecondsCoroutine(time));
        }
        private IEnumerator ShowForSecondsCoroutine(float time)
        {
            m_ShallStayOpen = true;
            ShowScoreboard();

            // Real-time wait, so the duration is not affected by time scale.
            yield return new WaitForSecondsRealtime(time);

            HideScoreboard();

            m_ShallStayOpen = false;
        }
    }
}
