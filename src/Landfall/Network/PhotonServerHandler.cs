/*
 * Runs the client side of a networked match: it takes over the shared Photon client, clears
 * pre-placed scene cars and pickups, and asks the server for the world state once it starts. Each
 * frame, Update pumps the client, the game handler and the queued player updates, then spawns at
 * most one pending weapon. The handler keeps alive and dead player lists, team standings, spawned
 * weapons and cars, and the ring. Other components subscribe to its Action fields, which fire as
 * players, teams and scores change. LateUpdate watches for a lost connection, and the kick and
 * anti-cheat handlers act on incoming event parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace Landfall.Network
{
    public partial class PhotonServerHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the handler that woke most recently, so other code reaches the current
        /// match through this static.
        /// </summary>
        public static PhotonServerHandler instance;

        [SerializeField]
        private GameObject m_PlayerObject;

        [SerializeField]
        private GameObject m_SpectatorScreen;

        /// <summary>
        /// Only assigned by spawn code, so it stays null until a ring exists; SpawnRing relies on
        /// that to allow only one ring per handler.
        /// </summary>
        private GameObject m_SpawnedSpectatorScreen;

        private TheRing m_SpawnedRing;

        private Dropper m_SpawnedPlane;

        [SerializeField]
        private GameObject m_SpellDrop;

        [SerializeField]
        private Pickup m_SoulDrop;

        [SerializeField]
        private Pickup m_BombDrop;

        [SerializeField]
        private GameObject m_BombPlantedDrop;

        [SerializeField]
        private GameObject m_TheRing;

        [SerializeField]
        private GameObject m_Plane;

        [SerializeField]
        private Material m_enemyMaterial;

        [SerializeField]
        private GameObject m_BombExplosion;

        [SerializeField]
        private GameObject m_PlayerGraveStone;

        private GameObject m_SpawnedPlayer;

        private LootDatabase m_LootDatabase;

        private CarDatabase m_CarDatabase;

        private CurseDatabase m_CurseDatabase;

        private TABGMaterialDatabase m_MaterialDatabase;

        private LoadMainWorldSubScenesAsync m_SubScenesManager;

        private TeamMateNames m_TeammateNames;

        /// <summary>
        /// Filled in Awake from the soul and bomb pickup prefabs' item indexes, so these statics
        /// are valid only after a handler has woken.
        /// </summary>
        public static int SOUL_ITEM_INDEX;

        public static int BOMB_ITEM_INDEX;

        public static int BOMB_PLANTED_ITEM_INDEX;

        private TABGPlayerClient m_SpectatingPlayer;

        private TeamStandings m_TeamsAlive;

        /// <summary>
        /// Players move between these two lists; RemovePlayer takes a player out of whichever list
        /// holds it, checking the alive list first.
        /// </summary>
        private List<TABGPlayerClient> m_AlivePlayers;

        private List<TABGPlayerClient> m_DeadPlayers;

        /// <summary>
        /// Each entry pairs a spawned pickup with its network index; the spawn methods keep at most
        /// one entry per index by destroying an older one before adding.
        /// </summary>
        private List<NetworkGun> m_Weapons;

        private List<TABGCarClient> m_Cars;

        private bool m_Inited;

        private bool m_HasJumped;

        private ClientGameHandler m_GameHandler;

        private Action<TABGPlayerClient> m_OnPlayerSpawnedAction;

        private Action m_OnPlayersUpdatedAction;

        private Action m_OnTeamsUpdatedAction;

        private Action m_OnTeamMatesUpdatedAction;

        private Action m_OnTeamScoresChangedAction;

        private Action m_OnTeamBoardChangedAction;

        private Action<float> m_ShowScoreBoardForSecondsAction;

        private Action<byte, byte> m_OnShowPlacementAction;

        private Action<string> m_OnGameEndAction;

        private Action<string, int> m_OnKillAction;

        private Action<string> m_OnGlobalFeedAction;

        private Action<TABGPlayerClient, TABGPlayerClient, int> m_OnKillFeedAction;

        private Action m_OnSpectatorChangedAction;

        private Action<int> m_OnPingChangedAction;

        private Action<TABGPlayerClient, string> m_OnChatMessageRecieved;

        /// <summary>
        /// Static and shared; Awake takes it from PhotonServerConnector.Client, and Update calls
        /// its Run once per frame from then on.
        /// </summary>
        private static PhotonLoadBalancingClient m_Client;

        private ClientUpdateQueueHandler m_UpdateHandlerQueue;

        private string m_RoomName;

        private bool m_ShowDebug;

        private int framesToLog;

        /// <summary>
        /// Set when a kick event arrives, so LateUpdate does not flag the disconnect as a generic
        /// menu error or send the analytics event.
        /// </summary>
        private bool m_wasKicked;

        private float m_LastTimeStamp;

        private GameObject m_PlantedBomb;

        public Material EnemyMaterial => m_enemyMaterial;

        public GameObject PlayerObject => m_PlayerObject;

        /// <summary>
        /// Returns a new array copy on each read, so callers can iterate it while the live list
        /// changes.
        /// </summary>
        public TABGPlayerClient[] Players => m_AlivePlayers.ToArray();

        public TABGPlayerClient[] AllPlayers
        {
            get
            {
                // Alive players come first and dead players after them, in a freshly built array
                // each call.
                List<TABGPlayerClient> list = new List<TABGPlayerClient>(m_AlivePlayers);
                list.AddRange(m_DeadPlayers);
                return list.ToArray();
            }
        }

        public bool GameEnded { get; private set; }

        public bool IsSpectating => m_SpectatingPlayer != null;

        public TABGPlayerClient SpectatingPlayer => m_SpectatingPlayer;

        public TABGPlayerClient LocalPlayer { get; private set; }

        public bool DidSelfLeave { get; private set; }

        public GameMode CurrentGameMode { get; private set; }

        /// <summary>
        /// Runs before Start, so everything RequestInit and Update depend on is set up here. The
        /// room and the client must already exist when the scene loads.
        /// </summary>
        private void Awake()
        {
            instance = this;
            Time.timeScale = 1f;
            m_Client = PhotonServerConnector.Client;
            // The game mode comes from the room's custom properties, and BattleRoyale is used when
            // the room does not set it.
            if (m_Client.CurrentRoom.CustomProperties.ContainsKey(TABGKeys.GAMEMODE_KEY))
            {
                CurrentGameMode = (GameMode)m_Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY];
            }
            else
            {
                CurrentGameMode = GameMode.BattleRoyale;
            }
            m_RoomName = m_Client.CurrentRoom.Name;
            PhotonServerConnector.LastRoom = m_RoomName;
            if (!string.IsNullOrEmpty(m_Client.GameServerAddress))
            {
                // Stores a transformed form of the game server address in LastGameServerError: the
                // text before the first colon, with each dot replaced and the result prefixed with
                // "ERROR: ".
                PhotonServerConnector.LastGameServerError = "ERROR: " + m_Client.GameServerAddress.Replace(".", "010").Split(':')[0];
            }
            // The connector's network thread is stopped before this handler claims the client;
            // from then on the Run call in Update services the client.
            PhotonServerConnector.StopNetworkThread();
            m_Client.AssignServerHandler(this);
            // Cars and pickups already in the scene are removed here, in Awake, before Start sends
            // the world state request.
            DeleteObjects();
            AntiCheatClient.SetServerHandler(this);
            m_GameHandler = new ClientGameHandler(this);
            m_LootDatabase = LootDatabase.Instance;
            m_CarDatabase = CarDatabase.Instance;
            m_CurseDatabase = CurseDatabase.Instance;
            m_MaterialDatabase = TABGMaterialDatabase.Instance;
            m_AlivePlayers = new List<TABGPlayerClient>();
            m_DeadPlayers = new List<TABGPlayerClient>();
            m_TeamsAlive = new TeamStandings();
            m_Weapons = new List<NetworkGun>();
            m_Cars = new List<TABGCarClient>();
            // Queued player updates are later handed to HandlePlayerUpdate when Update calls the
            // queue's Run.
            m_UpdateHandlerQueue = new ClientUpdateQueueHandler(HandlePlayerUpdate);
            m_SubScenesManager = UnityEngine.Object.FindObjectOfType<LoadMainWorldSubScenesAsync>();
            Player.spectatingPlayer = null;
            // Copies the prefab item indexes into statics, so code without a handler reference can
            // recognise soul and bomb pickups.
            SOUL_ITEM_INDEX = m_SoulDrop.m_itemIndex;
            BOMB_ITEM_INDEX = m_BombDrop.m_itemIndex;
            ResultsStats.Reset();
        }

        private void Start()
        {
            // Start runs after every Awake in the scene has finished, so the request goes out once
            // this handler is fully initialised.
            RequestInit();
        }

        public bool IsShowingDebug => m_ShowDebug;

        private void Update()
        {
            // Unscaled time is used so that a long real-time stall is caught even when timeScale
            // is changed.
            float unscaledDeltaTime = Time.unscaledDeltaTime;
            if (unscaledDeltaTime > 5f)
            {
                Debug.Log("FREEZE FRAME DETECTED:    FRAME: " + Time.frameCount + " DELTA: " + unscaledDeltaTime);
            }
            // The order matters: network events are processed first, then the game handler, then
            // the queued player updates, all in the same frame.
            m_Client.Run();
            m_GameHandler.Run();
            m_UpdateHandlerQueue.Run();
            // The loop breaks after the first entry, so at most one pending weapon is spawned per
            // frame; this spreads a large batch of weapons over many frames.
            foreach (KeyValuePair<int, WeaponStub> item in m_weaponsToSpawn)
            {
                WeaponStub value = item.Value;
                SpawnWeapon(value.UniqueIdentifier, value.Index, value.Quantity, value.SpawnPosition);
                m_weaponsSpawnedThisFrame.Add(value);
                break;
            }
            // Spawned stubs are removed only after the foreach ends, because removing from the
            // dictionary while enumerating it would throw. Each removal uses the stub's Index as
            // the key.
            for (int num = m_weaponsSpawnedThisFrame.Count - 1; num >= 0; num--)
            {
                m_weaponsToSpawn.Remove(m_weaponsSpawnedThisFrame[num].Index);
                m_weaponsSpawnedThisFrame.RemoveAt(num);
            }
            if (IsSpectating)
            {
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    // In Deception, cycling the spectated player is limited to the local team. In
                    // other modes every player is a candidate.
                    bool onlyTeam = CurrentGameMode == GameMode.Deception;
                    SearchForNewSpectator(Additive: true, onlyTeam);
                }
                else if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    bool onlyTeam2 = CurrentGameMode == GameMode.Deception;
                    SearchForNewSpectator(Additive: false, onlyTeam2);
                }
            }
            // The H key dumps the peer's incoming and outgoing traffic statistics, but only while
            // traffic stats are enabled.
            if (m_Client.loadBalancingPeer.TrafficStatsEnabled && Input.GetKeyDown(KeyCode.H))
            {
                Debug.Log("IN : " + m_Client.loadBalancingPeer.TrafficStatsIncoming);
                Debug.Log("OUT: " + m_Client.loadBalancingPeer.TrafficStatsOutgoing);
            }
        }

        private void LateUpdate()
        {
            // This check repeats on every LateUpdate while the client stays disconnected. A leave
            // the player started is ignored, and any other disconnect goes through
            // Disconnect(false).
            if (m_Client.State == ClientState.Disconnected)
            {
                if (DidSelfLeave)
                {
                    return;
                }
                Debug.Log("Disconnected! " + m_Client.DisconnectedCause);
                // A kick already queued its own message box, so the generic disconnect error and
                // the analytics event are skipped for kicks.
                if (!m_wasKicked)
                {
                    PhotonServerConnector.MenuError = MenuError.Disconnect;
                    UnityEngine.Analytics.AnalyticsResult analyticsResult = UnityEngine.Analytics.AnalyticsEvent.Custom("ServerDisconnect", new Dictionary<string, object> { { "ID", m_RoomName } });
                    Debug.Log("Sent analytics: " + analyticsResult);
                }
                Disconnect(false);
            }
        }

        /// <summary>
        /// Sends operation 212 with sub-code 218 under key 19 and this client's player index under
        /// key 18. OnRingDeath uses the same operation with a different sub-code.
        /// </summary>
        private void RequestInit()
        {
            byte playerIndex = PhotonServerConnector.PlayerIndex;
            Debug.Log("Requesting WorldState! " + m_Client.UserId);
            byte[] subscribedPlayers = new byte[1] { playerIndex };
            Dictionary<byte, object> operationParameters = new Dictionary<byte, object>
            {
                { 19, (byte)218 },
                { 18, subscribedPlayers }
            };

            // The third argument is true here and in OnRingDeath.
            SendMessageToServer((TABGPhoton.Common.OperationCode)212, operationParameters, true);
        }

        /// <summary>
        /// Cars flagged DONT_DELETE_ME survive, and every Pickup is destroyed. Destroy takes effect
        /// at the end of the frame, so the objects still exist for the rest of Awake.
        /// </summary>
        private void DeleteObjects()
        {
            Car[] array = UnityEngine.Object.FindObjectsOfType<Car>();
            for (int num = array.Length - 1; num >= 0; num--)
            {
                if (!array[num].DONT_DELETE_ME)
                {
                    UnityEngine.Object.Destroy(array[num].gameObject);
                }
            }
            Pickup[] array2 = UnityEngine.Object.FindObjectsOfType<Pickup>();
            for (int num = array2.Length - 1; num >= 0; num--)
            {
                UnityEngine.Object.Destroy(array2[num].gameObject);
            }
        }

        private void SearchForSeats()
        {
            // Each seat's network index is its position in the array that FindObjectsOfType
            // returns. Every client therefore has to find the seats in the same order for the
            // indexes to match.
            Seat[] array = UnityEngine.Object.FindObjectsOfType<Seat>();
            for (int i = 0; i < array.Length; i++)
            {
                array[i].SetNetworkIndex(i);
            }
        }

        public TeamWrapper GetLocalTeam()
        {
            // Dereferences LocalPlayer, so this must not be called before SpawnLocalPlayer has
            // run.
            return m_TeamsAlive.GetTeamWithIndex(LocalPlayer.GroupIndex);
        }

        public TeamStandings GetTeamStandings()
        {
            return m_TeamsAlive;
        }

        public TeamWrapper GetPlayersInTeam(byte teamIndex)
        {
            return m_TeamsAlive.GetTeamWithIndex(teamIndex);
        }

        public TABGPlayerClient GetPlayer(byte index)
        {
            // Searches only the alive list and returns null when no alive player has that index;
            // dead players are never found here.
            return m_AlivePlayers.Find((TABGPlayerClient p) => p.PlayerIndex == index); 
        }

        public int GetTeamsAlive()
        {
            return m_TeamsAlive.GetNumberOfTeams();
        }

        public int GetPlayersAlive()
        {
            return m_AlivePlayers.Count;
        }

        public void AddOnChatMessagerecievedAction(Action<TABGPlayerClient, string> a)
        {
            m_OnChatMessageRecieved += a;
        }

        public void RemoveOnChatMessagerecievedAction(Action<TABGPlayerClient, string> a)
        {
            m_OnChatMessageRecieved -= a;
        }

        /// <summary>
        /// Unlike the other registration methods, this one assigns instead of combining, so only
        /// the most recently passed callback is kept.
        /// </summary>
        public void AddOnScoresChangedAction(Action a)
        {
            m_OnTeamBoardChangedAction = a;
        }

        public void AddOnSpectatorChangedAction(Action a)
        {
            m_OnSpectatorChangedAction += a;
        }

        public void AddOnPingChangedAction(Action<int> a)
        {
            m_OnPingChangedAction += a;
        }

        public void AddOnTeamScoresChanged(Action a)
        {
            m_OnTeamScoresChangedAction += a;
        }

        public void AddOnTeamMatesChangedAction(Action a)
        {
            m_OnTeamMatesUpdatedAction += a;
        }

        public void AddOnPlayerSpawnedAction(Action<TABGPlayerClient> a)
        {
            m_OnPlayerSpawnedAction += a;
        }

        public void AddOnPlayersUpdatedAction(Action a)
        {
            m_OnPlayersUpdatedAction += a;
        }

        public void AddOnTeamsUpdatedAction(Action a)
        {
            m_OnTeamsUpdatedAction += a;
        }

        public void AddOnGlobalFeedChangedAction(Action<string> a)
        {
            m_OnGlobalFeedAction += a;
        }

        public void AddOnKillFeedChangedAction(Action<TABGPlayerClient, TABGPlayerClient, int> a)
        {
            m_OnKillFeedAction += a;
        }

        public void AddOnKillEvent(Action<string, int> a)
        {
            // Delegate.Combine gives the same result as the += used by the other registration
            // methods.
            m_OnKillAction = (Action<string, int>)Delegate.Combine(m_OnKillAction, a);
        }

        public void AddShowScoreBoardAction(Action<float> a)
        {
            m_ShowScoreBoardForSecondsAction += a;
        }

        public void AddOnGameEnd(Action<string> a)
        {
            m_OnGameEndAction += a;
        }

        public void AddOnPlacementGiven(Action<byte, byte> a)
        {
            m_OnShowPlacementAction += a;
        }

        private void UpdateDebug()
        {
            // Applies the current m_ShowDebug flag to every alive player. Dead players are left in
            // whatever debug state they already had.
            int count = m_AlivePlayers.Count;
            
            for (int i = 0; i < count; i++)
            {
                TABGPlayerClient tABGPlayerClient = m_AlivePlayers[i];
                if (m_ShowDebug)
                {
                    tABGPlayerClient.ShowDebug();
                }
                else
                {
                    tABGPlayerClient.HideDebug();
                }
            }
        }

        /// <summary>
        /// Spawns a ring in, based on our rules
        /// </summary>
        /// <param name="settings">Sizes and speeds of the ring for each phase, and the base time</param>
        public void SpawnRingIn(RingSettings settings)
        {
            // The settings are copied into locals so the closure captures these values rather than
            // the settings object.
            float spawnWaitTime = settings.SpawnWaitTime;
            float[] sizes = settings.Sizes;
            float[] speeds = settings.Speeds;
            float baseTime = settings.BaseTime;
            Action p = delegate
            {
                SpawnRing(sizes, speeds, baseTime);
            };
            // A zero-second realtime wait defers SpawnRing to a later coroutine step instead of
            // running it inside this call.
            StartCoroutine(WaitThen(0f, p));
        }

        private void SpawnRing(float[] sizes, float[] speeds, float baseTime)
        {
            // A second ring is refused with an error, and the one already spawned stays in use.
            if (m_SpawnedRing != null)
            {
                Debug.LogError("Trying to spawn several rings, not allowed...");
                return;
            }
            m_SpawnedRing = UnityEngine.Object.Instantiate(m_TheRing).GetComponent<TheRing>();
            m_SpawnedRing.ringSizes = sizes;
            m_SpawnedRing.ringSpeeds = speeds;
            m_SpawnedRing.SetBaseTime(baseTime);
            // When the ring reports its death, OnRingDeath sends the matching message to the
            // server.
            m_SpawnedRing.AddOnRingDeathAction(OnRingDeath);
        }

        private IEnumerator<WaitForSecondsRealtime> WaitThen(float t, Action p)
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so the delay is the same even if time
            // is slowed or paused.
            yield return new WaitForSecondsRealtime(t);
            p();
        }

        private IEnumerator<YieldInstruction> WaitFramesThen(int frames, Action p)
        {
            // Yielding null waits one frame per loop pass. A count of zero or less runs p on the
            // coroutine's first step.
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            p();
        }

        private Car GetCarPrefab(int carIndex)
        {
            CarDataEntry dataEntry = m_CarDatabase.GetDataEntry(carIndex);
            // An Index of int.MinValue marks an entry the database could not find, and it is
            // turned into a null prefab here.
            if (dataEntry.Index == int.MinValue)
            {
                return null;
            }
            return dataEntry.prefab.GetComponent<Car>();
        }

        private Car SpawnCar(int carIndex, Vector3 carPos, Quaternion carRot)
        {
            Car component = UnityEngine.Object.Instantiate(m_CarDatabase.GetDataEntry(carIndex).prefab, carPos, carRot).GetComponent<Car>();
            // Shifts the root by the gap between the root and mainRig, so a mainRig that moves
            // with the root lands on carPos. For example, with carPos (10,0,0) and mainRig at
            // (10,2,1), the root moves to (10,-2,-1) and mainRig ends at (10,0,0).
            component.transform.position += component.transform.position - component.mainRig.position;
            return component;
        }

        private GameObject SpawnItem(int type, int index, int quantity, Vector3 pos)
        {
            // Repeats until no entry with this index remains, removing every earlier weapon with
            // it and destroying each one's pickup object.
            for (NetworkGun networkGun = FindWeapon(index); networkGun != null; networkGun = FindWeapon(index))
            {
                Debug.Log("Duplicate Weapon " + index);
                m_Weapons.Remove(networkGun);
                if (networkGun.PickUpGun)
                {
                    UnityEngine.Object.Destroy(networkGun.PickUpGun.gameObject);
                }
            }
            GameObject gameObject = UnityEngine.Object.Instantiate(m_LootDatabase.GetDataEntry(type).prefab);
            if (gameObject == null)
            {
                Debug.LogError("Cannot find loot with ID: " + type);
                return null;
            }
            // Items from this path are made kinematic, so physics does not move them. SpawnWeapon
            // does not do this.
            gameObject.GetComponent<Rigidbody>().isKinematic = true;
            gameObject.transform.position = pos;
            Pickup component = gameObject.GetComponent<Pickup>();
            component.m_quanitity = quantity;
            component.InitNetworkIndex(index);
            NetworkGun item = new NetworkGun(component, index, type);
            m_Weapons.Add(item);
            return gameObject;
        }

        private void ActivateAllWeapons()
        {
            // Dereferences each PickUpGun, so every entry in m_Weapons must still have a live
            // pickup when this runs.
            foreach (NetworkGun weapon in m_Weapons)
            {
                weapon.PickUpGun.gameObject.SetActive(value: true);
            }
        }

        private void RespawnVisualCar(TABGCarClient oldCar)
        {
            // If the car already has a visual, only its seats are rebound. Otherwise a new visual
            // is built at the world origin.
            if (oldCar.CarReference != null)
            {
                Seat[] componentsInChildren = oldCar.CarReference.GetComponentsInChildren<Seat>();
                oldCar.UpdateSeats(componentsInChildren);
                return;
            }
            Car car = SpawnCar(oldCar.CarIdentifier, Vector3.zero, Quaternion.identity);
            oldCar.UpdateVisualCar(car);
            Seat[] componentsInChildren2 = car.GetComponentsInChildren<Seat>();
            oldCar.UpdateSeats(componentsInChildren2);
        }

        private TABGCarClient RespawnVisualCar(int index, Vector3 pos, Quaternion rot, float health)
        {
            // Looks up the car by its network CarIndex. CarIdentifier, used below, is the database
            // entry to spawn.
            TABGCarClient tABGCarClient = m_Cars.Find((TABGCarClient c) => c.CarIndex == index);
            if (tABGCarClient == null)
            {
                Debug.LogError("Cant find car to replicate: " + index);
                return null;
            }
            if (tABGCarClient.CarReference != null)
            {
                Seat[] componentsInChildren = tABGCarClient.CarReference.GetComponentsInChildren<Seat>();
                tABGCarClient.UpdateSeats(componentsInChildren);
                return tABGCarClient;
            }
            Car car = SpawnCar(tABGCarClient.CarIdentifier, pos, rot);
            tABGCarClient.UpdateVisualCar(car);
            Seat[] componentsInChildren2 = car.GetComponentsInChildren<Seat>();
            tABGCarClient.UpdateSeats(componentsInChildren2);
            return tABGCarClient;
        }

        private void SpawnGraveStone(string playerName, Vector3 position, string deathPhrase, int kills)
        {
        }

        private GameObject SpawnWeapon(int type, int index, int quantity, Vector3 pos)
        {
            // An unknown loot type is skipped silently and returns null, without the error logged
            // further down.
            if (!m_LootDatabase.HasDataEntry(type))
            {
                return null;
            }
            GameObject gameObject = UnityEngine.Object.Instantiate(m_LootDatabase.GetDataEntry(type).prefab);
            if (gameObject == null)
            {
                Debug.LogError("Cannot find loot with ID: " + type);
                return null;
            }
            gameObject.transform.position = pos;
            Pickup component = gameObject.GetComponent<Pickup>();
            component.InitNetworkIndex(index);
            // If the prefab's stored item index disagrees with the requested type, the error is
            // logged and the requested type wins.
            if (component.m_itemIndex != type)
            {
                Debug.LogError("Item index is wrong, Is: " + component.m_itemIndex + " Excpecting: " + type);
                component.m_itemIndex = type;
            }
            component.m_quanitity = quantity;
            component.SpawnStrip();
            // Pickups marked for network sync get a ProjectileSyncWatcher, fetched by
            // FetchComponent and set up with the same network index.
            if (component.NetworkSyncThis)
            {
                component.gameObject.FetchComponent<ProjectileSyncWatcher>().Init(index, true);
            }
            NetworkGun networkGun = new NetworkGun(component, index, type);
            // An existing weapon with the same index is replaced, and its pickup object destroyed,
            // before the new one is registered. Only one match is removed here, where SpawnItem
            // keeps removing until none are left.
            NetworkGun networkGun2 = FindWeapon(index);
            if (networkGun2 != null)
            {
                m_Weapons.Remove(networkGun2);
                if (networkGun2.PickUpGun)
                {
                    UnityEngine.Object.Destroy(networkGun2.PickUpGun.gameObject);
                }
            }
            m_Weapons.Add(networkGun);
            return gameObject;
        }

        public void RemoveSyncWatcher(int index)
        {
            if (m_ProjectileSyncInPlay.ContainsKey(index))
            {
                m_ProjectileSyncInPlay.Remove(index);
            }
        }

        public void AddSyncWatcher(ProjectileSyncWatcher watcher)
        {
            Debug.Log("Adding syncwatcher: " + watcher.name + " ID: " + watcher.WatcherIndex);
            // A new index is added. An existing entry is overwritten only when the index is
            // positive, so a duplicate with index zero or below keeps the first watcher and logs
            // an error.
            if (!m_ProjectileSyncInPlay.ContainsKey(watcher.WatcherIndex))
            {
                m_ProjectileSyncInPlay.Add(watcher.WatcherIndex, watcher);
            }
            else if (watcher.WatcherIndex > 0)
            {
                m_ProjectileSyncInPlay[watcher.WatcherIndex] = watcher;
            }
            else
            {
                Debug.LogError("Trying to add projkectile watcher but already exist!");
            }
        }

        private void AddPlayer(TABGPlayerClient newPlayer)
        {
            m_AlivePlayers.Add(newPlayer);
            AddTeam(newPlayer);
            if (m_OnPlayersUpdatedAction != null)
            {
                m_OnPlayersUpdatedAction();
            }
        }

        private void AddTeam(TABGPlayerClient client)
        {
            // AddTeam on the standings returns the team for this group index, and the player is
            // added to it. The team listeners then fire, and the board listener after them.
            m_TeamsAlive.AddTeam(client.GroupIndex).AddPlayerToTeam(client);
            if (m_OnTeamsUpdatedAction != null)
            {
                m_OnTeamsUpdatedAction();
            }
            if (m_OnTeamBoardChangedAction != null)
            {
                m_OnTeamBoardChangedAction();
            }
        }

        private void RemovePlayerFromTeam(TABGPlayerClient player)
        {
            // Once the game has ended, team standings are frozen so the final board stays as it
            // was.
            if (GameEnded)
            {
                return;
            }
            byte groupIndex = player.GroupIndex;
            TeamWrapper teamWithIndex = m_TeamsAlive.GetTeamWithIndex(groupIndex);
            if (teamWithIndex != null)
            {
                teamWithIndex.RemovePlayerFromTeam(player);
                // A team is removed as soon as its last player leaves, which lowers the
                // GetTeamsAlive count.
                if (teamWithIndex.PlayersInTeam.Count <= 0)
                {
                    RemoveTeam(groupIndex);
                }
            }
            // The board callback fires even when no team matched the player's group index.
            if (m_OnTeamBoardChangedAction != null)
            {
                m_OnTeamBoardChangedAction();
            }
        }

        private void RemoveTeam(byte team)
        {
            m_TeamsAlive.RemoveTeam(team);
            if (m_OnTeamsUpdatedAction != null)
            {
                m_OnTeamsUpdatedAction();
            }
        }

        private void RemovePlayer(TABGPlayerClient player, bool destroyPlayer = false)
        {
            // Only the player lists change here. Team membership is handled separately by
            // RemovePlayerFromTeam.
            if (m_AlivePlayers.Contains(player))
            {
                m_AlivePlayers.Remove(player);
            }
            else if (m_DeadPlayers.Contains(player))
            {
                m_DeadPlayers.Remove(player);
            }
            if (destroyPlayer && player.PlayerObject != null)
            {
                UnityEngine.Object.Destroy(player.PlayerObject);
            }
            if (m_OnPlayersUpdatedAction != null)
            {
                m_OnPlayersUpdatedAction();
            }
        }

        public void SpawnLocalPlayer(byte playerIndex, byte groupIndex, Vector3 pos, float rot, bool dev, int overrideColour = -1)
        {
            string playerTitleData = PlayFabManager.GetPlayerTitleData(PlayfabKeys.COLOUR_KEY);
            // The colour comes from the player's PlayFab title data and defaults to 0 when it is
            // empty. A value that is not an integer makes int.Parse throw.
            int colour = ((!string.IsNullOrEmpty(playerTitleData)) ? int.Parse(playerTitleData) : 0);
            Debug.Log("Spawning LocalPlayer with groupIndex: " + groupIndex);
            // -1 is the sentinel for no override, and any other value replaces the stored colour.
            if (overrideColour != -1)
            {
                colour = overrideColour;
            }
            GameObject gameObject = UnityEngine.Object.Instantiate(m_PlayerObject, pos, Quaternion.Euler(0f, rot, 0f));
            gameObject.name = "(LOCAL)" + playerIndex + " : " + PhotonServerConnector.PlayerName;
            // LocalPlayer must be set before AddPlayer and before SpawnRemotePlayer or
            // GetLocalTeam is called, because those read its group index.
            LocalPlayer = new TABGPlayerClient(PhotonServerConnector.PlayerName, playerIndex, groupIndex, dev, colour);
            LocalPlayer.UpdateObject(gameObject);
            gameObject.FetchComponent<NetworkPlayer>().GetControl(this, control: true, LocalPlayer);
            PlayerMaterialSwapper component = gameObject.GetComponent<PlayerMaterialSwapper>();
            if (CurrentGameMode == GameMode.Deception)
            {
                component.SetMaterial(m_MaterialDatabase.GetDeceptionMaterial(colour));
            }
            AddPlayer(LocalPlayer);
            m_SpawnedPlayer = gameObject;
            CharacterGearHandler component2 = m_SpawnedPlayer.GetComponent<CharacterGearHandler>();
            // Without a gear handler the method returns early, so gear is never applied and the
            // spawned callback does not fire.
            if (component2 == null)
            {
                Debug.LogError("No GearHandler can be found on player: " + PhotonServerConnector.PlayerName, m_SpawnedPlayer);
                return;
            }
            // Gear data is a comma-separated list of integers. For example, "3,0,12" becomes
            // [3,0,12], and an empty or non-numeric entry makes int.Parse throw.
            int[] array = Array.ConvertAll(PhotonServerConnector.PlayerGearData.Split(','), (string g) => int.Parse(g));
            LocalPlayer.AssignGearData(array);
            component2.RemoveAllGear();
            component2.AttachGear(array);
            // The players-updated listeners fire a second time here, after AddPlayer already fired
            // them, so they see the player with gear assigned.
            if (m_OnPlayersUpdatedAction != null)
            {
                m_OnPlayersUpdatedAction();
            }
            if (m_OnPlayerSpawnedAction != null)
            {
                m_OnPlayerSpawnedAction(LocalPlayer);
            }
        }

        private void SpawnRemotePlayer(string playerName, byte playerIndex, byte groupIndex, int[] gearData, bool dev, int colour, int weapon = int.MaxValue)
        {
            // Creates only the client-side record; no GameObject is spawned for the remote player
            // here.
            TABGPlayerClient tABGPlayerClient = new TABGPlayerClient(playerName, playerIndex, groupIndex, dev, colour);
            AddPlayer(tABGPlayerClient);
            // Reads LocalPlayer.GroupIndex, so remote players can only be added after the local
            // player has spawned.
            if (groupIndex == LocalPlayer.GroupIndex && m_OnTeamMatesUpdatedAction != null)
            {
                m_OnTeamMatesUpdatedAction();
            }
            tABGPlayerClient.AssignGearData(gearData);
            tABGPlayerClient.ChangeWeaponType(weapon);
        }

        private void AssignPlayersTeamIndex()
        {
            byte thisGroup = LocalPlayer.GroupIndex;
            // The local player is included because their own group matches. Teammates are sorted
            // by PlayerIndex, so each client computes the same order.
            List<TABGPlayerClient> list = m_AlivePlayers.FindAll((TABGPlayerClient p) => p.GroupIndex == thisGroup);
            list = list.OrderBy((TABGPlayerClient g) => g.PlayerIndex).ToList();
            byte b = (byte)list.Count;
            // Slots 0 to 3 are assigned in PlayerIndex order. For example, players 7, 2 and 5 get
            // slots 2, 0 and 1, and any fifth or later teammate gets no slot.
            if (list.Count > 4)
            {
                Debug.Log("More players in a single team than 4 Just doing the first 4 for now...");
                b = 4;
            }
            for (byte b2 = 0; b2 < b; b2++)
            {
                list[b2].SetPlayerTeamIndex(b2);
            }
        }

        private void OnRingDeath()
        {
            // Reports the ring death for the local player through the same operation 212 that
            // RequestInit uses, with sub-code 180 under key 19.
            byte[] subscribedPlayers = new byte[1] { LocalPlayer.PlayerIndex };
            Dictionary<byte, object> operationParameters = new Dictionary<byte, object>
            {
                { 18, subscribedPlayers },
                { 19, (byte)180 }
            };

            SendMessageToServer((TABGPhoton.Common.OperationCode)212, operationParameters, true);
        }

        private void SyncRing(float timeTravelled)
        {
            // Both ring sync methods assume a ring has already been spawned, since m_SpawnedRing
            // is dereferenced without a check.
            m_SpawnedRing.SyncTime(timeTravelled);
        }

        private void GiveRingNewState(byte newState, Vector3 pos, float size)
        {
            m_SpawnedRing.SyncRing(newState, pos, size);
        }

        public void HandleACMessage(EventData data)
        {
            byte[] data2;
            ushort num = 0;
            // Parameter 17 holds a two-byte length prefix, read little-endian by BinaryReader,
            // followed by that many payload bytes. ReadBytes returns fewer bytes if the buffer is
            // shorter than the prefix says.
            using (MemoryStream input = new MemoryStream((byte[])data.Parameters[17]))
            {
                using (BinaryReader binaryReader = new BinaryReader(input))
                {
                    num = binaryReader.ReadUInt16();
                    data2 = binaryReader.ReadBytes(num);
                }
            }

            AntiCheatClient.OnData(data2);
            Debug.Log("Handling AC message");
            // After the payload reaches AntiCheatClient, its bytes are logged in the form of a C#
            // byte array literal.
            StringBuilder stringBuilder = new StringBuilder("new byte[] { ");
            byte[] array = data2;
            foreach (byte b in array)
            {
                stringBuilder.Append(b + ", ");
            }
            stringBuilder.Append("}");
            Debug.Log(stringBuilder.ToString());
        }

        public void HandleKickMessage(EventData data)
        {
            Debug.Log("Handling kick message");
            // Parameter 12 is read and discarded; the cast still throws if it is missing or not a
            // byte.
            _ = (byte)data.Parameters[12];
            KickMessage kickMessage = (KickMessage)(byte)data.Parameters[9];
            // Set before the message is built, so the LateUpdate that follows the disconnect
            // already knows this was a kick.
            m_wasKicked = true;
            string message = "";
            switch (kickMessage)
            {
                case KickMessage.Kick_Auth_Invalid:
                    message = ErrorMessages.KICK_INVALID_AUTH;
                    break;
                case KickMessage.Kick_Ban:
                    message = ErrorMessages.KICK_BAN;
                    break;
                case KickMessage.Kick_Cache_Invalid:
                    message = ErrorMessages.KICK_CACHE_INVALID;
                    break;
                case KickMessage.Kick_Cache_Timeout:
                    message = ErrorMessages.KICK_CACHE_TIMEOUT;
                    break;
                case KickMessage.Kick_Timeout1:
                    message = ErrorMessages.KICK_TIMEOUT_1;
                    break;
                case KickMessage.Kick_Timeout15:
                    message = ErrorMessages.KICK_TIMEOUT_15;
                    break;
                case KickMessage.Kick_Agent_Turned_Off:
                    message = ErrorMessages.KICK_AGENT_TURNED_OFF;
                    break;
                case KickMessage.Kick_FirstTimeUsingThisCheat:
                    message = ErrorMessages.KICK_FIRST_TIME_USING_CHEAT;
                    break;
                case KickMessage.Kick_FirstTimeUsingThisCheat_After:
                    message = ErrorMessages.KICK_FIRST_TIME_USING_CHEAT_After;
                    break;
            }
            // A kick reason not listed in the switch leaves the message empty, and the empty
            // string is still queued to the message box.
            Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(message, null);
            Debug.Log("Received kickmessage: " + kickMessage);
        }
    }
}
