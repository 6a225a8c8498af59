/*
 * Draws screen-space name tags over other players. Each LateUpdate builds a fresh list of
 * PlayerNameSpot snapshots and passes it to RenderNames, which grows a pool of TeamMateNameUI
 * objects, hides them all, then shows and places those that pass its checks. In a network match
 * still waiting for players or counting down, every other player within 50 units is shown. In any
 * other state the list is the debug transforms plus the teammates that Init fetched and
 * OnTeamMatesUpdated refreshes.
 */
using TMPro;
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Playables;
using Object = UnityEngine.Object;
using Landfall.TABG;

namespace Landfall.Network
{
    public class TeamMateNames : MonoBehaviour
    {
        /// <summary>
        /// One frame's copy of what a name tag needs, so RenderNames never reads live player
        /// objects.
        /// </summary>
        public struct PlayerNameSpot
        {
            public Vector3 posistion;
            public string name;
            public bool IsDead;
            public bool HasDropped;
            /// <summary>
            /// A debug spot gets a fixed name and counts as alive and dropped, so it passes every
            /// filter in RenderNames.
            /// </summary>
            public PlayerNameSpot(Transform transform)
            {
                this.posistion = transform.position + Vector3.up * 0.4f;
                this.name = "DEBUG PLAYER NAME";
                IsDead = false;
                HasDropped = true;
            }
            public PlayerNameSpot(TABGPlayerClient tABGPlayerClient)
            {
                // With a network player handler the tag sits 0.4 units above the head; without one
                // it uses the raw player position with no offset.
                if (tABGPlayerClient.NetworkPlayerHandler)
                {
                    this.posistion = tABGPlayerClient.NetworkPlayerHandler.m_Head.position + Vector3.up * 0.4f;
                }
                else
                {
                    this.posistion = tABGPlayerClient.PlayerPosition;
                }
                this.name = tABGPlayerClient.PlayerName;
                IsDead = tABGPlayerClient.IsDead;
                HasDropped = tABGPlayerClient.HasDropped;
            }
        }
        public GameObject playerNamePrefab;
        public Transform namesParent;
        public Transform[] debugTeammates;
        Camera cam;
        private List<TeamMateNameUI> teamMateUI = new List<TeamMateNameUI>();

        private static TeamMateNames instance;
        /// <summary>
        /// Falls back to a scene search when Awake has not yet set the instance.
        /// </summary>
        public static TeamMateNames Instance 
        { get {
                if (instance == null)
                {
                    instance = FindObjectOfType<TeamMateNames>();
                }
                return instance;
            } 
        }
        PhotonServerHandler m_NetworkManager;
        TABGPlayerClient[] m_TeamMates;
        private void Awake()
        {
            instance = this;
        }
        void Start()
        {
            Init();
        }
        /// <summary>
        /// Hides any existing tags, then online registers for teammate changes and takes the
        /// current list. If no network handler is found it returns before setting cam, which
        /// RenderNames then looks up itself.
        /// </summary>
        public void Init()
        {
            DisableNames();
            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_NetworkManager = FindObjectOfType<PhotonServerHandler>();
                if (!m_NetworkManager)
                {
                    return;
                }
                m_NetworkManager.AddOnTeamMatesChangedAction(OnTeamMatesUpdated);
                m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
            }
            // This expects Player.localPlayer to exist by the time Init runs.
            cam = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
        }
        void OnTeamMatesUpdated()
        {
            m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
        }
        void LateUpdate()
        {
            // True only in the pre-match states of a network match with a handler present.
            bool teamGame = PhotonServerConnector.IsNetworkMatch && m_NetworkManager && (ClientGameHandler.CurrentGameState == GameState.WaitingForPlayers || ClientGameHandler.CurrentGameState == GameState.CountDown);
            List<PlayerNameSpot> nameSpots = new List<PlayerNameSpot>();
            if (!teamGame)
            {
                for (int i = 0; i < debugTeammates.Length; i++)
                {
                    nameSpots.Add(new PlayerNameSpot(debugTeammates[i]));
                }

                // m_TeamMates is only set when Init found a network handler.
                if (PhotonServerConnector.IsNetworkMatch && m_TeamMates != null)
                    if (m_TeamMates.Length > 0)
                    {
                        for (int i = 0; i < m_TeamMates.Length; i++)
                        {
                            nameSpots.Add(new PlayerNameSpot(m_TeamMates[i]));
                        }
                    }
            }
            else
            {
                TABGPlayerClient[] players = m_NetworkManager.AllPlayers;
                for (int i = 0; i < players.Length; i++)
                {
                    if (players[i].PlayerObject == null)
                    {
                        continue;
                    }
                    if (players[i] == m_NetworkManager.LocalPlayer)
                    {
                        continue;
                    }
                    // Distance is measured from the local player's torso, so this branch needs a
                    // local player.
                    if (Vector3.Distance(players[i].PlayerPosition, Player.localPlayer.Torso.transform.position) >= 50f)
                    {
                        continue;
                    }
                    nameSpots.Add(new PlayerNameSpot(players[i]));
                }
            }
            RenderNames(nameSpots.ToArray());
        }
        /// <summary>
        /// Entry i of teamMates is drawn by teamMateUI[i]. The pool only grows: with 3 spots and 1
        /// pooled tag, 2 are created, and later frames with fewer spots leave the extra tags
        /// hidden.
        /// </summary>
        public void RenderNames(PlayerNameSpot[] teamMates)
        {

           
            string letter;
            if (teamMates.Length > teamMateUI.Count)
            {
                var count = teamMates.Length - teamMateUI.Count;
                for (int i = 0; i < count; i++)
                {

                    GameObject playerName = Instantiate(playerNamePrefab, namesParent);
                    playerName.SetActive(true);
                    teamMateUI.Add(playerName.GetComponent<TeamMateNameUI>());
                }
            }
            // All tags, including any just created and activated above, are hidden, so each frame
            // starts from nothing shown.
            DisableNames();

            
            for (int i = 0; i < teamMates.Length; i++)
            {   
                letter = teamMates[i].name;
                if (teamMateUI[i] == null)
                {
                    continue;
                }
                if (teamMates[i].IsDead)
                {
                    teamMateUI[i].gameObject.SetActive(false);
                    continue;
                }

                // Outside the pre-match phase, players who have not dropped yet get no tag.
                if (!(PhotonServerConnector.IsNetworkMatch && (ClientGameHandler.CurrentGameState == GameState.WaitingForPlayers || ClientGameHandler.CurrentGameState == GameState.CountDown)) && !teamMates[i].HasDropped)
                {
                    teamMateUI[i].gameObject.SetActive(false);
                    continue;
                }

                ScaleSizePerCharacter(teamMateUI[i].image, letter.Length);
                if (cam == null || !cam.gameObject.activeInHierarchy)
                {
                    if (Player.localPlayer != null)
                    {
                        cam = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
                    }
                    else if (Player.spectatingPlayer != null)
                    {
                        cam = Player.spectatingPlayer.m_playerCamera.GetComponent<Camera>();
                    }
                    else
                    {
                        // With no camera to project through, this and all later tags stay hidden
                        // for the frame.
                        return;
                    }                    
                }
                teamMateUI[i].worldPos = teamMates[i].posistion;
                teamMateUI[i].transform.position = cam.WorldToScreenPoint(teamMateUI[i].worldPos);
                teamMateUI[i].SetDistance();
                // The point 1.3 units above the tag is tested in camera space; a positive z means
                // it is in front of the camera. A tag behind the camera stays hidden, even though
                // its screen position was set.
                if (cam.transform.InverseTransformPoint(teamMateUI[i].worldPos + Vector3.up * 1.3f).z > 0)
                {
                    if (!teamMateUI[i].gameObject.activeSelf)
                        teamMateUI[i].gameObject.SetActive(true);
                    teamMateUI[i].SetPlayerName(letter);
                }
            }
        }
        /// <summary>
        /// The width grows with name length: a 6-character name gives 5 + 6 × 8.1 = 53.6, and the
        /// height stays 14.87.
        /// </summary>
        void ScaleSizePerCharacter(Image img, int characters)
        {
            img.rectTransform.sizeDelta = new Vector2(5 + ((float)characters) * 8.1f, 14.87f);
        }
        /// <summary>
        /// Deactivates only tags that are active, leaving the pool itself untouched.
        /// </summary>
        void DisableNames()
        {
            for (int i = 0; i < teamMateUI.Count; i++)
            {
            
                if (teamMateUI[i].gameObject.activeSelf)
                {
                    teamMateUI[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
