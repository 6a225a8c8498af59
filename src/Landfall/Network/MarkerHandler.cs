/*
 * Keeps one lasting marker and one short-lived ping per team slot, each slot picked by a player's
 * team index, and mirrors those slots onto scene objects, the inventory map and the angle bar.
 * Local placement fills the local player's slot, refreshes the scene through SyncObjects and
 * reports to the network handler when there is one. Teammates' placements arrive through the
 * network methods, which fill the sender's slot without sending anything back. Pings clear
 * themselves after five real-time seconds through a RemoveMarker coroutine started on the ping's
 * MarkerVisuals, while markers stay until removed.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Object = UnityEngine.Object;
using Landfall.TABG;
using TMPro;
using System.Collections;
using FMODUnity;
using Steamworks;
namespace Landfall.Network
{
    public class MarkerHandler : MonoBehaviour
    {
        /// <summary>
        /// Camera transform of whoever is being viewed; Update takes it again from the local or
        /// spectated player when it or its camera is lost.
        /// </summary>
        public Transform usedTransform;
        /// <summary>
        /// Indexed by team index, so the array must be longer than any team index that can place a
        /// marker.
        /// </summary>
        public Marker[] markers;
        /// <summary>
        /// Ping slots, indexed by team index just like markers.
        /// </summary>
        public Marker[] m_PingMarkers;


        [Header("--- AUDIO ---")]
        [EventRef, SerializeField]
        private string uiPlaceMarkerEvent;
        [EventRef, SerializeField]
        private string uiPlacePingEvent;
        CameraMovement camMove;
        /// <summary>
        /// Set only when the local player places a marker or ping; GetLocalMarker and
        /// RemoveLocalMarker read its last value, which is 0 before any placement.
        /// </summary>
        byte m_LocalPlayerIndex;
        /// <summary>
        /// Found in Awake only in network matches, so null here means offline play; every placement
        /// method branches on it to pick offline defaults or networked player data.
        /// </summary>
        PhotonServerHandler m_NetworkHandler;

        public static MarkerHandler Instance;
        private void Awake()
        {
            // Whichever instance wakes last is the one other code reaches through Instance.
            Instance = this;
            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_NetworkHandler = FindObjectOfType<PhotonServerHandler>();
            }
        }
        void Update()
        {
            // Checking for a disabled camera as well as a missing one lets the view move to the
            // spectated player after the local camera is turned off. With no player at all, the
            // whole frame is skipped.
            if(camMove == null || !camMove.m_Camera.enabled || usedTransform == null)
            {
                if (Player.localPlayer)
                {
                    camMove = Player.localPlayer.m_playerCamera.GetComponentInParent<CameraMovement>();
                    usedTransform = Player.localPlayer.m_playerCamera.transform;
                }else if (Player.spectatingPlayer)
                {
                    camMove = Player.spectatingPlayer.m_playerCamera.GetComponentInParent<CameraMovement>();
                    usedTransform = Player.spectatingPlayer.m_playerCamera.transform;
                }
                else
                {
                    return;
                }
            }
            // Only marker timers move forward here; the ping sinceChange values reset by
            // AddPingMarker are not advanced.
            for (int i = 0; i < markers.Length; i++)
            {
                if (!markers[i].active)
                {
                    continue;
                }
                float angle = Vector3.Angle(markers[i].markerObject.GetChild(0).position + Vector3.up - usedTransform.position, usedTransform.forward);

                markers[i].sinceChange += Time.deltaTime;
            }
        }
        public Marker GetLocalMarker()
        {
            return markers[m_LocalPlayerIndex];
        }
        /// <summary>
        /// Pushes slot data into the scene: active slots are shown at their stored position,
        /// markers upright and pings turned to face into the surface they hit. Inactive slots are
        /// not deactivated here; only their MarkerVisuals flag is cleared. It then redraws the map
        /// and hands the marker array, without pings, to the angle bar.
        /// </summary>
        public void SyncObjects()
        {
            for (int i = 0; i < markers.Length; i++)
            {
                if (markers[i].active)
                {
                    markers[i].markerObject.gameObject.SetActive(true);
                    markers[i].markerObject.position = markers[i].position;
                    markers[i].markerObject.rotation = Quaternion.identity;
                }
                else
                {
                    // A slot that was never placed has no cached markerVis and is left as it is.
                    if (markers[i].markerObject && markers[i].markerVis)
                        markers[i].markerVis.isActive = false;
                }
            }
            for (int i = 0; i < m_PingMarkers.Length; i++)
            {
                if (m_PingMarkers[i].active)
                {
                    m_PingMarkers[i].markerObject.gameObject.SetActive(true);
                    m_PingMarkers[i].markerObject.position = m_PingMarkers[i].position;
                    // For a hit on flat ground the normal is (0,1,0), so the ping's forward axis
                    // points straight down.
                    m_PingMarkers[i].markerObject.rotation = Quaternion.LookRotation(-m_PingMarkers[i].normal);
                }
                else
                {
                    if (m_PingMarkers[i].markerObject && m_PingMarkers[i].markerVis)
                        m_PingMarkers[i].markerVis.isActive = false;
                }
            }

            // The map redraw is skipped when no inventory UI instance exists.
            if (InventoryUI.instance)
                InventoryUI.instance.GetComponentInChildren<MapHandler>(true).ReDrawMarkers();

            AngleBarHandler.Instance.SetMarkers(markers);
        }
        public void AddPingMarker(Vector3 position, Vector3 normal)
        {
            // Offline the local player always uses slot 0.
            m_LocalPlayerIndex = m_NetworkHandler == null ? (byte)0 : m_NetworkHandler.LocalPlayer.PlayerTeamIndex;
            m_PingMarkers[m_LocalPlayerIndex].active = true;
            m_PingMarkers[m_LocalPlayerIndex].position = position;
            m_PingMarkers[m_LocalPlayerIndex].normal = normal;
            m_PingMarkers[m_LocalPlayerIndex].sinceChange = 0f;
            // Online the initial is the first character of the player's name, upper-cased.
            m_PingMarkers[m_LocalPlayerIndex].playerInitial = m_NetworkHandler == null ? "Z" : m_NetworkHandler.LocalPlayer.PlayerName[0].ToString().ToUpper();
            // The visuals are cached before SyncObjects so that its inactive branch can later
            // switch them off.
            m_PingMarkers[m_LocalPlayerIndex].markerVis = m_PingMarkers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<MarkerVisuals>();
            SyncObjects();
            // PlaceMarker runs after SyncObjects, once the object is active and in position.
            m_PingMarkers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<MarkerVisuals>().PlaceMarker();
            if (m_NetworkHandler != null)
            {
                m_NetworkHandler.ClientAddMarker(position, normal, MarkerType.Ping);
            }
            InventoryUI.instance.GetComponentInChildren<MapHandler>(true).ReDrawMarkers();

            // Stopping the visuals' coroutines cancels the pending removal from an earlier ping in
            // the same slot, so the countdown starts over. For example, pings at t=0 and t=3 leave
            // the slot cleared at t=8 rather than t=5.
            m_PingMarkers[m_LocalPlayerIndex].markerVis.StopAllCoroutines();

            // The removal coroutine runs on the ping's MarkerVisuals component, not on this
            // handler.
            m_PingMarkers[m_LocalPlayerIndex].markerVis.StartCoroutine(RemoveMarker(m_LocalPlayerIndex, 5f));
            OnAddedPing(position, true);
        }
         /// <summary>
         /// Invoked before the slot changes, so listeners still see the slot's previous contents.
         /// </summary>
         public Action<Vector3, Vector3> PlaceMarkerAction;
        public void AddMarker(Vector3 position, Vector3 normal)
        {

            PlaceMarkerAction?.Invoke(position, normal);

            m_LocalPlayerIndex = m_NetworkHandler == null ? (byte)0 : m_NetworkHandler.LocalPlayer.PlayerTeamIndex;
            markers[m_LocalPlayerIndex].active = true;
            markers[m_LocalPlayerIndex].position = position;
            markers[m_LocalPlayerIndex].normal = normal;
            markers[m_LocalPlayerIndex].sinceChange = 0f;
            markers[m_LocalPlayerIndex].playerInitial = m_NetworkHandler == null ? "Z" : m_NetworkHandler.LocalPlayer.PlayerName[0].ToString().ToUpper();
            markers[m_LocalPlayerIndex].markerVis = markers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<MarkerVisuals>();
            // The offline label is the Steam persona name when Steam is initialized and "Player"
            // otherwise; online it is the network player name.
            string playerName = "Player";
            if (SteamManager.Initialized)
            {
                playerName = SteamFriends.GetPersonaName();
            }
            markers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<TextMeshPro>().text = m_NetworkHandler == null ? playerName : m_NetworkHandler.LocalPlayer.PlayerName;
            SyncObjects();
            markers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<MarkerVisuals>().PlaceMarker();
            if (m_NetworkHandler != null)
            {
                m_NetworkHandler.ClientAddMarker(position, normal, MarkerType.Marker);
            }
            InventoryUI.instance.GetComponentInChildren<MapHandler>().ReDrawMarkers();
            // Unlike a ping, a marker gets no timed removal and stays until RemoveLocalMarker or
            // RemoveNetworkMarker clears it.
            OnAddedMarker(position, false);
        }
        /// <summary>
        /// Uses real time, so the delay is not affected by Time.timeScale. This clears the ping
        /// slot only.
        /// </summary>
        public IEnumerator RemoveMarker(byte index, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);

            m_PingMarkers[index].active = false;
            m_PingMarkers[index].position = Vector3.zero;
            m_PingMarkers[index].normal = Vector3.zero;
            m_PingMarkers[index].markerObject.GetComponentInChildren<MarkerVisuals>().TurnOff();
            SyncObjects();
        }
        /// <summary>
        /// Clears the slot from the last local placement, then tells the network handler, if there
        /// is one.
        /// </summary>
        public void RemoveLocalMarker()
        {
            markers[m_LocalPlayerIndex].active = false;
            markers[m_LocalPlayerIndex].position = Vector3.zero;
            markers[m_LocalPlayerIndex].normal = Vector3.zero;
            markers[m_LocalPlayerIndex].markerObject.GetComponentInChildren<MarkerVisuals>().TurnOff();
            SyncObjects();
            m_NetworkHandler?.ClientRemoveMarker();
        }

        /// <summary>
        /// Like a local ping, a teammate's ping is cleared after 5 seconds.
        /// </summary>
        public void AddNetworkPingMarker(TABGPlayerClient player, Vector3 pos, Vector3 normal)
        {
            byte index = player.PlayerTeamIndex;
            m_PingMarkers[index].active = true;
            m_PingMarkers[index].position = pos;
            m_PingMarkers[index].normal = normal;
            // The sender's colour goes onto the label text and is also stored on the slot.
            m_PingMarkers[index].markerObject.GetComponentInChildren<TextMeshPro>().color = player.Colour;
            m_PingMarkers[index].color = player.Colour;
            m_PingMarkers[index].markerObject.GetComponentInChildren<TextMeshPro>().text = player.PlayerName;
            m_PingMarkers[index].playerInitial = player.PlayerName[0].ToString().ToUpper();
            m_PingMarkers[index].markerVis = m_PingMarkers[index].markerObject.GetComponentInChildren<MarkerVisuals>();
            SyncObjects();
            m_PingMarkers[index].markerObject.GetComponentInChildren<MarkerVisuals>().PlaceMarker();

            // This gives the same restart-on-repeat behaviour as a local ping.
            m_PingMarkers[index].markerVis.StopAllCoroutines();
            m_PingMarkers[index].markerVis.StartCoroutine(RemoveMarker(index, 5f));

            OnAddedPing(pos, false);
        }

        /// <summary>
        /// Fills the sender's marker slot without starting a timer and without sending anything
        /// back.
        /// </summary>
        public void AddNetworkMarker(TABGPlayerClient player, Vector3 pos, Vector3 normal)
        {
            byte index = player.PlayerTeamIndex;
            markers[index].active = true;
            markers[index].position = pos;
            markers[index].normal = normal;
            markers[index].markerObject.GetComponentInChildren<TextMeshPro>().color = player.Colour;
            markers[index].color = player.Colour;
            markers[index].markerObject.GetComponentInChildren<TextMeshPro>().text = player.PlayerName;
            markers[index].playerInitial = player.PlayerName[0].ToString().ToUpper();
            markers[index].markerVis = markers[index].markerObject.GetComponentInChildren<MarkerVisuals>();
            SyncObjects();
            markers[index].markerObject.GetComponentInChildren<MarkerVisuals>().PlaceMarker();

            OnAddedMarker(pos, false);
        }
        /// <summary>
        /// Handles removals received from the network and does not notify the network handler.
        /// </summary>
        public void RemoveNetworkMarker(byte index)
        {
            markers[index].active = false;
            markers[index].position = Vector3.zero;
            markers[index].normal = Vector3.zero;
            markers[index].markerObject.GetComponentInChildren<MarkerVisuals>().TurnOff();
            SyncObjects();

        }
        private void OnAddedMarker(Vector3 pos, bool localPlayer)
        {
            // Plays the FMOD event once at the marker's world position; pings use their own event
            // below.
            FMODUnity.RuntimeManager.PlayOneShot(uiPlaceMarkerEvent, pos);
        }

        private void OnAddedPing(Vector3 pos, bool localPlayer)
        {
            FMODUnity.RuntimeManager.PlayOneShot(uiPlacePingEvent, pos);
        }
    }
}
