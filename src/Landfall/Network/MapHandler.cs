/*
 * Draws the match map overlay by turning world X/Z positions into map-local X/Y, scaled by
 * mapScale * mapRescale. It places the local player, teammates, ring circles, truck path and
 * markers on the map. In network matches, Init subscribes to the network handler's teammate and
 * spectator callbacks. Update toggles the overlay and redraws icons every frame while it is open.
 * AddMarker maps a click back to world space and places or removes the local marker through
 * MarkerHandler, and ReDrawMarkers copies MarkerHandler's marker states onto the icons.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using TMPro;

using Steamworks;



namespace Landfall.Network
{
    public class MapHandler : MonoBehaviour
    {
        /// <summary>
        /// mapScale and mapRescale are always applied as their product; for example, 0.5 and 2 map
        /// world (100, y, 200) to local (100, 200, 0).
        /// </summary>
        public float mapScale = 1f;
        public float mapRescale = 1f;

        public Transform truckLine;
        /// <summary>
        /// Indexed by team slot: PlayerTeamIndex in network matches, 0 otherwise.
        /// </summary>
        public Transform[] playerBalls;
        /// <summary>
        /// ReDrawMarkers indexes this in step with MarkerHandler.markers, so it needs at least as
        /// many entries; entry 0 is the icon AddMarker moves.
        /// </summary>
        public Transform[] markerBalls;
        private MarkerHandler markerHandler;
        private GameObject images;
        public Transform[] debugTeammates;
        TABGPlayerClient[] m_TeamMates;
        TABGPlayerClient m_LocalPlayer;
        PhotonServerHandler m_NetworkManager;
        bool m_IsSpectating;

        public float whiteSize, blueSize;
        public Transform whiteTrans, blueTrans;
        public Image whiteImage, blueImage;
        float clickTime;

        /// <summary>
        /// Static; set to true when the overlay opens and false when it closes.
        /// </summary>
        public static bool isMiniMap = false;
        public FollowScale followScale;

        Skydiving skyDiving;

        void Start()
        {
            Init();

            if (Player.localPlayer)
                skyDiving = Player.localPlayer.transform.root.GetComponent<Skydiving>();
        }

        public void Init()
        {
            images = transform.GetChild(0).gameObject;
            markerHandler = MarkerHandler.Instance;
            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_NetworkManager = FindObjectOfType<PhotonServerHandler>();

                // Without a network handler the method returns before subscribing, leaving
                // m_NetworkManager null, and Update checks it before reading team data.
                if (!m_NetworkManager)
                {
                    return;
                }

                m_NetworkManager.AddOnTeamMatesChangedAction(OnTeamMatesUpdated);
                m_NetworkManager.AddOnSpectatorChangedAction(OnStartedSpectating);
                m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
                m_LocalPlayer = m_NetworkManager.LocalPlayer;

            }


        }
        private void OnStartedSpectating()
        {
            m_IsSpectating = m_NetworkManager.IsSpectating;

        }

        private void OnTeamMatesUpdated()
        {
            m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
        }
        public void AddMarker()
        {
            Vector3 oldPos = markerBalls[0].transform.position;
            Vector3 newPos = Input.mousePosition;

            // The screen mouse position is written as the icon's world position, then local Z is
            // zeroed so the icon lies flat on the map.
            markerBalls[0].transform.position = newPos;
            markerBalls[0].transform.localPosition = new Vector3(markerBalls[0].transform.localPosition.x, markerBalls[0].transform.localPosition.y, 0f);
            // Undo the map scaling and move map Y back to world Z; with a factor of 1, local (100,
            // 200) becomes world (100, 0, 200).
            Vector3 posToMap = markerBalls[0].transform.localPosition / (mapScale * mapRescale);
            posToMap = new Vector3(posToMap.x, 0f, posToMap.y);
            Vector3 checkPos = markerHandler.GetLocalMarker().position;
            checkPos.y = 0f;
            Vector3 checkPos2 = posToMap;
            checkPos2.y = 0f;
            // A click within 10 world units (horizontal distance) of the existing local marker
            // removes it instead of placing a new one.
            if (Vector3.Distance(checkPos, checkPos2) > 10)
            {
                RaycastHit hit;
                // Cast down from 500 units above the point over 1500 units to find ground height;
                // if nothing is hit, a fixed height of 120 is used.
                Physics.Raycast(new Ray(posToMap + Vector3.up * 500, Vector3.down), out hit, 1500);
                if (hit.transform)
                {
                    posToMap = hit.point;
                }
                else
                {
                    posToMap.y = 120f;
                }
                markerHandler.AddMarker(posToMap, Vector3.up);
            }
            else
            {
                markerBalls[0].transform.position = oldPos;
                markerHandler.RemoveLocalMarker();
            }
        }

        public void ReDrawMarkers()
        {
            // Active markers are drawn at their world X/Z scaled onto the map and tinted with
            // their colour; inactive ones are hidden.
            for (int i = 0; i < markerHandler.markers.Length; i++)
            {
                if (markerHandler.markers[i].active)
                {
                    markerBalls[i].transform.localPosition = new Vector3(markerHandler.markers[i].position.x, markerHandler.markers[i].position.z, 0f) * (mapScale * mapRescale);
                    markerBalls[i].GetComponentInChildren<Image>(true).color = markerHandler.markers[i].color;
                    markerBalls[i].gameObject.SetActive(true);
                }
                else
                {
                    markerBalls[i].gameObject.SetActive(false);
                }
            }
        }

        public void DrawTruck(Vector3 startPos, Vector3 endPos)
        {
            truckLine.gameObject.SetActive(true);

            Vector3 truckLineMiddle = Vector3.Lerp(startPos, endPos, 0.5f);
            // Heading in degrees from the X and Z differences; for start (0,0,0) and end
            // (0,0,100), Atan2(0, -100) gives 180, so the Z rotation set below is -90.
            float rot = Mathf.Atan2(startPos.x - endPos.x, startPos.z - endPos.z) * Mathf.Rad2Deg;

            Vector3 temp = new Vector3(truckLineMiddle.x, truckLineMiddle.z, 0f) * (mapScale * mapRescale);
            Vector3 temp2 = new Vector3(0f, 0f, -rot + 90f);

            truckLine.transform.localPosition = temp;
            truckLine.transform.localRotation = Quaternion.Euler(temp2);
            // Each call starts its own 120-second timer, and any earlier timer still running also
            // hides the line when it ends.
            StartCoroutine(TurnOffTruckLines());
        }
        IEnumerator TurnOffTruckLines()
        {
            yield return new WaitForSecondsRealtime(120f);
            truckLine.gameObject.SetActive(false);
        }
        // Update is called once per frame
        void Update()
        {
            // Once a network match has ended, the overlay is forced shut and nothing else is
            // drawn.
            if (PhotonServerConnector.IsNetworkMatch && m_NetworkManager && m_NetworkManager.GameEnded)
            {
                if(images.activeSelf)
                    images.SetActive(false);

                return;
            }
            Transform t = null;
            Transform t2 = null;

            Player player = Player.localPlayer;
            if (player == null)
            {
                return;
            }

            // flag holds Player.usingInterface and stops Escape from closing the map. While
            // spectating, flag stays false and t/t2 stay null; they are only read in the
            // local-icon block, which is skipped then.
            bool flag = false;
            if (m_IsSpectating)
                flag = false;
            else
            {
                flag = Player.usingInterface;
                t = player.m_torso.transform;
                t2 = player.m_playerCamera.transform;
            }

            // The map toggles on the OpenMap action unless the Escape menu or chat is open, or
            // closes on Escape when it is open and no interface is in use.
            if ((TABGInput.PlayerActions.Instance.OpenMap.WasPressed && MenuState.CurrentMenuState != MenuState.TABGMenuState.Escape && !TABGChat.inChat) || (images.activeSelf && Input.GetKeyDown(KeyCode.Escape) && !flag))
            {
                // Read before the toggle, so isMiniMap becomes true when the overlay opens.
                isMiniMap = !images.activeSelf;
                images.SetActive(!images.activeSelf);
            }


            if (!images.activeSelf)
                return;

            if (TheRing.Instance)
            {
                // Ring sizes are multiplied only by mapRescale, while ring positions use the full
                // mapScale * mapRescale factor like the other icons.
                this.whiteTrans.localScale = Vector3.one * TheRing.Instance.currentWhiteSize * this.mapRescale;
                this.blueTrans.localScale = Vector3.one * TheRing.Instance.currentBlueSize * this.mapRescale;
                this.whiteTrans.transform.localPosition = new Vector3(TheRing.Instance.currentWhiteRingPosition.x, TheRing.Instance.currentWhiteRingPosition.z, 0) * (this.mapScale * this.mapRescale);
                this.blueTrans.transform.localPosition = new Vector3(TheRing.Instance.currentBluePosition.x, TheRing.Instance.currentBluePosition.z, 0) * (this.mapScale * this.mapRescale);
                // Before the first ring (ID 0) the white circle is fully transparent. After that,
                // its alpha eases toward 1 by a Time.deltaTime * 5 fraction each frame, and
                // followScale is switched on.
                if (TheRing.Instance.currentRingID == 0)
                {
                    this.whiteImage.color = new Color(whiteImage.color.r, whiteImage.color.g, whiteImage.color.b, 0);
                }
                else
                {
                    this.whiteImage.color = Color.Lerp(this.whiteImage.color, new Color(whiteImage.color.r, whiteImage.color.g, whiteImage.color.b, 1), Time.deltaTime * 5);
                    followScale.enabled = true;
                }
            }


            if (images.activeSelf)
            {
                // Releasing the left mouse button anywhere while the map is open goes through
                // AddMarker.
                if (Input.GetKeyUp(KeyCode.Mouse0))
                {
                    AddMarker();
                }

                if (!m_IsSpectating)
                {
                    int index = 0;
                    if (PhotonServerConnector.IsNetworkMatch && m_NetworkManager)
                    {
                        index = m_LocalPlayer.PlayerTeamIndex;
                    }
                    playerBalls[index].transform.localPosition = new Vector3(t.position.x, t.position.z, 0f) * (mapScale * mapRescale);

                    // Icon rotation comes from the camera's yaw: yaw 0 gives a Z rotation of 90,
                    // and yaw 90 gives 0.
                    playerBalls[index].transform.localRotation = Quaternion.Euler(0f, 0f, -t2.rotation.eulerAngles.y + 90);
                    Color c = Color.white;

                    if (PhotonServerConnector.IsNetworkMatch && m_NetworkManager)
                        c = m_LocalPlayer.Colour;

                    playerBalls[index].GetComponentInChildren<Image>().color = c;

                    TextMeshProUGUI text = playerBalls[index].GetComponentInChildren<TextMeshProUGUI>();
                    if (text)
                    {
                        string playerName = "Player";
                        if (SteamManager.Initialized)
                        {
                            playerName = SteamFriends.GetPersonaName();
                        }
                        text.text = playerName;
                    }
                }
                if (PhotonServerConnector.IsNetworkMatch && m_NetworkManager)
                {
                    for (int i = 0; i < m_TeamMates.Length; i++)
                    {
                        // Teammates who have not dropped yet are pushed far outside the visible
                        // map instead of being hidden.
                        if (m_TeamMates[i].HasDropped)
                        {
                            playerBalls[(int)m_TeamMates[i].PlayerTeamIndex].transform.localPosition = new Vector3(m_TeamMates[i].PlayerPosition.x, m_TeamMates[i].PlayerPosition.z, 0f) * (mapScale * mapRescale);
                            playerBalls[(int)m_TeamMates[i].PlayerTeamIndex].transform.localRotation = Quaternion.Euler(0f, 0f, -m_TeamMates[i].PlayerRotation.y + 90f);

                            playerBalls[(int)m_TeamMates[i].PlayerTeamIndex].GetComponentInChildren<Image>().color = m_TeamMates[i].Colour;
                            TextMeshProUGUI text = playerBalls[(int)m_TeamMates[i].PlayerTeamIndex].GetComponentInChildren<TextMeshProUGUI>();
                            if (text)
                            {
                                text.color = m_TeamMates[i].Colour;
                                text.text = m_TeamMates[i].PlayerName;
                            }
                        }
                        else
                        {
                            playerBalls[(int)m_TeamMates[i].PlayerTeamIndex].transform.localPosition = new Vector3(99999f, 99999f, 0f) * (mapScale * mapRescale);
                        }
                    }
                }
            }
        }
    }
}
