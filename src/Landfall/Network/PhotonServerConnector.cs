/*
 * Runs the menu side of online play: it loads region server addresses from PlayFab title data or a
 * built-in fallback, connects a Photon load-balancing client to the chosen region, and keeps a
 * Steam lobby in step with region, match mode and gear. Starting a game runs Photon random
 * matchmaking filtered on mode settings; in a room, SendInitRequest sends a binary player record
 * with a cached Steam auth ticket, and HandlePlayerRoomInit reads the server's reply to either
 * retry matchmaking or store the assigned indices and load the scene for the room's game mode. The
 * client, Steam lobby, ticket and matchmaking settings are static, so they outlive scene reloads,
 * and PlayerPrefs carries region, match mode, last room and login key between sessions. Timeouts
 * and retries run as coroutines, with at most one timeout hook pending at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.MultiplayerModels;
using Steamworks;
using TABGPhoton.Common;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Linq;
using static Battlepass;
using EntityKey = PlayFab.DataModels.EntityKey;
using Item = PlayFab.ClientModels.Item;
using Landfall.StockMarket;
using Landfall.TABG.UI;
using PlayFab.EconomyModels;
using Landfall.TABG.UI.MainMenu;

namespace Landfall.Network
{
    public class PhotonServerConnector : MonoBehaviour
    {
        /// <summary>
        /// Fallback region map that OnIPListRecieved switches to when title data holds no IP list.
        /// </summary>
        private static Dictionary<string, string> _regionIPDicBACKUP = new Dictionary<string, string>() 
        {
            { Region.US_WEST.ToString(), "203.0.113.10"},
            { Region.US_EAST.ToString(), "203.0.113.11"},
            { Region.EU.ToString(), "203.0.113.12"},
            { Region.AS.ToString(), "203.0.113.13"},
            { Region.Test.ToString(), "203.0.113.12"}
        };
    
        /// <summary>
        /// Region name to server address, filled by OnIPListRecieved. Its enumeration order is the
        /// order InitRegionDropdown lists, so a dropdown index and a position in this dictionary
        /// name the same region in SetRegion, RegionSwitch, LoadSavedRegion and the ping results.
        /// </summary>
        private static Dictionary<string, string> _regionIPDic = new Dictionary<string, string>();
    
        /// <summary>
        /// Static so the Steam group survives a return to the menu scene; Awake points it at the
        /// new connector and Start creates one only when it is null, for instance after GoOffline.
        /// </summary>
        private static ClientSteamLobby m_SteamLobby;
        /// <summary>
        /// Matchmaking retries RetryMatchmaking allows before the failure message sends the player
        /// back to the menu.
        /// </summary>
        private const int NUMBER_OF_MAX_ATTEMPTS = 10;
        /// <summary>
        /// Seconds PingRoutine waits for a ping before treating the region as unreachable.
        /// </summary>
        private const int TIMEOUT_AFTER_SECONDS = 10;
        /// <summary>
        /// Holding the callback object keeps the Steam ticket-response registration alive for this
        /// connector.
        /// </summary>
        private Callback<GetAuthSessionTicketResponse_t> m_TicketResponseCallback;

        /// <summary>
        /// Ticket handles still waiting for a Steam response, each mapped to the buffer Steam fills
        /// with that ticket; OnTicketResponse empties it once one ticket succeeds.
        /// </summary>
        private static Dictionary<uint, byte[]> m_RequestedSteamTickets = new Dictionary<uint, byte[]>();
        /// <summary>
        /// The first successful ticket stays cached for the rest of the process and is reused by
        /// every later RequestSteamTicket call, so Steam is asked only while m_HasTicket is false.
        /// </summary>
        private static KeyValuePair<uint,byte[]> m_SteamTicket;
        private static bool m_HasTicket;
        private static bool m_ShowedModWarning;

        /// <summary>
        /// Pending rejoin wait started by CheckForRejoin; a new rejoin stops the old one first so
        /// only one deferred JoinRoom is queued.
        /// </summary>
        private Coroutine m_WaitingCoroutine;
        /// <summary>
        /// Set while trying to get back into LastRoom; SendInitRequest sends it to the server,
        /// SearchForMatch clears it and CheckRejoiningFailed consumes it.
        /// </summary>
        private bool m_Rejoining;
        /// <summary>
        /// True once ConnectedToRegion has run for the current client; ResetPlayersOnline clears it
        /// on each region switch, and MakeStartButtonInteractable keeps Start disabled while it is
        /// false.
        /// </summary>
        private bool m_Connected;
        public static bool SHOWED_TEST { get; private set; }

        public static bool IsNetworkMatch { get; private set; }

        /// <summary>
        /// Comma-separated gear indices built by OnAddedGear and shared with lobby members.
        /// </summary>
        public static string PlayerGearData { get; private set; }

        /// <summary>
        /// Logs and returns null for a region missing from the current map.
        /// </summary>
        public static string GetRegionIP(string region)
        {
            if (!_regionIPDic.ContainsKey(region))
            {
                Debug.LogError($"Region: {region} Is not setup!");
                return null;
            }
            return _regionIPDic[region]; 
        }
        private Coroutine m_TimeOutHook;
        
        /// <summary>
        /// Callback for the outstanding Steam ticket request; each request overwrites it, so only
        /// the most recent caller receives the ticket.
        /// </summary>
        private Action<string> m_OnConnectAction; 
        public static string PlayerName { get; private set; }
        public static string PlayFabID { get; private set; }
        /// <summary>
        /// Assigned from the server's accepted init reply in HandlePlayerRoomInit, together with
        /// GroupIndex.
        /// </summary>
        public static byte PlayerIndex { get; private set; }
        public static byte GroupIndex { get; private set; }
        [SerializeField] private Button m_ConnectButton;
        [SerializeField] private Button m_ConnectEuropeButton;
        [SerializeField] private Button m_ConnectLocalButton;
        [SerializeField] private Button m_StartButton;
        [SerializeField] private Button m_LeaveGroupButton;
        [SerializeField] private Button m_HostPrivateGameButton;
        [SerializeField] private Button m_JoinPrivateGameButton;

        [SerializeField] private Button m_SearchPrivateGameButton;
        [SerializeField] private Button m_PrivateGameBackButton;
        [SerializeField] private TMP_Dropdown m_RegionDropdown;
        [SerializeField] private TMP_Dropdown m_MatchModeDropdown;
        /// <summary>
        /// When set, the next RegionSwitch call is swallowed and the flag cleared, so SetRegion can
        /// move the dropdown without reconnecting.
        /// </summary>
        private bool m_DontRegionCallback;
        [SerializeField] private InputField m_IPAddressField;
        [SerializeField] private TMP_InputField m_PrivateGameCodeInput;
        [SerializeField] private TextMeshProUGUI m_PlayersInLobbyText;
        [SerializeField] private TextMeshProUGUI m_NumberOfPlayersOnRegionText;
        [SerializeField] private CharacterGearHandler m_LocalPlayerGear;
        [SerializeField] private GameObject m_GameModeSelectorObject;

        [SerializeField] private Toggle m_FillUpSquadToggle;

        [SerializeField] private DripMenu m_dripMenu; 
        [SerializeField] private BattlepassPreviewUI m_battlePassPreviewUI;
        [SerializeField] private BattlepassPreviewUI m_EndScreenbattlePassPreviewUI;
        [SerializeField] private ItemPopup m_ItemPopup;
        [SerializeField] private Button m_BrawlGameModeButton;
        [SerializeField] private Button m_BombGameModeButton;
        [SerializeField] private Button m_DeceptionGameModeButton;
        
        public static PlayFab.DataModels.EntityKey EntityKey { get; private set; }
        
        /// <summary>
        /// Replaced by every TryConnect; static so the connection outlives scene loads.
        /// </summary>
        public static PhotonLoadBalancingClient Client { get; private set; }

        [SerializeField] private WaitingForMatchmakingUIHandler m_MatchmakingUIHandler;
        
        /// <summary>
        /// Address of the selected region, looked up fresh on each read.
        /// </summary>
        private string CurrentIP => GetRegionIP(m_currentRegion);

        public string CurrentRegion => m_currentRegion;
        public MatchMode CurrentMatchMode => m_MatchmakingSettings.MatchMode;
        public GameMode CurrentGameMode => m_MatchmakingSettings.GameMode;
        private ExitGames.Client.Photon.LoadBalancing.TypedLobby m_TABG_TypedLobby = new ExitGames.Client.Photon.LoadBalancing.TypedLobby("tabgLobby", LobbyType.SqlLobby);
        public static MenuError MenuError { get; set; }
        [SerializeField] private PlayerVisibility m_VisiblePlayers;
        /// <summary>
        /// Static so match mode, game mode, fill-squad flag and private code carry across scene
        /// reloads; RefreshMatchModeDropdown, MatchModeSwitch and LoadSavedMatchMode keep its
        /// MatchMode in line with the dropdown.
        /// </summary>
        private static MatchmakingSettings m_MatchmakingSettings;

        /// <summary>
        /// Set once the server accepts this client in HandlePlayerRoomInit; after that further init
        /// requests and init events are ignored.
        /// </summary>
        private bool m_Inited;

        /// <summary>
        /// Guards StartGame against starting a second search; cleared by OnStoppedSearching and
        /// OnConnectionFailed.
        /// </summary>
        private bool m_WaitingForGame;

        private int m_NumberOfConnectionAttempts;
        /// <summary>
        /// Static, so modes hidden for squad size stay hidden after a scene reload until
        /// ValidateMatchMode includes them again.
        /// </summary>
        private static List<MatchMode> m_ExcludedMatchModes = new List<MatchMode>();
        private static List<string> m_MapBlackList = new List<string>();

        private string m_currentRegion;
        /// <summary>
        /// PlayerPrefs keys; values stored under them persist across sessions, and an empty
        /// LastRoom string means there is nothing to rejoin.
        /// </summary>
        private const string LAST_JOINED_ROOM_KEY = "LastRoom";
        private const string LAST_JOINED_GAME_SERVER_KEY = "LastGameServer";
        private const string LAST_LOGIN_KEY = "LastLoginKey";
        private const string GRAVE_STONE_KEY = "GraveStoneText";
        
        /// <summary>
        /// One-shot flag read in Start: when set, fresh stats are fetched instead of showing the
        /// cached battle pass, and it is cleared either way.
        /// </summary>
        public static bool RetrieveStats = false;
        /// <summary>
        /// Multicast delegate built by AddOnNameSetAction and invoked in Start once PlayerName has
        /// been settled.
        /// </summary>
        private Action m_OnNameSetAction;
         
        public static string GraveStoneText
        {
            get => PlayerPrefs.GetString(GRAVE_STONE_KEY, string.Empty);
            set => PlayerPrefs.SetString(GRAVE_STONE_KEY, value);
        }
        
        public static string LastRoom
        {
            get
            {
                var v = PlayerPrefs.GetString(LAST_JOINED_ROOM_KEY, string.Empty);
                return v; 
            }
            set => PlayerPrefs.SetString(LAST_JOINED_ROOM_KEY, value);
        }

        public static string LastGameServerError
        {
            get => PlayerPrefs.GetString(LAST_JOINED_GAME_SERVER_KEY, string.Empty);
            set => PlayerPrefs.SetString(LAST_JOINED_GAME_SERVER_KEY, value);
        }

        /// <summary>
        /// Stored as decimal text because PlayerPrefs has no 64-bit integer; a missing key reads as
        /// 0, and stored text that is not a valid ulong makes ulong.Parse throw.
        /// </summary>
        public static ulong LastLoginKey
        {
            get => ulong.Parse(PlayerPrefs.GetString(LAST_LOGIN_KEY, "0"));
            set => PlayerPrefs.SetString(LAST_LOGIN_KEY, value.ToString());
        } 

        public static PhotonServerConnector Instance { get; private set; }

        /// <summary>
        /// Registers this object as Instance first, because UpdateBattlepassUI and
        /// LoadCachedBattlepassStats reach the connector through Instance.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            
            Application.targetFrameRate = 0;
            IsNetworkMatch = true;

            BossFightHandler.IN_BOSS_FIGHT = false;
            Player.usingInterface = false;

            Debug.Log($"Clearing Key Actions!");
            // Drops previously registered PlayFab key handlers before InitReferences registers its
            // own.
            PlayFabManager.ClearKeyActions();

            // Defaults for a fresh menu: squad fill on, solo battle royale; LoadSavedMatchMode may
            // then replace the match mode with the saved one.
            m_MatchmakingSettings.FillUpSquad = true;
            m_MatchmakingSettings.MatchMode = MatchMode.SOLO;
            m_MatchmakingSettings.GameMode = GameMode.BattleRoyale;
            
            // InitMatchmodeDropDown attaches MatchModeSwitch before LoadSavedMatchMode sets the
            // dropdown, so a restored mode flows through the normal switch path and is pushed to
            // the lobby if one exists.
            InitReferences();
            InitListeners();
            InitMatchmodeDropDown();
            LoadSavedMatchMode();
            
            // A lobby carried over from an earlier scene is reactivated and pointed at this
            // connector; Leave is offered only when someone else is in the group.
            if(m_SteamLobby != null)
            {
                m_SteamLobby.IsActive = true;
                m_SteamLobby.AssignNewServerHandler(this);
                m_LeaveGroupButton.gameObject.SetActive(m_SteamLobby.NumberOfMembers > 1);
            }
            
            // ShowMenuError must run before CheckForRejoin, because its message includes LastRoom
            // and LastGameServerError, which CheckForRejoin may clear.
            ShowMenuError();
            CheckForRejoin();

            AntiCheatClient.Initialize();
        }
        
        

        private void Start()
        {
            // Default name kept when Steam is not initialized; CheckForSteam overwrites it with
            // the Steam persona name otherwise.
            PlayerName = "Alex";
            
            // Keeps PlayFabID non-null so SendInitRequest can measure and write it even before a
            // PlayFab login completes.
            if(string.IsNullOrEmpty(PlayFabID))
            {
                PlayFabID = string.Empty;
            }

            CheckForSteam();

            // Both branches leave the lobby unready and open; a brand-new lobby also hides Leave,
            // since the player is alone in it.
            if (m_SteamLobby == null)
            {
                m_SteamLobby = new ClientSteamLobby(this);
                
                m_LeaveGroupButton.gameObject.SetActive(false);
                m_SteamLobby.ReadyUp(false);
                m_SteamLobby.OpenLobby();
            }
            else
            {
                m_SteamLobby.ReadyUp(false);
                m_SteamLobby.OpenLobby();
            }
            // Fetches inventory and then battle pass stats for EntityKey when asked and logged in;
            // the flag is cleared even when not logged in, so the fetch is not retried on the next
            // Start.
            if (RetrieveStats)
            {
                if(PlayFabClientAPI.IsClientLoggedIn())
                {
                    PlayFabManager.GetStats();
                    PlayFabManager.GetPlayerInventory(() => PlayFabManager.GetBattlepassStats(EntityKey));
                }
                
                RetrieveStats = false;
            }
            // Load cached battlepass stats
            else
            {
                LoadCachedBattlepassStats();
            }
            m_OnNameSetAction?.Invoke();
            
            // Process-wide latch that becomes true on the first Start and stays true.
            if (SHOWED_TEST)
                return;
            SHOWED_TEST = true;
        }
        
        public static void SetNetworkMatch(bool val)
        {
            IsNetworkMatch = val;
        }
        
        public void AddOnNameSetAction(Action a)
        {
            m_OnNameSetAction += a;
        }

        /// <summary>
        /// Finds the region's position in _regionIPDic's enumeration, which matches the dropdown
        /// order, and selects it without reconnecting through m_DontRegionCallback. Example: with
        /// keys US_WEST, US_EAST, EU in that order, SetRegion("EU") selects index 2.
        /// </summary>
        public void SetRegion(string region)
        {
            m_DontRegionCallback = true;
            int regionIndex = 0;
            foreach (var regionIP in _regionIPDic)
            {
                if (regionIP.Key == region)
                {
                    Debug.Log($"Region found:{regionIndex}");
                    break;
                }
                regionIndex++;
            }
            m_RegionDropdown.value = regionIndex;
        }
        
        private int[] m_regionPings;
        private int m_numPingsDone;
        private bool m_refreshing;
        /// <summary>
        /// Starts one ping per region in parallel and returns at once; PingRoutine picks the
        /// fastest when the last ping finishes. m_refreshing makes further calls no-ops until then,
        /// and each callback writes its own slot through the copy index, because the shared loop
        /// variable i has moved on by the time the callback runs.
        /// </summary>
        public void RefreshRegionIP()
        {
            if (m_refreshing)
                return;
            
            m_refreshing = true;
            int count = _regionIPDic.Count;
            m_regionPings = new int[count];
            m_numPingsDone = 0;
            for (int i = 0; i < count; i++)
            {
                string ip = _regionIPDic.ToArray()[i].Value;
                int index = i;

                StartCoroutine(PingRoutine(ip, time =>
                {
                    m_regionPings[index] = time;
                }));
            }
        }

        /// <summary>
        /// Polls each frame on unscaled time, so timeScale does not stretch the timeout. A ping
        /// still unfinished after TIMEOUT_AFTER_SECONDS counts as int.MaxValue and never wins.
        /// Whichever routine completes the last ping selects the smallest time, earlier index
        /// winning ties, and assigns it to the dropdown, which reaches RegionSwitch when its
        /// listener is attached. Example: times 80, 35, int.MaxValue select index 1.
        /// </summary>
        private IEnumerator PingRoutine(string address, Action<int> a)
        {
            Ping pingSender = new Ping(address);
            float time = Time.unscaledTime;
            while (Time.unscaledTime - time < TIMEOUT_AFTER_SECONDS && !pingSender.isDone)
            {
                yield return null;
            }
            int pingTime = pingSender.isDone ? pingSender.time : int.MaxValue;
            a(pingTime);
            pingSender.DestroyPing();
            m_numPingsDone++;
            if (m_numPingsDone >= m_regionPings.Length)
            {
                int largetsIndex = 0;
                int largestInt = int.MaxValue;
                for (int i = 0; i < m_regionPings.Length; i++)
                {
                    if (m_regionPings[i] < largestInt)
                    {
                        largetsIndex = i;
                        largestInt = m_regionPings[i];
                    }
                }
                m_refreshing = false;
                m_RegionDropdown.value = largetsIndex;
            }
            
        }

        /// <summary>
        /// Enum.Parse throws for a name that is not a MatchMode member.
        /// </summary>
        public void SetMatchMode(string matchMode)
        {
            MatchMode m = (MatchMode)Enum.Parse(typeof(MatchMode), matchMode);
            SetMatchMode(m);
        }
        
        /// <summary>
        /// Looks the mode up by option text rather than enum value, because excluded modes shift
        /// option indices; a mode absent from the options falls back to index 0.
        /// </summary>
        private void SetMatchMode(MatchMode m)
        {
            int index = 0;
            List<TMP_Dropdown.OptionData> options = m_MatchModeDropdown.options;
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].text == m.ToString())
                {
                    index = i;
                    break;
                }
            }

            if (m_MatchModeDropdown.value != index)
            {
                m_MatchModeDropdown.value = index;
            }
        }

        /// <summary>
        /// Keeps the exclusion list free of duplicates and rebuilds the dropdown even when nothing
        /// changed.
        /// </summary>
        private void ExcludeMatchModeFromDropDown(MatchMode mode)
        {
            if (!m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Add(mode);
            }
            RefreshMatchModeDropdown();
        }
           
        private void IncludeMatchModeFromDropDown(MatchMode mode)
        {
            if (m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Remove(mode);
            }
            RefreshMatchModeDropdown();
        }
        
        /// <summary>
        /// Rebuilds options from every MatchMode value in enum order minus the excluded ones. If
        /// the current mode was removed, the first remaining option becomes the mode and is saved;
        /// excluding SOLO while SOLO is selected switches to whatever now heads the list. The
        /// template height becomes the Content child's height times the option count.
        /// </summary>
        private void RefreshMatchModeDropdown()
        {
            var values = Enum.GetValues(typeof(MatchMode));
            List<string> dropDownValues = new List<string>();
            foreach (MatchMode value in values)
            {
                if(!m_ExcludedMatchModes.Contains(value))
                    dropDownValues.Add(value.ToString());
            }
            m_MatchModeDropdown.ClearOptions();
            m_MatchModeDropdown.AddOptions(dropDownValues);
            if (!dropDownValues.Contains(m_MatchmakingSettings.MatchMode.ToString()))
            {
                m_MatchmakingSettings.MatchMode = (MatchMode)Enum.Parse(typeof(MatchMode), m_MatchModeDropdown.options[0].text);
                m_MatchModeDropdown.value = 0;
                Debug.Log($"Previuous matchmode is no longer active: Switching to: {m_MatchmakingSettings.MatchMode.ToString()}");
                PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
                PlayerPrefs.Save();
            }
            Vector2 s = m_MatchModeDropdown.template.sizeDelta;
            s.y = m_MatchModeDropdown.template.FindChildRecursive("Content").GetComponent<RectTransform>().sizeDelta.y * dropDownValues.Count;
            m_MatchModeDropdown.template.sizeDelta = s;
        }

        public void SetRegionDropdownActive(bool active)
        {
            m_RegionDropdown.interactable = active;
        }
        public void SetMatchModeDropdownActive(bool active)
        {
            m_MatchModeDropdown.interactable = active;
        }
        
        /// <summary>
        /// Without Steam, the error is queued with Application.Quit as its callback and the name
        /// keeps its default.
        /// </summary>
        private void CheckForSteam()
        {
            if (!SteamManager.Initialized)
            {
                SteamNotInit();
                return;
            }
            
            PlayerName = SteamFriends.GetPersonaName();

        }

        private void CheckForVAC()
        {
            if(SteamApps.BIsVACBanned())
            {
                Singleton<GlobalCanvasSingleton>.Instance
                    .UIMessageBox.QueueMessage(ErrorMessages.VAC_BANNED, Application.Quit);
            }
        }

        public string GetSteamID()
        {
            return SteamUser.GetSteamID().ToString();
        }

        /// <summary>
        /// Empty string until OnTicketResponse has cached a ticket; otherwise the cached buffer as
        /// lowercase hex.
        /// </summary>
        private string GetTicket()
        {
            if (!m_HasTicket)
                return string.Empty;
            return ByteArrayToString(m_SteamTicket.Value);
        }

        public void CancelTicket(uint ticketHandle)
        {
        }
        
        /// <summary>
        /// With a cached ticket, connectAction runs immediately and t is 0. Otherwise the ticket is
        /// requested, its handle returned through t, and connectAction runs later from
        /// OnTicketResponse. Dictionary.Add throws if Steam returns a handle that is still pending.
        /// </summary>
        public void RequestSteamTicket(Action<string> connectAction, out uint t)
        {
            Debug.Log($"Requesting steam ticket: {Time.frameCount}");
            if (m_HasTicket)
            {
                string cachedTicket = GetTicket();
                connectAction(cachedTicket);
                t = 0;
                return;
            }

            // The whole 1024-byte buffer is later hex-encoded, so the ticket string is 2048
            // characters long.
            int size = 1024;
            
            var byteArray = new byte[size];
            
            var ticket = SteamUser.GetAuthSessionTicket(byteArray, size, out uint ticketSize).m_HAuthTicket;
            m_RequestedSteamTickets.Add(ticket, byteArray);
            m_OnConnectAction = connectAction;
            t = ticket;
        }

        

        private void SteamNotInit()
        {
            Singleton<GlobalCanvasSingleton>.Instance
                .UIMessageBox.QueueMessage(ErrorMessages.STEAM_UNINITIALIZED, Application.Quit);
        }

        /// <summary>
        /// Registers for Steam ticket responses before anything can request a ticket, then starts
        /// PlayFab login. The IP-list handler is removed before it is added so only one
        /// registration exists, and if the title data is already loaded the handler runs now
        /// instead of waiting for the key action.
        /// </summary>
        private void InitReferences()
        {
            m_TicketResponseCallback = Callback<GetAuthSessionTicketResponse_t>.Create(OnTicketResponse);
            LoginPlayfab();
            PlayFabManager.RemoveKeyAction(PlayfabKeys.IP_REFRESH, OnIPListRecieved);
            PlayFabManager.AddKeyAction(PlayfabKeys.IP_REFRESH, OnIPListRecieved);
            if (PlayFabManager.GetTitleDataKey(PlayfabKeys.IP_REFRESH) != null)
                OnIPListRecieved();
        }

        /// <summary>
        /// Logs in only when Steam is up and no PlayFab ID is known, so returning to the menu after
        /// a login does not log in again.
        /// </summary>
        private void LoginPlayfab()
        {
            if(SteamManager.Initialized && string.IsNullOrEmpty(PlayFabID))
                PlayFabManager.LoginWithSteam();
        }

        /// <summary>
        /// Expects title data shaped like "EU=hostA,AS=hostB", which yields two entries in that
        /// order. An entry without '=' throws IndexOutOfRangeException and a repeated region throws
        /// ArgumentException. With no title data, the fallback dictionary instance itself becomes
        /// the map. Either way the dropdown is rebuilt, the saved region restored and RegionSwitch
        /// called for the selected index, which connects unless m_DontRegionCallback is set.
        /// </summary>
        private void OnIPListRecieved()
        {
            string ips = PlayFabManager.GetTitleDataKey(PlayfabKeys.IP_REFRESH);
            if (ips == null)
            {
                Debug.LogError("No IP list is gotten, setting backup ips...");
                _regionIPDic = _regionIPDicBACKUP;
                InitRegionDropdown();
                LoadSavedRegion();
                RegionSwitch(m_RegionDropdown.value);
                return;
            }
            _regionIPDic = new Dictionary<string, string>();
            
            var regions = ips.Split(',');

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("PhotonServerConnector.OnIPListRecieved()");
            sb.AppendLine();
            
            foreach (var regionIP in regions)
            {
                var splitRegion = regionIP.Split('=');
                string region = splitRegion[0];
                string address = splitRegion[1];
                sb.AppendLine($"Adding ip:\t{region} : {address}");
                _regionIPDic.Add(region, address);
            }
            Debug.Log(sb.ToString());
            InitRegionDropdown();
            LoadSavedRegion();
            RegionSwitch(m_RegionDropdown.value);
        }

        /// <summary>
        /// Options follow dictionary enumeration order; with a single region there is nothing to
        /// choose, so the dropdown is hidden.
        /// </summary>
        private void InitRegionDropdown()
        {
            List<string> regions = new List<string>();

            foreach (var regionIP in _regionIPDic)
            {
                regions.Add(regionIP.Key.ToString());
            }
            
            m_RegionDropdown.ClearOptions();
            m_RegionDropdown.AddOptions(regions);
            
            Vector2 s = m_RegionDropdown.template.sizeDelta;
            s.y = m_RegionDropdown.template.FindChildRecursive("Content").GetComponent<RectTransform>().sizeDelta.y * regions.Count;
            m_RegionDropdown.template.sizeDelta = s;
            if (regions.Count == 1)
            {
                m_RegionDropdown.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Fills the dropdown with every enum name and sizes it, then lets RefreshMatchModeDropdown
        /// drop excluded modes and resize again.
        /// </summary>
        private void InitMatchmodeDropDown()
        {
            var matchModeNames = Enum.GetNames(typeof(MatchMode));
            m_MatchModeDropdown.ClearOptions();
            m_MatchModeDropdown.AddOptions(new List<string>(matchModeNames));
            m_MatchModeDropdown.onValueChanged.AddListener(MatchModeSwitch);

            Vector2 s = m_MatchModeDropdown.template.sizeDelta;
            s.y = m_MatchModeDropdown.template.FindChildRecursive("Content").GetComponent<RectTransform>().sizeDelta.y * matchModeNames.Length;
            m_MatchModeDropdown.template.sizeDelta = s;
            
            RefreshMatchModeDropdown();
        }
        /// <summary>
        /// The room name is copied into room before the wait, because LastRoom may be cleared at
        /// the end of this method long before the deferred join runs. WaitForThen joins once
        /// connected or after 10 seconds, whichever comes first. The stored room and error are
        /// cleared only when NotificationHandler.Instance exists.
        /// </summary>
        private void CheckForRejoin()
        {
            if(LastRoom == string.Empty)
                return;
            string room = LastRoom;
            m_Rejoining = true;
            if(!m_Connected)
            {
                if(m_WaitingCoroutine != null)
                    StopCoroutine(m_WaitingCoroutine);
                m_WaitingCoroutine = StartCoroutine(WaitForThen(IsConnected, () =>
                {
                    Client.JoinRoom(room);
                }));
            }
            else
            {
                Client.JoinRoom(LastRoom);
            }

            if (NotificationHandler.Instance != null)
            {
                LastRoom = string.Empty;
                LastGameServerError = string.Empty;
            }
        }
        
        /// <summary>
        /// Shows the disconnect message once and resets MenuError, so a later visit to the menu
        /// does not repeat it.
        /// </summary>
        private void ShowMenuError()
        {
            if(MenuError == global::MenuError.Disconnect)
            {
                Singleton<GlobalCanvasSingleton>.Instance
                    .UIMessageBox.QueueMessage(
                        ErrorMessages.DISCONNECTED_BY_SERVER + Environment.NewLine +
                        PhotonServerConnector.LastRoom + Environment.NewLine
                        + LastGameServerError);
            }
            MenuError = global::MenuError.None;
        }
        
        /// <summary>
        /// Waits t seconds of real time, unaffected by timeScale, then runs p.
        /// </summary>
        private IEnumerator WaitUntilThen(Action p, float t = 10f)
        {
            yield return new WaitForSecondsRealtime(t);
            p();
        }

        /// <summary>
        /// Runs p when func returns true or after t unscaled seconds, whichever comes first; p runs
        /// in both cases.
        /// </summary>
        private IEnumerator WaitForThen(Func<bool> func, Action p, float t = 10f)
        {
            float timeNow = Time.unscaledTime;
            while (!func() && Time.unscaledTime < timeNow + t)
                yield return null;
            Debug.Log("Waited for isconnected! Doing stuff");
            p();
        }
        
        private bool IsConnected()
        {
            return m_Connected;
        }

        
        /// <summary>
        /// Maps the saved name to its index in Enum.GetNames and uses that index both as the enum
        /// value and as the dropdown index, which requires MatchMode values to be 0, 1, 2 and so on
        /// in declaration order and the dropdown to hold every name. A saved name no longer in the
        /// enum is ignored and the current mode kept.
        /// </summary>
        public void LoadSavedMatchMode()
        {
            var matchModeNames = Enum.GetNames(typeof(MatchMode));
            if(PlayerPrefs.HasKey(TABGKeys.MATCHMODE_KEY))
            {
                string matchModeName = PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY);
                Debug.Log($"Has saved matchmode: {matchModeName}");
                for (int i = 0; i < matchModeNames.Length; i++)
                {
                    if(matchModeNames[i] == matchModeName)
                    {
                        m_MatchmakingSettings.MatchMode = (MatchMode)((byte)i);
                        m_MatchModeDropdown.value = i;
                        m_MatchModeDropdown.RefreshShownValue();
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// On the first run no auto-region key exists, so the fastest region is found by ping and
        /// the key stored, making this happen once while PlayerPrefs keeps it. Later runs select
        /// the saved region by name; a name no longer offered leaves the dropdown as it was. The
        /// listener is removed before it is added so RegionSwitch is never registered twice.
        /// </summary>
        public void LoadSavedRegion()
        {
            if (!PlayerPrefs.HasKey(TABGKeys.AUTO_REGION_KEY))
            {
                RefreshRegionIP();
                PlayerPrefs.SetInt(TABGKeys.AUTO_REGION_KEY, 1);
                PlayerPrefs.Save();
                m_RegionDropdown.onValueChanged.AddListener(RegionSwitch);
                return;
            }
            else 
            {
                string[] regionNames = _regionIPDic.ToList().Select(p => p.Key.ToString()).ToArray();
                int currentIndex = m_RegionDropdown.value;
                if(PlayerPrefs.HasKey(TABGKeys.REGION_KEY))
                {
                    string regionName = PlayerPrefs.GetString(TABGKeys.REGION_KEY);
                    for (int i = 0; i < regionNames.Length; i++)
                    {
                        if(regionNames[i] == regionName)
                        {
                            m_RegionDropdown.value = i;
                        }
                    }
                }
            }
            m_RegionDropdown.onValueChanged.RemoveListener(RegionSwitch);
            m_RegionDropdown.onValueChanged.AddListener(RegionSwitch);
        }
        
        private void InitListeners()
        {

            m_ConnectButton.onClick.AddListener(() => { TryConnect(); });
            m_ConnectEuropeButton.onClick.AddListener( () =>
            {
                m_IPAddressField.text = $"192.168.1.6"; 
                TryConnect();
            });
            m_ConnectLocalButton.onClick.AddListener( () =>
            {
                m_IPAddressField.text = $"192.168.1.6"; 
                TryConnect();
            });
            // Game mode switch
            m_BrawlGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked Nrawl Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.Brawl;
                if (SteamManager.Initialized)
                    m_SteamLobby.RequestStartGame();
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });        
            
            
            m_BombGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked Bomb Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.Bomb;
                if (SteamManager.Initialized)
                    m_SteamLobby.RequestStartGame();
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });
            
            m_DeceptionGameModeButton.onClick.AddListener(() =>
            {
                Debug.Log("Clicked Deception Game Mode!");
                m_MatchmakingSettings.GameMode = GameMode.Deception;
                if (SteamManager.Initialized)
                    m_SteamLobby.RequestStartGame();
                CloseGameModeSelectorScreen();
                ToggleReadyImage();
            });
            
            m_StartButton.onClick.AddListener(ReadyUp);
            m_LeaveGroupButton.onClick.AddListener(LeaveGroup);
            // Update Gear Data
            m_LocalPlayerGear.AddOnAttachedGearAction(OnAddedGear);

            PlayFabStockMarketManager.Init();
     
            m_FillUpSquadToggle.onValueChanged.AddListener(OnFillUpSquadToggleChanged);
        }

        /// <summary>
        /// Copies Id and Type across because the PlayFab client API and data API use distinct
        /// EntityKey types.
        /// </summary>
        public static void SetPlayfabAccountInfo(string playfabID, global::PlayFab.ClientModels.EntityKey entityKey)
        {
            PlayFabID = playfabID;
            EntityKey = new global::PlayFab.DataModels.EntityKey()
            {
                Id = entityKey.Id,
                Type = entityKey.Type
            };
        }

        /// <summary>
        /// Dropping the lobby reference makes the next Start create a fresh one.
        /// </summary>
        public static void GoOffline()
        {
            if(m_SteamLobby != null)
            {
                m_SteamLobby.GoOffline();
                m_SteamLobby = null;
            }
            IsNetworkMatch = false;
        }
        
        /// <summary>
        /// Reads the option text rather than casting the index, because excluded modes shift
        /// indices: with SOLO excluded, index 0 holds a different mode. The choice is pushed to the
        /// lobby and saved.
        /// </summary>
        private void MatchModeSwitch(int newMatchMode)
        {
            string matchModeString = m_MatchModeDropdown.options[newMatchMode].text;
            m_MatchmakingSettings.MatchMode = (MatchMode)Enum.Parse(typeof(MatchMode), matchModeString);
            Debug.Log($"Changing matchmode to: {m_MatchmakingSettings.MatchMode.ToString()}");
            if(m_SteamLobby != null)
            {
                m_SteamLobby.UpdateMatchMode();
            }
            PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// The index maps to a region through dictionary order, the same order as the options.
        /// Status shows connecting and Start stays disabled until ConnectedToRegion runs; the
        /// option text is saved as the region name LoadSavedRegion later looks up.
        /// </summary>
        private void RegionSwitch(int newRegion)
        {
            if (m_DontRegionCallback)
            {
                m_DontRegionCallback = false;
                return;
            }
            ResetPlayersOnline();
            m_currentRegion = _regionIPDic.ToArray()[newRegion].Key;
            string ip = GetRegionIP(m_currentRegion);
            Debug.Log($"Changing IP To: {ip}");
            TryConnect();
            PlayerPrefs.SetString(TABGKeys.REGION_KEY, m_RegionDropdown.options[newRegion].text);
            PlayerPrefs.Save();
            if(m_SteamLobby != null)
            {
                m_SteamLobby.UpdateRegion();
            }
        }

        /// <summary>
        /// Client.Run is driven from Unity's main thread once per frame whenever a client exists.
        /// </summary>
        private void Update()
        {
            if(Client != null)
            {
                Client.Run();
            }
        }
        
        
        /// <summary>
        /// Sets the region without touching the dropdown, then connects; callback is registered to
        /// run on reaching the lobby.
        /// </summary>
        public void TryConnect(string region, System.Action callback = null)
        {
            m_currentRegion = region;
            TryConnect(callback);
        }
        private void TryConnect() { TryConnect(null); }
        
        /// <summary>
        /// Marks the region disconnected and disables Start before a new connection attempt.
        /// </summary>
        private void ResetPlayersOnline()
        {
            m_NumberOfPlayersOnRegionText.text = $"CONNECTING TO REGION";
            m_Connected = false;
            MakeStartButtonInteractable(m_Connected);
        }

        /// <summary>
        /// Refreshes the status only once the region connection is up.
        /// </summary>
        public void SteamConnected()
        {
            if(!m_Connected)
                return;
            ConnectedToRegion();
        }
        
        /// <summary>
        /// With a lobby, this player is marked ready and Start is enabled only when every member is
        /// ready; MakeStartButtonInteractable may still force it off.
        /// </summary>
        public void ConnectedToRegion()
        {
            m_NumberOfPlayersOnRegionText.text = "CONNECTED TO REGION";
            m_Connected = true;
            if(m_SteamLobby != null)
            {
                m_SteamLobby.ReadyUp(true);
                MakeStartButtonInteractable(m_SteamLobby.IsEveryoneReady());
            }
            else
            {
                MakeStartButtonInteractable(m_Connected);
            }
        }
        
        public void UpdatePlayersOnline(int players)
        {
            m_NumberOfPlayersOnRegionText.text = $"{players} PLAYERS LOOKING FOR GAMES";
        }
        
        public void UpdateMatchmakingState(JoinState state)
        {
            if(m_MatchmakingUIHandler != null)
                m_MatchmakingUIHandler.UpdateText(state);
        }
        
        /// <summary>
        /// The requested state applies only when connected and, with Steam running, inside a Steam
        /// lobby; otherwise Start is forced off and the reason logged.
        /// </summary>
        public void MakeStartButtonInteractable(bool state)
        {
            if(!m_Connected)
            {
                state = false;
                Debug.LogError($"Start button Interactable BUT NOT CONNECTED: {state}");
            }
            if(SteamManager.Initialized)
            {
                if(m_SteamLobby == null || !m_SteamLobby.IsInsideLobby)
                {
                    state = false;
                    Debug.LogError($"Start button Interactable BUT STEAM LOBBY IS NULL: {state}");
                }
            }
            m_StartButton.interactable = state;
        }

        /// <summary>
        /// Disconnects and stops the old peer's thread before replacing Client, so only one
        /// connection stays alive. ShowGameLobby and the optional callback run on reaching the
        /// lobby, OnConnectionFailed on failure. In the editor the disconnect timeout is raised
        /// after StartClient.
        /// </summary>
        private void TryConnect(Action callback)
        {
            var ip = CurrentIP;
            
            Debug.Log("Making a connection attempt!");
            if(Client != null)
            {
                Client.loadBalancingPeer.Disconnect();
                Client.loadBalancingPeer.StopThread();
            }
            Client = new PhotonLoadBalancingClient(this, ip);
            Client.AddOnConnectedToLobbyAction(ShowGameLobby);
            Client.AddOnConnectectionToLobbyFailed(OnConnectionFailed);
            if (callback != null)
            {
                Client.AddOnConnectedToLobbyAction(callback);
            }
            Client.StartClient();

            if (Application.isEditor)
            {
                Client.loadBalancingPeer.DisconnectTimeout = 1000000; // Timeout disabled for easier debugging
            }
            Debug.Log("Trying to connect...");
        }

        /**
         * Send this when you want to start a normal game
         */
        public void RequestInit(float t)
        {
            // A 5-second hook starts first and stays in place when already inited or no room
            // exists yet; otherwise it is replaced by a hook of t seconds before the init request
            // goes out. Either hook ends in TimeOut, a matchmaking retry, unless OnJoinedRoom
            // cancels it.
            StartTimeOutHook(5f, TimeOut);
            if(m_Inited)
            {
                Debug.LogError($"Already inited!");
                return;
            }
            
            if(Client.CurrentRoom == null)
                return;

            StartTimeOutHook(t, TimeOut);
      
            if(!ServerCheckerBot.instance)
            {
                HideLobbyUI();
            }
            SendInitRequest();
            
        }

        /// <summary>
        /// Builds the init record and sends it as a custom Init operation; the server has to read
        /// the fields in exactly the order they are written below.
        /// </summary>
        private void SendInitRequest()
        {
            if(m_Inited)
            {
                Debug.LogError($"Already inited!");
                return;
            }
            var ticket = GetTicket();
            // Group size is clamped to 1..255 to fit a byte: no lobby gives 1, three members give
            // 3. isMaster is true when Steam is off, when there is no lobby, or when this player
            // is the lobby master.
            byte playersInLobby = m_SteamLobby == null ? (byte)1 : (byte)Mathf.Clamp(m_SteamLobby.NumberOfMembers, 1, 255);

            // If we are part of a group but we are the master, set to true!
            bool isMaster = SteamManager.Initialized ? m_SteamLobby == null || m_SteamLobby.IsMaster : true;

            // Zero means no lobby. When rejoining, a non-zero key saved earlier replaces the
            // current lobby ID, and whatever is sent is saved for the next rejoin. Example:
            // rejoining with current 0 and saved 555 sends 555.
            ulong steamLobby = m_SteamLobby == null ? 0 : m_SteamLobby.CurrentLobby.m_SteamID;

            if(m_Rejoining)
                if(LastLoginKey != 0)
                    steamLobby = LastLoginKey;
            
            LastLoginKey = steamLobby;

            // Refreshes PlayerGearData and the lobby copy so they match the gear about to be sent.
            OnAddedGear();
            
            var gear = m_LocalPlayerGear.GetAllGearIndices();
            
            // A MemoryStream over a fixed array cannot grow, so everything written must fit inside
            // it; strings are budgeted at two bytes per character plus fixed sizes for the
            // numbers, and the whole array, including any unwritten zero tail, is what gets sent.
            var data = new byte[
                2*(PlayerName.Length + 
                   Client.UserId.Length +
                   ticket.Length + 
                   GraveStoneText.Length + PlayFabID.Length) 
                +
                sizeof(int) +
                (gear.Length*sizeof(int)) +
                sizeof(byte) +
                sizeof(ulong) +
                sizeof(ushort) + 
                sizeof(int)];
            using (MemoryStream m = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    // Order: name, user ID, gravestone text, lobby key, master flag, group size,
                    // gear count then gear indices, ticket, rejoin flag, PlayFab ID, colour,
                    // fill-squad flag. BinaryWriter prefixes each string with its length.
                    writer.Write(PlayerName);
                    writer.Write(Client.UserId);
                    writer.Write(GraveStoneText);
                    writer.Write(steamLobby);
                    writer.Write(isMaster);
                    writer.Write(playersInLobby);
                    writer.Write(gear.Length);
                    foreach (var g in gear)
                    {
                        writer.Write(g);
                    }
                    writer.Write(ticket);
                    writer.Write(m_Rejoining);
                    writer.Write(PlayFabID);
                    writer.Write(PlayFabManager.GetCurrentColour());
                    writer.Write(m_FillUpSquadToggle.isOn);
                }
            }

            var requestData = new Dictionary<byte, object>
            {
                { (byte)ParameterKey.OpCode, (byte)OperationCode.Init },
                { (byte)ParameterKey.Data, data }
            };
            // Sent as a reliable custom operation carrying the Init opcode and the packed data.
            Client.loadBalancingPeer.OpCustom((byte)EventCode.Init, requestData, true);
            Debug.Log($"Requesting Init!{Client.CurrentRoom.Name}");
        }
        
        private void AddMapToBlackList(string mapID)
        {
            m_MapBlackList.Add(mapID);
        }

        /// <summary>
        /// Adjusts the mode to the group size and hides modes the group cannot play. SOLO with two
        /// members becomes SQUAD and hides SOLO; DUO with three becomes SQUAD and hides SOLO and
        /// DUO; SQUAD alone re-offers SOLO. SetMatchMode then moves the dropdown, firing
        /// MatchModeSwitch when the index changes.
        /// </summary>
        public void ValidateMatchMode()
        {
            int participants;
            if(m_SteamLobby == null)
            {
                participants = 1;
            }
            else
            {
                participants = m_SteamLobby.NumberOfMembers;
            }
            
            MatchMode newMatchMode = m_MatchmakingSettings.MatchMode;
            switch (m_MatchmakingSettings.MatchMode)
            {
                // Selected solo when having a squad
                case MatchMode.SOLO:
                    if (participants > 1)
                    {
                        newMatchMode = MatchMode.SQUAD;
                        ExcludeMatchModeFromDropDown(MatchMode.SOLO);
                    }

                    break;
                // Selected duo when having a bigger squad
                case MatchMode.DUO:
                    if (participants > 2)
                    {
                        newMatchMode = MatchMode.SQUAD;
                        ExcludeMatchModeFromDropDown(MatchMode.SOLO);
                        ExcludeMatchModeFromDropDown(MatchMode.DUO);
                    }

                    break;
                // Selected squad when having only 1 player
                case MatchMode.SQUAD:
                    if (participants < 2)
                    {
                        IncludeMatchModeFromDropDown(MatchMode.SOLO);
                    }

                    break;
            }
            SetMatchMode(newMatchMode);
        }
        
        private void OnFillUpSquadToggleChanged(bool newValue)
        {
        }

        /// <summary>
        /// Turns gear indices into a comma list, so 3, 0, 12 becomes "3,0,12", the form sent to
        /// lobby members.
        /// </summary>
        private void OnAddedGear()
        {

            string[] t = System.Array.ConvertAll(GetUserGear(), g => g.ToString());
            PlayerGearData = String.Join(",", t);
            if(m_SteamLobby != null)
            {
                m_SteamLobby.UpdateGear(PlayerGearData);
            }

        }

        public void InviteFriendToGame(CSteamID id)
        {
            m_SteamLobby.InviteFriend(id);
        }
        
        public void SearchForFriends(Action<List<CSteamID>> a)
        {
            m_SteamLobby.GetFriendsPlayingTABG(a);
        }

        public void ForceJoinRoom(string roomName)
        {
            Debug.Log($"Force joining room: {roomName}");
            Client.JoinRoom(roomName);
        }

        private void HideLobbyUI()
        {
            
        }

        public void ChangeGameModeInMatchmaking(GameMode mode)
        {
            m_MatchmakingSettings.GameMode = mode;
        }
        
        /// <summary>
        /// Runs once per search until OnStoppedSearching or OnConnectionFailed clears
        /// m_WaitingForGame, and needs a Steam lobby. Clearing PrivateCode makes this a public
        /// search.
        /// </summary>
        public void StartGame()
        {
            if (m_WaitingForGame) return;
            
            m_WaitingForGame = true;
            m_SteamLobby.ReadyUp(false);
            m_SteamLobby.HideLobby();
            
            m_MatchmakingSettings.PrivateCode = string.Empty;
            
            SearchForMatch(false);
        }

        /// <summary>
        /// Matches rooms on match mode and game mode custom properties, both sent as bytes, with 0
        /// as the player count. The first search uses FillRoom, retries use RandomMatching; group
        /// members' Photon IDs go with the request when a lobby exists.
        /// </summary>
        private void SearchForMatch(bool retry)
        {
            Debug.Log("Searching for match");
            UpdateMatchmakingState(JoinState.Searching);
            m_Rejoining = false;
            if(m_SteamLobby != null)
            {
                int members = m_SteamLobby.NumberOfMembers;
            }
            
            string[] ids = m_SteamLobby == null ? null : m_SteamLobby.GetPhotonIDsOfMembers();
            var gameParameters = new ExitGames.Client.Photon.Hashtable
            {
                { TABGKeys.MATCHMODE_KEY, (byte)m_MatchmakingSettings.MatchMode },
                { TABGKeys.GAMEMODE_KEY, (byte)m_MatchmakingSettings.GameMode }
            };
            
            if (retry) 
                Client.OpJoinRandomRoom(gameParameters, 0, MatchmakingMode.RandomMatching, TypedLobby.Default, null, ids);
            else
                Client.OpJoinRandomRoom(gameParameters, 0, MatchmakingMode.FillRoom, TypedLobby.Default, null, ids);
        }
        

        /// <summary>
        /// Waits delay seconds of real time, then searches again in retry mode without
        /// reconnecting.
        /// </summary>
        public void RetrySearchForMatch(float delay)
        {
            StartCoroutine(WaitUntilThen(() =>
            {
                SearchForMatch(true);
            }, delay));
        }

        /// <summary>
        /// Waits in scaled time, adds the current room's name to the blacklist, reconnects with a
        /// fresh client and counts the attempt. The reconnect also happens on the last attempt:
        /// when the count reaches 10 the failure message is queued with a return to the menu and no
        /// search follows. Otherwise it waits one real second and searches with RandomMatching.
        /// </summary>
        private IEnumerator RetryMatchmaking(float delay)
        {
            yield return new WaitForSeconds(delay);
            
            // Try to connect again! Add last room to blacklist (tolerance)
            Room r = Client.CurrentRoom;
            if (r != null)
            {
                string roomID = r.Name;
                AddMapToBlackList(roomID);
            }
            TryConnect();
            
            if(m_SteamLobby != null)
            {
                m_SteamLobby.IsActive = true; 
            }
            m_NumberOfConnectionAttempts++;
            if (m_NumberOfConnectionAttempts >= NUMBER_OF_MAX_ATTEMPTS)
            {
                // Game not found handle!
                Singleton<GlobalCanvasSingleton>.Instance
                    .UIMessageBox.QueueMessage(ErrorMessages.MATCHMAKING_FAILED, ReloadScene.LoadMenuSceneNow);
                yield break;
            }
            
            yield return new WaitForSecondsRealtime(1f);
            
            Debug.Log($"Trying to join match attempt: {m_NumberOfConnectionAttempts}");
            
            SearchForMatch(true);
        }
        
        public void OnStartSearching()
        {
            m_StartButton.transform.GetComponentInChildren<CodeAnimationTABG>().Play();
        }
        
        /// <summary>
        /// Unreadies the lobby member, hides the ready image and lets StartGame run again.
        /// </summary>
        public void OnStoppedSearching()
        {
            Debug.Log("OnStoppedSearching");
            m_SteamLobby.ReadyUp(false);
            m_StartButton.transform.Find("ReadyImage").GetComponent<Image>().enabled = false;
            m_WaitingForGame = false;
        }
        
        public void SetSquadFillToggleInteractable(bool active)
        {
            m_FillUpSquadToggle.interactable = active;
        }
        
        public void SetLeaveLobbyButtonActive(bool active)
        {
            m_LeaveGroupButton.gameObject.SetActive(active);
        }

        private void ShowEnterPrivateCode()
        {
            m_PrivateGameCodeInput.transform.parent.gameObject.SetActive(true);
        }

        private void BackOutFromPrivateGame()
        {
            m_PrivateGameCodeInput.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Start button handler: picks battle royale, asks the lobby to start when Steam is up,
        /// closes the selector and flips the ready image.
        /// </summary>
        public void ReadyUp()
        {
            Debug.Log(Client.State.ToString());
            Debug.Log("Clicked BattleRoyale Game Mode!");
            m_MatchmakingSettings.GameMode = GameMode.BattleRoyale;
            if (SteamManager.Initialized)
            {
                m_SteamLobby.RequestStartGame();
            }
            CloseGameModeSelectorScreen();
            ToggleReadyImage();
        }

        /// <summary>
        /// Flips the ready image on the Start button and returns its new state.
        /// </summary>
        private bool ToggleReadyImage()
        {
            Image img = m_StartButton.transform.Find("ReadyImage").GetComponent<Image>();
            bool val = img.enabled;
            img.enabled = !val;
            return !val;
        }

        private void OpenGameModeSelectorScreen()
        {
            m_GameModeSelectorObject.SetActive(true);
        }

        private void CloseGameModeSelectorScreen()
        {
            m_GameModeSelectorObject.SetActive(false);
        }

        private void LeaveGroup()
        {
            m_SteamLobby.LeaveLobby();
        }
        

        /// <summary>
        /// Runs after reaching the Photon lobby: a Steam lobby is created when not already in one,
        /// otherwise the current one is refreshed.
        /// </summary>
        private void ShowGameLobby()
        {
            if(m_SteamLobby == null)
                return;
            
            if (!m_SteamLobby.IsInsideLobby)
            {
                m_SteamLobby.CreateLobby();
            }
            else
            {
                Debug.Log($"Still in lobby: {m_SteamLobby.CurrentLobby.ToString()}");
                m_SteamLobby.Refresh();
            }
        }
        
        /// <summary>
        /// Handles every ticket response. Once a ticket is cached further responses are ignored,
        /// and failed results are ignored too, leaving their handles pending. On success the buffer
        /// is cached, all pending handles are dropped and the last stored connect action receives
        /// the hex ticket.
        /// </summary>
        private void OnTicketResponse(GetAuthSessionTicketResponse_t param)
        {
            if (m_HasTicket) return;
            var ticket = param.m_hAuthTicket.m_HAuthTicket;
            Debug.Log($"OnTicketResponse: {param.m_eResult.ToString()} Ticket: {ticket}");
            if (param.m_eResult == EResult.k_EResultOK)
            {
                // OK!
                if (!m_RequestedSteamTickets.ContainsKey(ticket))
                {
                    Debug.LogError($"Ticket Requests does not contain ticket with ID Expecting since client does not have a ticket yet... TICKET ID: {ticket}");
                    return;
                }
                byte[] ba = m_RequestedSteamTickets[ticket];
                m_SteamTicket = new KeyValuePair<uint, byte[]>(ticket, ba);
                m_HasTicket = true;
                
                m_RequestedSteamTickets.Clear();
                string ticketString = GetTicket();
                
                m_OnConnectAction(ticketString);
            }
        }
        
        /// <summary>
        /// Returns true at most once per rejoin attempt: the failure message is shown and
        /// m_Rejoining cleared.
        /// </summary>
        public bool CheckRejoiningFailed()
        {
            if(m_Rejoining)
            {
                Singleton<GlobalCanvasSingleton>.Instance
                    .UIMessageBox.QueueMessage(ErrorMessages.REJOIN_FAILED);
                m_Rejoining = false;

                // Show Rejoin fail
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels the pending timeout so a successful join or accepted init is not followed by a
        /// retry.
        /// </summary>
        public void OnJoinedRoom()
        {
            if(m_TimeOutHook != null)
            {
                StopCoroutine(m_TimeOutHook);
            }
            m_TimeOutHook = null;
        }
        
        /// <summary>
        /// Creates a room with the current matchmaking settings; a false result tells the player
        /// servers are busy.
        /// </summary>
        public void CreateRoom()
        {
            if(!Client.CreateRoom(m_MatchmakingSettings))
            {
                Singleton<GlobalCanvasSingleton>.Instance
                    .UIMessageBox.QueueMessage(ErrorMessages.SERVERS_BUSY);
            }
            else
            {
                UpdateMatchmakingState(JoinState.Created);
            }
        }
        
        /// <summary>
        /// Keeps at most one timeout pending; starting a new one cancels the old.
        /// </summary>
        private void StartTimeOutHook(float time, Action a)
        {
            if(m_TimeOutHook != null)
            {
                StopCoroutine(m_TimeOutHook);
                
            }
            
            m_TimeOutHook = StartCoroutine(TimeOutHook(time, a));
        }
        
        /// <summary>
        /// Adds unscaled frame time until the counter exceeds t, then fires once; with t = 5 it
        /// fires on the first frame past five seconds.
        /// </summary>
        private IEnumerator TimeOutHook(float t, Action a = null)
        {
            float timeToWait = t;
            float counter = 0;
            while (counter <= timeToWait)
            {
                counter += Time.unscaledDeltaTime;
                yield return null;
            }
            Debug.LogError($"Time Out");
            if (a != null)
            {
                a();
            }
        }
        
        /// <summary>
        /// Cancels the hook and starts a retry with no delay.
        /// </summary>
        private void TimeOut()
        {
            if(m_TimeOutHook != null)
                StopCoroutine(m_TimeOutHook);
            RetryMatchMakingIn(0);
        }

        public void RetryMatchMakingIn(float time = 0f)
        {
            StartCoroutine(RetryMatchmaking(time));
        }

        
        
        /// <summary>
        /// Handles the server's reply to SendInitRequest. A server-checker bot only reports the
        /// join, and once inited nothing more is read.
        /// </summary>
        public void HandlePlayerRoomInit(EventData data)
        {
            if(ServerCheckerBot.instance)
            {
                ServerCheckerBot.instance.JoinedRoom();
                return;
            }
            if(m_Inited)
                return;
            string userID = string.Empty;
            string rejectedID = string.Empty;

            if(data.Parameters.ContainsKey((byte)ParameterKey.UserID))
            {
                userID = (string)data.Parameters[(byte)ParameterKey.UserID];
            }
            if(data.Parameters.ContainsKey((byte)ParameterKey.RejectedUserID))
            {
                rejectedID = (string)data.Parameters[(byte)ParameterKey.RejectedUserID];
            }

            
            // Events addressed to another user are ignored, and so are rejections naming this
            // user.
            if(!string.IsNullOrEmpty(userID))
                if(userID != Client.UserId)
                    return;

            // Check if rejected
            if(!string.IsNullOrEmpty(rejectedID))
                if(rejectedID == Client.UserId)
                {

                    return;
                }
                 
            var newData = (byte[])data.Parameters[(byte)ParameterKey.Data];
            Debug.Log($"Size of init data: {newData.Length}");
            
            using (MemoryStream m = new MemoryStream(newData))
            {

                using (BinaryReader r = new BinaryReader(m))
                {
                    // Reply starts with a status byte; when it is Rejected, a second byte gives
                    // the real status. Anything but Accepted triggers TimeOut, an immediate retry,
                    // and SquadDontFit carries three more bytes. Example: Rejected, SquadDontFit,
                    // 5, 4, 2 logs five players, squad size four and two reserved, then retries.
                    ServerResponse requestStatus = (ServerResponse) r.ReadByte();
                    
                    if(requestStatus == ServerResponse.Rejected)
                    {
                        requestStatus = (ServerResponse)r.ReadByte();
                    }
                    
                    if (requestStatus != ServerResponse.Accepted) // Not accepted.
                    {
                        Debug.LogError($"Not accepted by server! {requestStatus.ToString()}");
                        if (requestStatus == ServerResponse.SquadDontFit)
                        {
                            byte currentPuids = r.ReadByte();
                            byte currentSquadSize = r.ReadByte();
                            byte currentReserved = r.ReadByte();
                            Debug.Log($"Squad did not fit, server data: PLayers in room: {currentPuids} Squad size: {currentSquadSize} Reserved: {currentReserved}");
                        }
                        TimeOut();
                        return;
                    }
                 
                    // On acceptance the lobby is told the room name before the rest is read.
                    string roomName = Client.CurrentRoom.Name;
                    if(m_SteamLobby != null)
                    {
                        m_SteamLobby.JoinedRoom(roomName);
                    }

                    Debug.Log($"GAME MODE: {Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]?.ToString()}");
                    
                    // Reads index, group index, a master ID that only advances the stream, then
                    // the accepted user's ID; only a match with this client marks it inited,
                    // cancels the timeout, stores both indices and loads the scene. The reads must
                    // follow the server's write order.
                    byte newIndex = r.ReadByte();
                    byte groupIndex = r.ReadByte();
                    string master = r.ReadString();
                    if(r.ReadString() == Client.UserId)
                    {
                        // Steam init!
                        if(m_Inited)
                        {
                            Debug.LogError($"Already inited!");
                            return;
                        }
                        m_Inited = true;
                        OnJoinedRoom();
                        Debug.Log($"Init Request OK: New index: {newIndex}");
                        PlayerIndex = newIndex;
                        GroupIndex = groupIndex;
                        LoadGameScene();
                    }
                }
            }


        }


        public string[] GetTeamMates()
        {
            return m_SteamLobby.GetPhotonIDsOfMembers();
        }
        public void SetGraveStoneText(string text)
        {
        }

        // When a steam lobby changes
        public void SteamLobbyChanged(string textToDisplay)
        {
            m_PlayersInLobbyText.text = textToDisplay;
        }
        
        /// <summary>
        /// Logs each member's gear string, then hands the list to m_VisiblePlayers.
        /// </summary>
        public void SteamLobbyGearChanged(List<SteamPlayerWrapper> otherPlayers)
        {
            foreach (var o in otherPlayers)
            {
                Debug.Log($"Player: {o.PlayerName} Is changing gear! {o.GearData}");
            }
            m_VisiblePlayers.MembersUpdated(otherPlayers);
        }
        
        /// <summary>
        /// Two lowercase hex digits per byte: bytes 0x0A and 0xFF give "0aff".
        /// </summary>
        private static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public string GetUserID()
        {
            return Client.UserId;
        }
        
        public int[] GetUserGear()
        {
            return m_LocalPlayerGear.GetAllGearIndices();
        }
        
        /// <summary>
        /// Picks the scene from the room's game mode property, defaulting to battle royale at build
        /// index 1. Brawl looks its map byte up in BrawlSceneDatabase, defaulting to 0; the other
        /// listed modes load named scenes, and a mode not listed here loads nothing.
        /// </summary>
        private void LoadGameScene()
        {
            GameMode mode;
            if(Client.CurrentRoom.CustomProperties.ContainsKey(TABGKeys.GAMEMODE_KEY))
                mode = (GameMode) (byte) Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY];
            else mode = GameMode.BattleRoyale;
            
            if(mode == GameMode.BattleRoyale)
            {
                SceneManager.LoadScene(1); 
            }
            else if(mode == GameMode.Brawl)
            {
                byte map = 0;
                if (Client.CurrentRoom.CustomProperties.ContainsKey(TABGKeys.MAP_KEY))
                    map = (byte) Client.CurrentRoom.CustomProperties[TABGKeys.MAP_KEY];
                SceneManager.LoadScene(BrawlSceneDatabase.Instance.GetSceneFromIndex(map));  
            }
            else if(mode == GameMode.Test)
            {
                SceneManager.LoadScene("DevTest");
            }
            else if (mode == GameMode.Bomb)
            {
                SceneManager.LoadScene("TABG_CS");
            }
            else if (mode == GameMode.Deception)
            {
                SceneManager.LoadScene("Deception_Network");
            }
        }
        
        void OnApplicationQuit()
        {
            Disconnect();
        }
        
        /// <summary>
        /// Does nothing when no client exists; otherwise disconnects the peer and stops its thread.
        /// </summary>
        public void Disconnect()
        {
            if(Client == null)
                return;
            Client.loadBalancingPeer.Disconnect();
            Client.loadBalancingPeer.StopThread();

        }
        
        public static void StopNetworkThread()
        {
        }

        private static Thread networkThread;


        private void KeepInTouchNetworkThread()
        {
            networkThread = new Thread(NetworkService);
            networkThread.Start();
        }

        private void NetworkService()
        {
            Debug.Log($"Keeping in touch..");
            while (true)
            {
                Client.Service();
            }
        }

        /// <summary>
        /// Shows the mapped message, unreadies the lobby member, allows a new StartGame and hides
        /// the matchmaking panel.
        /// </summary>
        private void OnConnectionFailed(ConnectionError error)
        {
            Debug.Log($"Connection fail: {error.ToString()}");
            string errorMessage = GetErrorMesssage(error);
            Singleton<GlobalCanvasSingleton>.Instance
                .UIMessageBox.QueueMessage(errorMessage, null);
            if(m_SteamLobby != null)
            {
                m_SteamLobby.ReadyUp(false);
            }

            m_WaitingForGame = false;
            m_MatchmakingUIHandler.Hide();
        }

        /// <summary>
        /// Values not listed here yield the generic "Error".
        /// </summary>
        private string GetErrorMesssage(ConnectionError e)
        {
            switch (e)
            {
                case ConnectionError.None:
                    return "Unknown Error";
                case ConnectionError.Master:
                    return "Cannot Connect To Landfall Servers...";
                case ConnectionError.RoomJoin:
                    return "Error Joining Server...";
                case ConnectionError.ServerBusy:
                    return "Servers Are Too Busy";
                case ConnectionError.CantFindPrivateMatch:
                    return "Cant find private match!";
                case ConnectionError.NoCode:
                    return "Private Code Is Empty!";
            }

            return "Error";
        }

        /// <summary>
        /// Set outside this class; when present, Start redraws the previews from it and
        /// UpdateBattlepassUI passes its level and xp to the end-screen preview.
        /// </summary>
        [CanBeNull]
        public static BattlepassInstanceStats CACHED_BATTLE_PASS_STATS;

        /// <summary>
        /// Static entry that reaches the scene through Instance. The menu preview always shows the
        /// new stats; the end-screen preview also gets the cached level, xp and a 2f argument when
        /// a cache exists.
        /// </summary>
        public static void UpdateBattlepassUI(BattlepassInstanceStats pass)
        {
            Instance.m_battlePassPreviewUI.SetProgress(pass);
            
            if(CACHED_BATTLE_PASS_STATS == null)
            {
                Instance.m_EndScreenbattlePassPreviewUI.SetProgress(pass);
            }
            else
            {
                Instance.m_EndScreenbattlePassPreviewUI.SetProgress(pass,
                        CACHED_BATTLE_PASS_STATS.level,
                        CACHED_BATTLE_PASS_STATS.xp, 2f);
            }
        }
        /// <summary>
        /// Does nothing until stats have been cached.
        /// </summary>
        public void LoadCachedBattlepassStats()
        {
            if(CACHED_BATTLE_PASS_STATS == null)
                return;
            Instance.m_battlePassPreviewUI.SetProgress(CACHED_BATTLE_PASS_STATS);
            Instance.m_EndScreenbattlePassPreviewUI.SetProgress(CACHED_BATTLE_PASS_STATS);
        }

        public static BattlepassInstanceStats GetCachedBattlepassStats()
        {
            return CACHED_BATTLE_PASS_STATS;
        }

        /// <summary>
        /// Shows the popup after delay real seconds; yielding level then waits one more frame,
        /// since Unity treats a plain value as a one-frame wait. The label is one above level, so
        /// level 4 shows "LVL 5".
        /// </summary>
        public void EnqueRewardUI(BattlePassLevel battlepassRewardsLevel, uint level, string header = "BATTLEPASS LEVEL UP", float delay = 4.5f)
        {
            StartCoroutine(ShowDelayed());

            IEnumerator ShowDelayed()
            {
                yield return new WaitForSecondsRealtime(delay);
                yield return level;

                m_ItemPopup.EnqueItemsRecieved(battlepassRewardsLevel.Items, header, string.Format("LVL {0}", level + 1));
            }
        }
    }
}
