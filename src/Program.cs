/*
 * The start: does the engine's part of starting the game. It holds the table of scenes that the
 * game loads, each as the root objects (their classes) that the scene carries, loads scene 0 and runs the
 * frame loop while typed commands on standard input stand in for the player:
 *   key <KeyCode> down|up, mouse <x> <y>, button <0|1|2> down|up, scroll <amount>, type <text>,
 *   click <object name>, wait <frames>, quit,
 *   friend <name> invite|join|leave|lobbydata <key> <value>|data <key> <value>|message <byte>...
 * (the left button's press over a slider presses it and the mouse then drags it; a click on a dropdown opens its list,
 * whose items are named by the options, and a click outside an open list, or the left button's press and release,
 * closes it; a bad argument is refused as an unknown command is). The loop ends on Application.Quit, on `quit` or at
 * the end of the input. No scene files exist:
 * each unassigned serialized reference of an engine-object type on a scene's objects points at the
 * scene's root object of that class if there is one (or the part of a root that the scene links it to), else gets a
 * blank placeholder, as missing art does;
 * a list gets the scene's roots of its class, else as many placeholders as the code indexes.
 * Roots and placeholders carry the children that the code finds on them, the controls that the scene
 * wires call their methods, and the prefabs that the code instantiates are built from their parts,
 * out of the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
    private const int PlaceholderDepth = 3;

    /// <summary>The project's physics settings: the layers of holstered items (HolsterWobble's) and of items held while seated (SetRigidbodySettings'), which touch no other.</summary>
    private static readonly int[] ApartLayers = { 28, 21 };

    /// <summary>The main menu's canvas under its camera, where the menu camera's intro, pages and tabs are.</summary>
    private const string MenuCanvas = "MainMenuCam/UICAM/Canvas";

    private static List<Component> s_sceneRoots;

    /// <summary>The scenes in build order: a name and the root objects that the scene carries, each as its components.</summary>
    public static readonly List<KeyValuePair<string, Type[][]>> Scenes = new List<KeyValuePair<string, Type[][]>>
    {
        Scene("MainMenu",
            new[] { typeof(ManagedUpdateHandler) },
            new[] { typeof(ManagedFixedUpdateHandler) },
            new[] { typeof(SteamManager) },
            new[] { typeof(EventSystem) },
            new[] { typeof(CursorRefocuser) },
            new[] { typeof(InterfaceSoundHandler) },
            new[] { typeof(Sonigon.SonigonFmodBankManager) },
            new[] { typeof(MenuCamPhysics) },
            new[] { typeof(MenuClock) },
            new[] { typeof(MenuPostProcessing) },
            new[] { typeof(CameraIdleMovement) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.NotificationPopup), typeof(CanvasGroup) },
            new[] { typeof(GlobalCanvasSingleton), typeof(UIMessageBox) },
            new[] { typeof(MessageOfTheDayHandler) },
            new[] { typeof(MenuGraveStoneHandler) },
            new[] { typeof(NotificationHandler) },
            new[] { typeof(LevelProgressionUI) },
            new[] { typeof(SetMC) },
            new[] { typeof(CharacterGearHandler) },
            new[] { typeof(ReloadScene) },
            new[] { typeof(Landfall.Network.PhotonServerConnector) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.MainMenuManager) },
            new[] { typeof(ACDeinitialize) },
            new[] { typeof(MenuCamSequence) },
            new[] { typeof(GoToScene) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.DripMenu) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.EquipableMenu) },
            new[] { typeof(Landfall.TABG.UI.ItemPopup) },
            new[] { typeof(Landfall.TABG.UI.PlayfabStoreUIHandler), typeof(FMODUnity.StudioEventEmitter) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.BattlepassUI), typeof(EnableIfNotPremiumPass) },
            new[] { typeof(DripCamera) },
            new[] { typeof(BattlepassUIInfoWindow) },
            new[] { typeof(LeaderboardUI) },
            new[] { typeof(Landfall.StockMarket.StockMarketHandler), typeof(Landfall.StockMarket.StockMarketNavigation) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.ResultScreen), typeof(Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline) },
            new[] { typeof(Landfall.TABG.UI.MainMenu.ResultsScreenReportPopup) }),
        Scene("BattleRoyale", MatchRoots(
            new[] { typeof(GlobalTextureSystem), typeof(OceanShoreSystem), typeof(TerrainColorSystem) },
            new[] { typeof(DepthCacheMover) },
            new[] { typeof(BossParent) },
            new[] { typeof(SoltanixStreaming) },
            new[] { typeof(DayAndNightCycle) },
            new[] { typeof(Sonigon.SonigonSoundAreaManager) },
            new[] { typeof(PropDestructionSyncer), typeof(Landfall.Network.ProjectileSyncWatcher) },
            new[] { typeof(MapSettings) })),
        Scene("DevTest", MatchRoots()),
        Scene("TABG_CS", MatchRoots(
            new[] { typeof(GM_Timer), typeof(GM_Money), typeof(GM_PointCounter) },
            new[] { typeof(CA_BuyMenu) },
            new[] { typeof(GM_RoundStart) },
            new[] { typeof(GM_ActionStart) },
            new[] { typeof(GM_CustomEvent) },
            new[] { typeof(GM_WinRound) },
            new[] { typeof(GM_LoseRound) },
            new[] { typeof(GM_WinGame) },
            new[] { typeof(GM_LoseGame) },
            new[] { typeof(GM_MoneyText), typeof(TMPro.TextMeshProUGUI) },
            new[] { typeof(GM_UI_Toggler) })),
        Scene("Deception_Network", MatchRoots()),
        Scene("Brawl", MatchRoots(
            new[] { typeof(BattleCameraTAG) },
            new[] { typeof(ScorePodiumHandler) },
            new[] { typeof(BrawlLootSelector) })),
        Scene("TrainingRange", MatchRoots().Where(root => root[0] != typeof(Landfall.Network.PhotonServerHandler)).Concat(new[]
        {
            new[] { typeof(Player) },
            new[] { typeof(SlowMotion) },
            new[] { typeof(DebugGun) },
            new[] { typeof(DebugWeaponSpawner) },
            new[] { typeof(PlayerDummySpawner) },
            new[] { typeof(TargetLauncher), typeof(AddScreenShake) },
            new[] { typeof(TimeTrail), typeof(ShowKill) },
        }).ToArray()),
    };

    /// <summary>
    /// Children that a root or a placeholder carries, as the editor's control or the scene's object has them, found by
    /// the code by name or by component: keyed by the root's or placeholder's component type, or by "Class.field" of the
    /// field it fills.
    /// </summary>
    private static readonly Dictionary<string, (string Path, Type[] Components)[]> PlaceholderParts = new Dictionary<string, (string, Type[])[]>
    {
        { "TMP_Dropdown", new[] { ("Template", new[] { typeof(RectTransform) }), ("Template/Viewport/Content", new[] { typeof(RectTransform) }) } },
        { "GameUIHandler.m_CountdownObject", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "GameUIHandler.m_CustomTextObject", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "GameUIHandler.m_PlayersAliveObject", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "GameUIHandler.m_SpectatorTextObject", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "GameUIHandler.m_EndGameObject", new[] { ("PlacementText", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "GameUIHandler.m_KillObject", new[] { ("", new[] { typeof(KillFeedback), typeof(OneShotSFX) }), ("PlayerName", new[] { typeof(TMPro.TextMeshProUGUI) }),
            ("TotalKills", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "MessageOfTheDayHandler", new[] { ("Text", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "ScoreboardUIHandler.m_BoxGridObject", new[] { ("", new[] { typeof(UnityEngine.UI.VerticalLayoutGroup) }) } },
        { "BattleCameraTAG", new[] { ("Camera", new[] { typeof(Camera) }) } },
        { "SetMC", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "KillFeedUI.sourceItem", new[] { ("", new[] { typeof(KillFeedItem), typeof(InactivePart) }) } },
        { "PlayerVisibility.players", new[] { ("", new[] { typeof(CharacterGearHandler) }) } },
        { "Marker.markerObject", new[] { ("Visuals", new[] { typeof(MarkerVisuals), typeof(ScaleShake), typeof(TMPro.TextMeshPro) }) } },
        { "MapHandler.markerBalls", new[] { ("Ball", new[] { typeof(UnityEngine.UI.Image) }) } },
        { "MapHandler.playerBalls", new[] { ("Ball", new[] { typeof(UnityEngine.UI.Image) }), ("Name", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "WaitingForMatchmakingUIHandler", new[] { ("Holder/Text", new[] { typeof(TMPro.TextMeshProUGUI) }), ("Holder/Cancel", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "MenuCamSequence", new[] { ("Logo", new[] { typeof(CodeAnimationTABG), typeof(InactivePart) }),
            (MenuCanvas, new[] { typeof(MenuTransitions), typeof(EnableUIAfterTime), typeof(InputEvent) }),
            (MenuCanvas + "/Tabs", new[] { typeof(Landfall.TABG.UI.TABS) }), (MenuCanvas + "/Tabs/PlayTab", new[] { typeof(Landfall.TABG.UI.TabButton) }),
            (MenuCanvas + "/Tabs/DripTab", new[] { typeof(Landfall.TABG.UI.TabButton) }), (MenuCanvas + "/Tabs/EquipablesTab", new[] { typeof(Landfall.TABG.UI.TabButton) }),
            (MenuCanvas + "/Tabs/StoreTab", new[] { typeof(Landfall.TABG.UI.TabButton) }), (MenuCanvas + "/Tabs/BattlepassTab", new[] { typeof(Landfall.TABG.UI.TabButton) }),
            (MenuCanvas + "/Tabs/LeaderboardTab", new[] { typeof(Landfall.TABG.UI.TabButton) }), (MenuCanvas + "/Tabs/StockMarketTab", new[] { typeof(Landfall.TABG.UI.TabButton) }),
            (MenuCanvas + "/Tabs/PartyTab", new[] { typeof(Landfall.TABG.UI.TabButton) }), (MenuCanvas + "/Tabs/OptionsTab", new[] { typeof(Landfall.TABG.UI.TabButton) }),
            (MenuCanvas + "/MainScreen/LowerLeftButtons/Ready", new[] { typeof(UnityEngine.UI.Button) }),
            (MenuCanvas + "/MainScreen/LowerLeftButtons/Ready/ReadyImage", new[] { typeof(UnityEngine.UI.Image), typeof(CodeAnimationTABG) }),
            (MenuCanvas + "/MainScreen/Catchphrase", new[] { typeof(CatchPhraseUI), typeof(PlayCatchphrase) }),
            (MenuCanvas + "/MainScreen/Catchphrase/VoiceButton", new[] { typeof(Landfall.TABG.UI.Catchphrase.CatchphraseVoiceButtonUI) }),
            (MenuCanvas + "/MainScreen/Catchphrase/VoiceButton/Dropdown", new[] { typeof(Landfall.TABG.UI.Catchphrase.CatchphraseVoiceButtonDropdown) }),
            (MenuCanvas + "/MainScreen/Catchphrase/VoiceButton/Dropdown/Cell", new[] { typeof(Landfall.TABG.UI.Catchphrase.CatchphraseVoiceCell), typeof(InactivePart) }),
            (MenuCanvas + "/Party", new[] { typeof(Landfall.Network.InviteHandler), typeof(InactivePart) }),
            (MenuCanvas + "/Options", new[] { typeof(OptionsApplyScreen), typeof(InactivePart) }),
            (MenuCanvas + "/Options/Resolution", new[] { typeof(OptionsButton), typeof(OptionsResolution) }),
            (MenuCanvas + "/Options/Screen", new[] { typeof(OptionsButton), typeof(OptionsScreen) }),
            (MenuCanvas + "/Options/Display", new[] { typeof(OptionsButton), typeof(OptionsDisplay) }),
            (MenuCanvas + "/Options/Apply", new[] { typeof(UnityEngine.UI.Button) }),
            (MenuCanvas + "/ResultScreen", new[] { typeof(TransistionResultScreen) }) } },
        { "UpdateNotificationPage.m_PatchNotePrefab", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI), typeof(InactivePart) }) } },
        { "UpdateNotificationPage.m_ReadMoreButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button), typeof(InactivePart) }) } },
        { "UpdateNotificationPage.m_ConfirmationButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "ItemPopup", new[] { ("backgroundBG", new[] { typeof(CanvasGroup) }) } },
        { "CA_BuyMenu", new[] { ("Canvas/Shop", new[] { typeof(InactivePart) }), ("Canvas/Shop/Rows", new[] { typeof(CA_ShopGunRow) }) } },
        { "BossParent", new[] { ("Arena", new[] { typeof(InactivePart) }), ("Arena/Fight", new[] { typeof(BossFightHandler) }) } },
        { "BossFightHandler.challengeObject", new[] { ("", new[] { typeof(InactivePart) }) } },
        { "WorldDrop.rareSpawns", new[] { ("Spawn", new Type[0]) } },
        { "WorldDrop.epicSpawns", new[] { ("Spawn", new Type[0]) } },
        { "WorldDrop.legendarySpawns", new[] { ("Spawn", new Type[0]) } },
        { "PlayerLootArm.armObject", new[] { ("", new[] { typeof(KeepRelativePos) }) } },
        { "CleansingMenuUI.m_cell", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }), ("Text", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "RessurcetPlayerMenuUI.m_cell", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }), ("Text", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "BlessingsMenu.gridObject", BlessingCells("RolledCell") },
        { "BlessingsMenu.slotsGrid", BlessingCells("SlotCell") },
        { "BlessingsMenu.m_BlessButton", new[] { ("", new Type[0]) } },
        { "BlessingsMenu.m_CleanseButton", new[] { ("", new Type[0]) } },
        { "BlessingsMenu.m_ReviveButton", new[] { ("", new Type[0]) } },
        { "BlessingsMenu.menuObject", new[] { ("Close", new Type[0]) } },
        { "BlessingsMenu.blessingsObject", new[] { ("Back", new Type[0]) } },
        { "BlessingsMenu.slotsObject", new[] { ("Back", new Type[0]) } },
        { "BlessingsMenu.cleanseObject", new[] { ("", new[] { typeof(InactivePart), typeof(CleansingMenuUI) }), ("Back", new Type[0]) } },
        { "BlessingsMenu.reviveObject", new[] { ("", new[] { typeof(InactivePart), typeof(RessurcetPlayerMenuUI) }), ("Back", new Type[0]) } },
        { "GoToScene", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "TargetLauncher", new[] { ("Barrel", new[] { typeof(Animator) }), ("Barrel/ShootPosition", new[] { typeof(ShootPosition) }),
            ("Fire", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "TeamMateNames.playerNamePrefab", new[] { ("", new[] { typeof(InactivePart), typeof(TeamMateNameUI) }) } },
        { "HitmarkInstance.trans", new[] { ("", new[] { typeof(InactivePart), typeof(Animator), typeof(UnityEngine.UI.Image) }), ("Damage", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "MenuTransitions", new[] { ("EscapePage", new[] { typeof(GenericTransistion) }) } },
        { "GenericTransistion.obj", new[] { ("Quit", new[] { typeof(QuitButton), typeof(UnityEngine.UI.Button) }) } },
        { "DripMenu", new[] { ("", new[] { typeof(InactivePart) }) }.Concat(Enum.GetNames(typeof(Gear.GearType)).SelectMany(type => new[]
            { (type, new[] { typeof(Landfall.TABG.UI.MainMenu.DripEquipSlot) }), (type + "/Remove", new[] { typeof(Landfall.TABG.UI.MainMenu.DripEquipSlotRemoveButton) }) })).ToArray() },
        { "EquipableMenu", new[] { ("", new[] { typeof(InactivePart) }), ("Parrot", new[] { typeof(Landfall.TABG.UI.MainMenu.GenericEquipSlot) }), ("Parrot/Remove", new Type[0]),
            ("Music", new[] { typeof(Landfall.TABG.UI.MainMenu.GenericEquipSlot) }), ("Music/Remove", new Type[0]) } },
        { "SlotEquipList.cellPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.SlotEquipListCell), typeof(InactivePart) }) } },
        { "CatchPhraseWordButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "CatchPhraseUI.playButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "CatchPhraseUI.pitchSlider", new[] { ("", new Type[0]) } },
        { "DripGearList.searchField", new[] { ("", new Type[0]) } },
        { "ItemPopup.confirmButtons", new[] { ("ConfirmPurchase", new[] { typeof(UnityEngine.UI.Button) }), ("CancelPurchase", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "ItemPopup.okButtons", new[] { ("ClosePurchase", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "PlayfabStoreUIHandler", new[] { ("", new[] { typeof(InactivePart) }), ("CoinPacksButton", new[] { typeof(UnityEngine.UI.Button) }),
            ("MainStoreButton", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "BattlepassUI", new[] { ("", new[] { typeof(InactivePart) }), ("BuyBattlePass", new[] { typeof(UnityEngine.UI.Button), typeof(BuyBattlePassUIHandler) }) } },
        { "BattlepassUI.leftButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "BattlepassUI.rightButton", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "BattlepassUIInfoWindow", new[] { ("", new[] { typeof(CurveAnimation), typeof(RectTransform) }) } },
        { "BattlepassBoughtPopup", new[] { ("", new[] { typeof(InactivePart) }), ("BoughtPassOk", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "LeaderboardUI", new[] { ("", new[] { typeof(InactivePart) }), ("Top", new[] { typeof(UnityEngine.UI.Button) }), ("Adjecent", new[] { typeof(UnityEngine.UI.Button) }),
            ("Friends", new[] { typeof(UnityEngine.UI.Button) }), ("Kills", new[] { typeof(UnityEngine.UI.Button) }), ("Wins", new[] { typeof(UnityEngine.UI.Button) }),
            ("Deaths", new[] { typeof(UnityEngine.UI.Button) }), ("Losses", new[] { typeof(UnityEngine.UI.Button) }), ("Level", new[] { typeof(UnityEngine.UI.Button) }),
            ("AllTime", new[] { typeof(UnityEngine.UI.Button) }), ("Monthly", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "StockMarketHandler", new[] { ("", new[] { typeof(InactivePart) }), ("Ownership", new[] { typeof(Landfall.StockMarket.UI.Stock_Ownership_UI) }),
            ("Ownership/ViewStock", new[] { typeof(UnityEngine.UI.Button) }), ("Stock", new[] { typeof(Landfall.StockMarket.Stock_Page_UI), typeof(InactivePart) }),
            ("Page2", new[] { typeof(InactivePart) }), ("Page3", new[] { typeof(InactivePart) }), ("Done", new[] { typeof(InactivePart) }),
            ("Done/Continue", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "ResultScreen", new[] { ("", new[] { typeof(InactivePart) }), ("Back", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "ReslutsScreenTimeline.eventPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.ResultsScreenTimelineEventUI), typeof(RectTransform), typeof(InactivePart) }) } },
        { "ResultsScreenTimelineEventUI.iconPrefab", new[] { ("", new[] { typeof(UnityEngine.UI.Image), typeof(Landfall.TABG.UI.MainMenu.ReslutScreenTimelineEventIconUI), typeof(InactivePart) }) } },
        { "ResultsScreenReportPopup", new[] { ("", new[] { typeof(InactivePart) }) } },
        { "ReportPopupUI", new[] { ("SubmitReport", new[] { typeof(UnityEngine.UI.Button) }) } },
        { "Stock_Ownership_UI.m_StockCell", new[] { ("", new[] { typeof(Landfall.StockMarket.UI.Stock_Owned_Cell_UI), typeof(UnityEngine.UI.Button), typeof(InactivePart) }) } },
    };

    /// <summary>
    /// The prefab assets that scenes' fields hold, by "Class.field", each as its parts: a path under the prefab's root
    /// ("" for the root itself) and the components there. A prefab is kept out of the scene under an inactive holder, so
    /// it is neither woken nor found, and Instantiate makes live copies of it. A scene root whose class names an entry
    /// here is a copy of that prefab placed in the scene (the offline scene's player). "*.field" gives the prefab that a
    /// field of that name holds on any class (the slots' tooltip parts).
    /// </summary>
    private static readonly Dictionary<string, (string Path, Type[] Components)[]> Prefabs = new Dictionary<string, (string, Type[])[]>
    {
        { "PhotonServerHandler.m_PlayerObject", PlayerPrefab() },
        { "Player.m_inventoryPrefab", new[] { ("", new[] { typeof(InventoryUI), typeof(Landfall.Network.GameUIHandler), typeof(Landfall.TABG.UI.InventoryUIManager), typeof(PickupManager) }),
            ("Map", new[] { typeof(Landfall.Network.MapHandler) }),
            ("Map/Images", new[] { typeof(InactivePart) }), ("AngleBar", new[] { typeof(AngleBarHandler) }), ("KillFeed", new[] { typeof(Landfall.Network.KillFeedUI) }),
            ("WeaponHUD", new[] { typeof(Landfall.TABG.UI.WeaponHUD) }), ("GrenadeHUD", new[] { typeof(GrenadeSlotVisualiser) }), ("Inventory", new[] { typeof(InactivePart) }),
            ("Inventory/Tooltip", new[] { typeof(RectTransform), typeof(Landfall.TABG.UI.InventoryTooltip) }),
            ("Inventory/Weapon1", new[] { typeof(Landfall.TABG.UI.WeaponSlot) }), ("Inventory/Weapon1/subSlot01", new[] { typeof(Landfall.TABG.UI.WeaponSubSlot) }),
            ("Inventory/Weapon1/subSlot02", new[] { typeof(Landfall.TABG.UI.WeaponSubSlot) }), ("Inventory/Weapon2", new[] { typeof(Landfall.TABG.UI.WeaponSlot) }),
            ("Inventory/Weapon2/subSlot01", new[] { typeof(Landfall.TABG.UI.WeaponSubSlot) }), ("Inventory/Weapon2/subSlot02", new[] { typeof(Landfall.TABG.UI.WeaponSubSlot) }),
            ("Inventory/Offhand", new[] { typeof(Landfall.TABG.UI.OffhandWeaponSlot) }), ("Inventory/Backpack", new[] { typeof(Landfall.TABG.UI.ItemSlots) }),
            ("Inventory/Blessing1", new[] { typeof(Landfall.TABG.UI.BlessingSlot) }), ("Inventory/Blessing2", new[] { typeof(Landfall.TABG.UI.BlessingSlot) }),
            ("Inventory/Blessing3", new[] { typeof(Landfall.TABG.UI.BlessingSlot) }), ("Inventory/Grenades", new[] { typeof(Landfall.TABG.UI.GrenadeSlot) }),
            ("Inventory/Drop", new[] { typeof(Landfall.TABG.UI.DropSlot), typeof(CanvasGroup) }), ("Inventory/Dragged", new[] { typeof(Landfall.TABG.UI.DraggedItem) }),
            ("Inventory/Nearby", new[] { typeof(Landfall.TABG.UI.InventoryNearbyList) }),
            ("SlotFlash", new[] { typeof(Landfall.TABG.UI.InventorySlotVisualiser) }), ("Inventory/Curses", new[] { typeof(Landfall.TABG.UI.CurseUI) }),
            ("Chat", new[] { typeof(PhysicsScaler) }), ("Chat/Input", new[] { typeof(TABGInputTag), typeof(TMPro.TMP_InputField) }),
            ("SpecialRound", new[] { typeof(SpecialRoundUI) }), ("SpecialRound/Panel", new[] { typeof(Animator), typeof(InactivePart) }),
            ("Health", new[] { typeof(HealthBarHandler) }), ("Names", new[] { typeof(Landfall.Network.TeamMateNames) }),
            ("Portraits", new[] { typeof(Landfall.Network.TeamPortraitsHandler) }), ("Portraits/List", new[] { typeof(RectTransform) }),
            ("Inventory/Tooltip/List", new Type[0]), ("Inventory/Tooltip/Empty", new[] { typeof(Landfall.TABG.UI.Tooltip.TextfieldTooltipComponent) }),
            ("Inventory/Tooltip/Curse", new[] { typeof(CurseTooltip) }), ("Healing/Bandage", new[] { typeof(HealingInvUI) }), ("Healing/Medkit", new[] { typeof(HealingInvUI) }),
            ("GrenadeWheel", new[] { typeof(GrenadeWheel), typeof(CanvasGroup) }), ("ProgressBar", new[] { typeof(ProgressBar) }),
            ("Inventory/Grenades1", new[] { typeof(Landfall.TABG.UI.GrenadeSlot) }), ("Inventory/Grenades2", new[] { typeof(Landfall.TABG.UI.GrenadeSlot) }),
            ("GrenadeHUD/Slot0", new[] { typeof(GrenadeSlotVisualiserSlot), typeof(CanvasGroup) }), ("GrenadeHUD/Slot1", new[] { typeof(GrenadeSlotVisualiserSlot), typeof(CanvasGroup) }),
            ("GrenadeHUD/Slot2", new[] { typeof(GrenadeSlotVisualiserSlot), typeof(CanvasGroup) }) }
            .Concat(new[] { "Weapon1", "Weapon2", "Offhand" }.SelectMany(slot => new[] { "Muzzle", "Scope", "Utility" }
                .Select(type => ("Inventory/" + slot + "/" + type, new[] { typeof(Landfall.TABG.UI.AttatchmentSlot) })))).ToArray() },
        { "PhotonServerHandler.m_Plane", new[] { ("", new[] { typeof(Dropper) }), ("Body/Seat", new[] { typeof(Seat) }), ("Body/Seat/Exit", new[] { typeof(SeatExit) }) } },
        { "PhotonServerHandler.m_TheRing", new[] { ("", new[] { typeof(TheRing) }) } },
        { "InventoryUI.lockedOutScreen", new[] { ("", new[] { typeof(Landfall.Network.UILockedOutScreen) }) } },
        { "ScoreboardUIHandler.m_TeamBoxCell", new[] { ("", new[] { typeof(Landfall.Network.TeamStandingScoreboardUIHandler), typeof(UnityEngine.UI.Image) }) } },
        { "TeamStandingScoreboardUIHandler.m_PlayerCell", new[] { ("", new[] { typeof(Landfall.Network.PlayerStandingScoreboardHandler), typeof(UnityEngine.UI.Image) }) } },
        { "ItemSlots.itemSlotPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.ItemSlot) }) } },
        { "TABGChat.m_preChatPopup", new[] { ("", new[] { typeof(TABGChatPopup), typeof(FollowTransform), typeof(PhysicsScaler) }), ("Text", new[] { typeof(TMPro.TextMeshPro) }) } },
        { "InviteHandler.m_CellPrefab", new[] { ("", new[] { typeof(UnityEngine.UI.Button) }), ("Name", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "CA_ShopGunRow.categoryItem", new[] { ("", new[] { typeof(UnityEngine.UI.Image) }), ("Text", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "CA_ShopGunRow.itemItem", new[] { ("", new[] { typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(CA_ItemButton) }),
            ("Name", new[] { typeof(TMPro.TextMeshProUGUI) }), ("Icon", new[] { typeof(UnityEngine.UI.Image) }), ("Cost", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "BossFightHandler.m_BossPlayer", OfflinePlayerPrefab() },
        { "BossFightHandler.timerObj", new[] { ("", new[] { typeof(DeathTimer) }) } },
        { "PhotonServerHandler.m_SpellDrop", new[] { ("", new[] { typeof(WorldDrop), typeof(BoxCollider), typeof(InteractableEvent) }) } },
        { "TeamPortraitsHandler.portraitPrefab", new[] { ("", new[] { typeof(HealthBarHandler) }), ("Name", new[] { typeof(TMPro.TextMeshProUGUI) }),
            ("Death", new[] { typeof(InactivePart) }) } },
        { "PhotonServerHandler.m_BombPlantedDrop", new[] { ("", new[] { typeof(BoxCollider), typeof(BombDefuseInteractable) }) } },
        { "Player", OfflinePlayerPrefab() },
        { "PlayerDummySpawner.player", OfflinePlayerPrefab() },
        { "TargetLauncher.dummy", OfflinePlayerPrefab() },
        { "TABGChat.m_rock", new[] { ("", new[] { typeof(TalkingRock) }), ("Dust", new[] { typeof(InactivePart), typeof(ParticleSystem) }) } },
        { "TalkingRock.m_chatPopup", new[] { ("", new[] { typeof(TABGChatPopup), typeof(FollowTransform), typeof(PhysicsScaler) }), ("Text", new[] { typeof(TMPro.TextMeshPro) }) } },
        { "DripGearList.gearEntryPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.DripGearListButton) }) } },
        { "DripColorSelection.prefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.DripColorButton), typeof(UnityEngine.UI.Image) }) } },
        { "CatchPhraseUI.wordPrefab", new[] { ("", new[] { typeof(CatchPhraseListButton), typeof(UnityEngine.UI.Button) }) } },
        { "CatchPhraseUI.categoryPrefab", new[] { ("Name", new[] { typeof(TMPro.TextMeshProUGUI) }) } },
        { "ItemPopup.itemPrefab", new[] { ("", new[] { typeof(StorePopupItem) }) } },
        { "ItemPopup.itemRecievedPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.RecievedItemUI) }) } },
        { "PlayfabStoreUIHandler.m_gearPlayerPrefab", new[] { ("", new[] { typeof(CharacterGearHandler) }), ("Camera", new[] { typeof(Camera) }),
            ("Turntable", new[] { typeof(ThriftShopCharacter) }) } },
        { "PlayfabStoreUIHandler.m_ThriftShopPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.StoreItem), typeof(RectTransform) }) } },
        { "PlayfabStoreUIHandler.m_moneyCoinsPackPrefab", new[] { ("", new[] { typeof(MoneyCoinPack) }) } },
        { "BattlepassUI.m_levelParentPrefab", new[] { ("", new[] { typeof(BattlepassLevelUI) }) } },
        { "BattlepassUI.m_clothingItemPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.BattlePassClothingItemUI), typeof(RectTransform) }) } },
        { "BattlepassUI.m_moneyCoinsItemPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.BattlePassMCItemUI), typeof(RectTransform) }) } },
        { "BattlepassUI.m_itemPackPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.BattlePassItemPackUI), typeof(RectTransform) }) } },
        { "BattlepassUI.m_equipablePrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.BattlepassEquipableUI), typeof(RectTransform) }) } },
        { "BattlepassUI.m_voicePrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.MainMenu.BattlePassVoicePackUI), typeof(RectTransform) }) } },
        { "LeaderboardUI.cellPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.LeaderboardUICell) }) } },
        { "WeaponHUD.weaponObjectPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.WeaponHUDObject) }) } },
        { "InventoryNearbyList.catagoryPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.NearbyCatagory) }) } },
        { "InventoryNearbyList.weaponCatagoryPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.NearbyCatagory) }) } },
        { "InventoryNearbyList.itemPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.NearbyItem) }) } },
        { "InventoryNearbyList.weaponPrefab", new[] { ("", new[] { typeof(Landfall.TABG.UI.NearbyItem) }) } },
        { "*.ItemNameTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.WeaponNameTooltipComponent) }) } },
        { "*.WeaponNameTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.WeaponNameTooltipComponent) }) } },
        { "*.ItemIconTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.WeaponIconTooltipComponent) }) } },
        { "*.WeaponIconTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.WeaponIconTooltipComponent) }) } },
        { "*.WeaponAmmoTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.WeaponAmmoTooltipComponent) }) } },
        { "*.BlessingDescriptionTooltip", new[] { ("", new[] { typeof(TMPro.TextMeshProUGUI), typeof(Landfall.TABG.UI.Tooltip.BlessingDescriptionTooltipComponent) }) } },
        { "*.NotUsedTooltip", new[] { ("", new[] { typeof(Landfall.TABG.UI.Tooltip.DummyTooltipComponent) }) } },
        { "HealingInvUI.healingItem", new[] { ("", new[] { typeof(Pickup) }) } },
        { "GrenadeWheel.shardPrefab", new[] { ("", new[] { typeof(UnityEngine.UI.Image) }) } },
    };

    /// <summary>The player: the body's parts, the look rotators with the camera, and the hands, holders and handlers that its code finds.</summary>
    private static (string Path, Type[] Components)[] PlayerPrefab()
    {
        return new[]
        {
            ("", new[] { typeof(Player), typeof(Landfall.Network.NetworkPlayer), typeof(HasControl), typeof(InputHandler), typeof(StandingDataHandler),
                typeof(AnimationHandler), typeof(MovementHandler), typeof(MovementDataHandler), typeof(InteractionHandler), typeof(PlayerDeath),
                typeof(RagdollHandler), typeof(Sitting), typeof(Resurection), typeof(TABGChat), typeof(WeaponHandler), typeof(CharacterGearHandler),
                typeof(Healing), typeof(Standing), typeof(Strength), typeof(Gravity), typeof(Swimming), typeof(CurseHandler), typeof(Skydiving),
                typeof(Holding), typeof(RigidbodyHolder), typeof(AltarReviveHandler), typeof(DamageEffects), typeof(StepHandler), typeof(PlayerMaterialSwapper) }),
            ("TabsUnit/Armature", new Type[0]),
            ("Hip", new[] { typeof(Hip), typeof(Rigidbody), typeof(CapsuleCollider), typeof(Balance), typeof(AnimationObject), typeof(CollisionChecker) }),
            ("Hip/Torso", new[] { typeof(Torso), typeof(Rigidbody), typeof(CapsuleCollider), typeof(Balance), typeof(AnimationObject) }),
            ("Hip/Torso/Head", new[] { typeof(Head), typeof(Rigidbody), typeof(SphereCollider), typeof(Balance) }),
            ("Hip/Torso/HandLeft", new[] { typeof(HandLeft), typeof(Rigidbody), typeof(MeleeWeapon), typeof(AnimationObject), typeof(ConfigurableJoint) }),
            ("Hip/Torso/HandRight", new[] { typeof(HandRight), typeof(Rigidbody), typeof(MeleeWeapon), typeof(AnimationObject), typeof(ConfigurableJoint) }),
            ("Hip/FootLeft", new[] { typeof(FootLeft), typeof(Rigidbody), typeof(AnimationObject), typeof(CollisionChecker) }),
            ("Hip/FootRight", new[] { typeof(FootRight), typeof(Rigidbody), typeof(AnimationObject), typeof(CollisionChecker) }),
            ("CameraRig", new[] { typeof(CameraMovement) }),
            ("CameraRig/RotationX", new[] { typeof(TABG.RotateByMouseInput) }),
            ("CameraRig/RotationX/RotationY", new[] { typeof(TABG.MouseYLook) }),
            ("CameraRig/RotationX/RotationY/PlayerCamera", new[] { typeof(PlayerCamera), typeof(Camera), typeof(FMODUnity.StudioListener),
                typeof(UnityStandardAssets.ImageEffects.Blur), typeof(VisualEffects), typeof(IgnoreLocalAxis) }),
            ("CameraRig/RotationX/RotationY/HoldingBase", new[] { typeof(HoldingBaseTransform) }),
            ("CameraRig/RotationX/RotationY/GrabbingBase", new[] { typeof(GrabbingBaseTransform) }),
            ("CameraRig/RotationX/RotationY/RotationTarget", new[] { typeof(RotationTarget) }),
            ("SpectateHaxRotator", new Type[0]),
            ("CharacterCamera", new[] { typeof(UICharacterCamera), typeof(Camera) }),
            ("ProgressBar", new[] { typeof(ProgressBar) }),
            ("AltFire", new[] { typeof(PlayerAltFireHandler) }),
            ("Sounds", new[] { typeof(Player2dSFX) }),
            ("PlayerEffects", new[] { typeof(PlayerEffects) }),
            ("Catchphrase", new[] { typeof(PlayCatchphrase), typeof(AudioSource) }),
            ("", new[] { typeof(SetAnimationByInput), typeof(RotationHandler), typeof(ReachOutBehaviour), typeof(PlayerKnockback), typeof(PhysicsEffects),
                typeof(RigidbodyToggler) }),
            ("Hip/Torso/Head/Eyes", new[] { typeof(Eyes) }),
            ("Hip/Torso/HandLeft/Palm", new[] { typeof(BoxCollider) }),
            ("Hip/Torso/HandRight/Palm", new[] { typeof(BoxCollider) }),
            ("LootArm", new[] { typeof(PlayerLootArm) }),
            ("BlessingsMenu", new[] { typeof(BlessingsMenu) }),
            ("BlessingsMenu/Holder/StatsHover", new[] { typeof(BlessingStatsHover) }),
            ("PlayerEffects", new[] { typeof(PlayerMovementSlowHandler), typeof(PlayerDamageOverTimeHandler), typeof(PlayerChargedEffectHandler),
                typeof(PlayerHoverEffect), typeof(PlayerPullEffect) }),
            ("CameraRig/RotationX/RotationY/PlayerCamera", new[] { typeof(StunEffect), typeof(FadeToBlack) }),
            ("CameraRig/RotationX/RotationY/PlayerCamera/Black", new[] { typeof(UnityEngine.UI.Image) }),
            ("CameraRig", new[] { typeof(TABG.CameraRecoil), typeof(FollowTransform), typeof(WobbleShake) }),
            ("Hitmarks", new[] { typeof(Hitmark) }),
            ("Hip", new[] { typeof(Damagable) }), ("Hip/Torso", new[] { typeof(Damagable) }), ("Hip/Torso/Head", new[] { typeof(Damagable) }),
            ("", new[] { typeof(BlessingCooldownHandler) }), ("CastingTimer", new[] { typeof(CastingTimer) }),
        };
    }

    /// <summary>A player with no network part, as the boss arena's and the training range's are: the defuse that the network part adds is its own.</summary>
    private static (string Path, Type[] Components)[] OfflinePlayerPrefab()
    {
        return PlayerPrefab().Select(p => (p.Path, p.Components.Select(c => c == typeof(Landfall.Network.NetworkPlayer) ? typeof(DefuseBombBehaviour) : c).ToArray())).ToArray();
    }

    /// <summary>The body's part at the path under the holder (the player's), else a blank child named after the field, as a character with no body has.</summary>
    private static Func<Component, object> BodyPart(string path, string field)
    {
        return holder => holder.transform.Find(path) ?? Child(field, holder.transform).transform;
    }

    /// <summary>The three cells of the altar menu's blessing grid, each with its colour, ball, rarity and name.</summary>
    private static (string Path, Type[] Components)[] BlessingCells(string name)
    {
        return Enumerable.Range(0, 3).SelectMany(i => new[]
        {
            (name + i, new[] { typeof(UnityEngine.UI.Image), typeof(BlessingButton) }),
            (name + i + "/Ball/BGRID", new[] { typeof(UnityEngine.UI.Image) }),
            (name + i + "/Rarity", new[] { typeof(TMPro.TextMeshProUGUI) }),
            (name + i + "/BlessingName", new[] { typeof(TMPro.TextMeshProUGUI) }),
        }).ToArray();
    }

    /// <summary>
    /// Values that the scenes' and prefabs' objects hold in place of their defaults, by "Class.field", by "Scene/Class.field" in
    /// that scene alone, or by "Object/Class.field" for that object's component (the engine's own too); a path given to a
    /// reference points it at that part. A match's menu rests on the game page, the main menu's on the main page; the player's
    /// hip carries the body parts, held still on it as joints would hold them, the hands each hang on the torso by a joint that
    /// lets them reach 1 m from their place, and the camera rig follows the hip at eye height.
    /// "Object/Transform.localPosition" places that part: the hands and the holding base sit ahead of the body, so that what
    /// they hold stays out of it, and the rotation target ahead of the view, which the body turns to; the camera shows every
    /// layer, aiming or not.
    /// Paths given to an array point it at those parts, and a path that no parent holds names the scene's root of that
    /// name; "Class.field" with an index is the value that the list's element of that index starts from. The slots hold
    /// their gear and equipable types, and the store's second page shows the coin packs. A function gives each holder its own
    /// value (the healing keys' items, by the part's name; a weapon sub-slot's or attachment slot's own weapon slot; the gear bones
    /// of a character, its body's parts).
    /// </summary>
    private static readonly Dictionary<string, object> Values = new Dictionary<string, object>
    {
        { "MenuTransitions.mainState", MenuState.TABGMenuState.Game },
        { "MainMenu/MenuTransitions.mainState", MenuState.TABGMenuState.Main },
        { "MenuCamSequence.slowDownCurve", AnimationCurve.Linear(0f, 0f, 0.1f, 1f) },
        { "OptionsButton.valueNames", new[] { "WINDOWED", "FULLSCREEN" } },
        { "OptionsButton.specificDefault", 1 },
        { "DayAndNightCycle.timeFrames", new[] { new DayAndNightCycle.TimeOfDay { time = 0f, keyframeName = "Night" }, new DayAndNightCycle.TimeOfDay { time = 0.5f,
            keyframeName = "Day", lightStr = 1f, sunColor = Color.white, ambienceColor = Color.white, skyColor = Color.white, sunMatColor = Color.white } } },
        { "Hip/Rigidbody.m_drag", 4f },
        { "Hip/Rigidbody.m_angularDrag", 10f },
        { "Torso/Rigidbody.m_isKinematic", true },
        { "Head/Rigidbody.m_isKinematic", true },
        { "HandLeft/Rigidbody.m_isKinematic", true },
        { "HandRight/Rigidbody.m_isKinematic", true },
        { "FootLeft/Rigidbody.m_isKinematic", true },
        { "FootRight/Rigidbody.m_isKinematic", true },
        { "HandLeft/Joint.m_connectedBody", "Torso" },
        { "HandLeft/ConfigurableJoint.m_xMotion", ConfigurableJointMotion.Limited },
        { "HandLeft/ConfigurableJoint.m_yMotion", ConfigurableJointMotion.Limited },
        { "HandLeft/ConfigurableJoint.m_zMotion", ConfigurableJointMotion.Limited },
        { "HandLeft/ConfigurableJoint.m_linearLimit", new SoftJointLimit { limit = 1f } },
        { "HandRight/Joint.m_connectedBody", "Torso" },
        { "HandRight/ConfigurableJoint.m_xMotion", ConfigurableJointMotion.Limited },
        { "HandRight/ConfigurableJoint.m_yMotion", ConfigurableJointMotion.Limited },
        { "HandRight/ConfigurableJoint.m_zMotion", ConfigurableJointMotion.Limited },
        { "HandRight/ConfigurableJoint.m_linearLimit", new SoftJointLimit { limit = 1f } },
        { "Swimming.curve", AnimationCurve.Linear(-1f, 1f, 0.5f, 0f) },
        { "PlayerHoverEffect.upForce", 30f },
        { "CameraRecoil.xRotation", "CameraRig/RotationX" },
        { "CameraRig/FollowTransform.target", "Hip" },
        { "CameraRig/FollowTransform.offset", new Vector3(0f, 0.8f, 0f) },
        { "GoToScene.sceneName", "TrainingRange" },
        { "GoToScene.goOffline", true },
        { "player/HasControl.hasControl", false },
        { "dummy/HasControl.hasControl", false },
        { "FadeToBlack.image", "Black" },
        { "WobbleShake.movementMultiplier", 1f },
        { "Health/HealthBarHandler.m_IsMainHealth", true },
        { "TeamPortraitsHandler.m_ShowFriendly", true },
        { "MarkerRaycaster.mask", (LayerMask)LayerMask.GetMask("Terrain", "Map") },
        { "EscapePage/GenericTransistion.menuState", MenuState.TABGMenuState.Escape },
        { "HEAD/DripEquipSlot.GearType", Gear.GearType.HEAD },
        { "TORSO/DripEquipSlot.GearType", Gear.GearType.TORSO },
        { "LEGS/DripEquipSlot.GearType", Gear.GearType.LEGS },
        { "FEET/DripEquipSlot.GearType", Gear.GearType.FEET },
        { "ARMOR/DripEquipSlot.GearType", Gear.GearType.ARMOR },
        { "HELMET/DripEquipSlot.GearType", Gear.GearType.HELMET },
        { "EquipSlot.removeButton", "Remove" },
        { "Parrot/GenericEquipSlot.EquipableType", EquipableType.Parrot },
        { "Music/GenericEquipSlot.EquipableType", EquipableType.Music },
        { "CatchPhraseUI.voiceButton", "VoiceButton" },
        { "CatchphraseVoiceButtonUI.dropdown", "Dropdown" },
        { "CatchphraseVoiceButtonDropdown.prefab", "Cell" },
        { "PlayfabStoreUIHandler.storeStates1", new Landfall.TABG.UI.PlayfabStoreUIHandler.StoreStateWrapper { storeState = Landfall.TABG.UI.PlayfabStoreUIHandler.StoreState.MoneyCoins } },
        { "BattlepassUI/EnableIfNotPremiumPass.target", "BuyBattlePass" },
        { "ReportPopupUI.ReportTypes", Enum.GetValues(typeof(IncidentType)).Cast<IncidentType>()
            .Select(type => new Landfall.TABG.UI.ReportPopupUI.ReportType { incidentType = type, displayName = type.ToString() }).ToArray() },
        { "ResultsScreenTimelineEventUI.EventColor", new Dictionary<Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType, Color>
            { { Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType.Kill, Color.white }, { Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType.Death, Color.white } } },
        { "ResultsScreenTimelineEventUI.EventSprite", new Dictionary<Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType, Sprite>
            { { Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType.Kill, null }, { Landfall.TABG.UI.MainMenu.ReslutsScreenTimeline.TimelineEvent.EventType.Death, null } } },
        { "StockMarketNavigation.pages", new[] { "Ownership", "Stock", "Page2", "Page3", "Done" } },
        { "LeaderboardUI.levelButton", "Level" },
        { "Ready/Selectable.m_Interactable", false },
        { "RotationTarget/Transform.localPosition", new Vector3(0f, 0f, 1f) },
        { "HoldingBase/Transform.localPosition", new Vector3(0f, -0.3f, 0.8f) },
        { "HandRight/Transform.localPosition", new Vector3(0.3f, 0.5f, 0.8f) },
        { "HandLeft/Transform.localPosition", new Vector3(-0.3f, 0.5f, 0.8f) },
        { "RotationHandler.rotationTorque", 50f },
        { "WeaponHandler.m_fullMask", (LayerMask)(-1) },
        { "WeaponHandler.m_adsMask", (LayerMask)(-1) },
        { "Player2dSFX.layer", (LayerMask)LayerMask.GetMask("Terrain", "Map") },
        { "InventorySlotVisualiser.pickupCurve", AnimationCurve.Linear(0f, 0f, 0.2f, 1f) },
        { "Medkit/HealingInvUI.isMedkit", true },
        { "HealingInvUI.healingItem", (Func<Component, object>)(ui => LootItem("HealingInvUI.healingItem", ui.name)) },
        { "Torso/Damagable.isMainDamagableOnBody", true },
        { "InteractionHandler.groundLayerMask", (LayerMask)LayerMask.GetMask("Map", "Terrain") },
        { "InteractionHandler.m_throwingMask", (LayerMask)LayerMask.GetMask("Map", "Terrain") },
        { "Grenades1/GrenadeSlot.grenadeIndex", 1 },
        { "Grenades2/GrenadeSlot.grenadeIndex", 2 },
        { "m_inventoryPrefab/InventoryUIManager.WeaponSlot02", "Inventory/Weapon2" },
        { "m_inventoryPrefab/InventoryUI.inventoryObject", "Inventory" },
        { "Weapon1/WeaponSlot.subSlot02", "subSlot02" },
        { "Weapon2/WeaponSlot.subSlot02", "subSlot02" },
        { "subSlot01/WeaponSubSlot.wp", (Func<Component, object>)(subSlot => subSlot.transform.parent.GetComponent<Landfall.TABG.UI.WeaponSlot>()) },
        { "subSlot02/WeaponSubSlot.wp", (Func<Component, object>)(subSlot => subSlot.transform.parent.GetComponent<Landfall.TABG.UI.WeaponSlot>()) },
        { "Weapon1/WeaponSlot.attatchmentSlots", new[] { "Muzzle", "Scope", "Utility" } },
        { "Weapon2/WeaponSlot.attatchmentSlots", new[] { "Muzzle", "Scope", "Utility" } },
        { "Offhand/OffhandWeaponSlot.attatchmentSlots", new[] { "Muzzle", "Scope", "Utility" } },
        { "Muzzle/AttatchmentSlot.attatchmentType", AttatchmentType.Muzzle },
        { "Scope/AttatchmentSlot.attatchmentType", AttatchmentType.Scope },
        { "Utility/AttatchmentSlot.attatchmentType", AttatchmentType.Utlity },
        { "AttatchmentSlot.weaponSlot", (Func<Component, object>)(slot => slot.transform.parent.GetComponent<Landfall.TABG.UI.Slot>()) },
        { "Holding.soundEvent", "event:/Holding/soundEvent" },
        { "InteractableEvent.promt", "{0}" },
        { "reverbSnapshotSwitcher_Indoor/StudioEventEmitter.Event", "event:/SoundAreas/reverbSnapshotSwitcher_Indoor" },
        { "reverbSnapshotSwitcher_Outdoor/StudioEventEmitter.Event", "event:/SoundAreas/reverbSnapshotSwitcher_Outdoor" },
        { "ambSwitcher_Indoor/StudioEventEmitter.Event", "event:/SoundAreas/ambSwitcher_Indoor" },
        { "ambSwitcher_Outdoor/StudioEventEmitter.Event", "event:/SoundAreas/ambSwitcher_Outdoor" },
        { "CharacterGearHandler.m_transformHead", BodyPart("Hip/Torso/Head", "m_transformHead") },
        { "CharacterGearHandler.m_transformTorso", BodyPart("Hip/Torso", "m_transformTorso") },
        { "CharacterGearHandler.m_transformFootLeft", BodyPart("Hip/FootLeft", "m_transformFootLeft") },
        { "CharacterGearHandler.m_transformFootRight", BodyPart("Hip/FootRight", "m_transformFootRight") },
    };

    /// <summary>
    /// The lists that the scene fills, by "Class.field": as many placeholders as the code indexes, each with the parts
    /// that PlaceholderParts gives the field. A list of the game's components that is not named here gets the scene's
    /// roots of its class.
    /// </summary>
    private static readonly Dictionary<string, int> Lists = new Dictionary<string, int>
    {
        { "PlayerVisibility.players", 4 },
        { "PlayerVisibility.playerNames", 4 },
        { "PlayerVisibility.playerBalls", 4 },
        { "MarkerHandler.markers", 4 },
        { "MarkerHandler.m_PingMarkers", 4 },
        { "MapHandler.markerBalls", 4 },
        { "MapHandler.playerBalls", 4 },
        { "InventorySlotVisualiser.slots", 16 },
        { "GM_Timer.testsToUpdate", 1 },
        { "GM_PointCounter.bluePointCounterTexts", 1 },
        { "GM_PointCounter.redPointCounterTexts", 1 },
        { "ScorePodiumHandler.m_PlayerNames", 4 },
        { "BrawlLootSelector.lootPresets", 1 },
        { "Hitmark.markObject", 1 },
        { "PlayfabStoreUIHandler.storeStates", 2 },
        { "PlayfabStoreUIHandler.m_FeaturedSlots", 1 },
        { "NearbyCatagory.catagoryName", 1 },
    };

    /// <summary>
    /// The controls that the scene wires to a method, by the part's key ("Class/path" under a root or placeholder of the
    /// class, "Class.field/" for a field's placeholder or prefab): a button's click, an interactable's interaction, or a slider's, input field's, toggle's or
    /// dropdown's value change, calls the method of that class on the part or its parents, else (a button) on the scene's
    /// object of that class; calls separated by "; " run in turn.
    /// </summary>
    private static readonly Dictionary<string, string> Clicks = new Dictionary<string, string>
    {
        { "MenuCamSequence/" + MenuCanvas + "/Options/Apply", "OptionsApplyScreen.ApplySettings" },
        { "UpdateNotificationPage.m_ReadMoreButton/", "UpdateNotificationPage.ReadMore" },
        { "UpdateNotificationPage.m_ConfirmationButton/", "UpdateNotificationPage.Close" },
        { "CA_ShopGunRow.itemItem/", "CA_ItemButton.Buy" },
        { "BlessingsMenu.m_BlessButton/", "BlessingsMenu.GoToBlessings" },
        { "BlessingsMenu.m_CleanseButton/", "BlessingsMenu.GoToCleanse" },
        { "BlessingsMenu.m_ReviveButton/", "BlessingsMenu.GoToRevive" },
        { "BlessingsMenu.menuObject/Close", "BlessingsMenu.Close" },
        { "BlessingsMenu.blessingsObject/Back", "BlessingsMenu.GoToMenu" },
        { "BlessingsMenu.slotsObject/Back", "BlessingsMenu.GoToMenu" },
        { "BlessingsMenu.cleanseObject/Back", "BlessingsMenu.GoToMenu" },
        { "BlessingsMenu.reviveObject/Back", "BlessingsMenu.GoToMenu" },
        { "PhotonServerHandler.m_SpellDrop/", "WorldDrop.ClickToOpen" },
        { "GoToScene/", "GoToScene.GoToSceneByName" },
        { "TargetLauncher/Fire", "TargetLauncher.StartShooting" },
        { "GenericTransistion.obj/Quit", "QuitButton.GoToMenuScene" },
        { "CatchPhraseWordButton/", "CatchPhraseWordButton.Go" },
        { "CatchPhraseUI.playButton/", "CatchPhraseUI.PlayCatchphrase" },
        { "CatchPhraseUI.wordPrefab/", "CatchPhraseListButton.Go" },
        { "ItemPopup.confirmButtons/ConfirmPurchase", "ItemPopup.ConfirmPurchase" },
        { "ItemPopup.confirmButtons/CancelPurchase", "ItemPopup.Close" },
        { "ItemPopup.okButtons/ClosePurchase", "ItemPopup.Close" },
        { "PlayfabStoreUIHandler/CoinPacksButton", "PlayfabStoreUIHandler.GoToMoneyCoinsPacks" },
        { "PlayfabStoreUIHandler/MainStoreButton", "PlayfabStoreUIHandler.GoToMainStore" },
        { "BattlepassUI.leftButton/", "BattlepassUI.ChangePage(-1)" },
        { "BattlepassUI.rightButton/", "BattlepassUI.ChangePage(1)" },
        { "BattlepassBoughtPopup/BoughtPassOk", "BattlepassBoughtPopup.Ok" },
        { "LeaderboardUI/Top", "LeaderboardUI.SetLeaderboardVision(0)" },
        { "LeaderboardUI/Adjecent", "LeaderboardUI.SetLeaderboardVision(1)" },
        { "LeaderboardUI/Friends", "LeaderboardUI.SetLeaderboardVision(2)" },
        { "LeaderboardUI/Kills", "LeaderboardUI.ShowLeaderboard(0)" },
        { "LeaderboardUI/Wins", "LeaderboardUI.ShowLeaderboard(1)" },
        { "LeaderboardUI/Deaths", "LeaderboardUI.ShowLeaderboard(2)" },
        { "LeaderboardUI/Losses", "LeaderboardUI.ShowLeaderboard(3)" },
        { "LeaderboardUI/Level", "LeaderboardUI.ShowLeaderboard(4)" },
        { "LeaderboardUI/AllTime", "LeaderboardUI.ShowLeaderboard(false)" },
        { "LeaderboardUI/Monthly", "LeaderboardUI.ShowLeaderboard(true)" },
        { "ReportPopupUI/SubmitReport", "ReportPopupUI.SubmitReport" },
        { "ResultScreen/Back", "MenuTransitions.GoToMain" },
        { "StockMarketHandler/Ownership/ViewStock", "StockMarketNavigation.GoToPageWithID(1); Stock_Page_UI.Init" },
        { "StockMarketHandler/Done/Continue", "StockMarketNavigation.GoToPageWithID(0)" },
        { "CatchPhraseUI.pitchSlider/", "CatchPhraseUI.UpdatePitch" },
        { "DripGearList.searchField/", "DripGearList.Filter" },
    };

    /// <summary>
    /// References that point at parts of the scene's roots, by "Class.field": each as "RootClass/path" of the part; a
    /// list gets all the parts, in order.
    /// </summary>
    private static readonly Dictionary<string, string[]> Links = new Dictionary<string, string[]>
    {
        { "PhotonServerConnector.m_StartButton", new[] { "MenuCamSequence/" + MenuCanvas + "/MainScreen/LowerLeftButtons/Ready" } },
        { "MainMenuManager.catchPhraseUI", new[] { "MenuCamSequence/" + MenuCanvas + "/MainScreen/Catchphrase" } },
        { "TABS.tabObjects", new[] { "MenuCamSequence/" + MenuCanvas + "/MainScreen/Catchphrase", "DripMenu", "EquipableMenu", "PlayfabStoreUIHandler", "BattlepassUI",
            "LeaderboardUI", "StockMarketHandler", "MenuCamSequence/" + MenuCanvas + "/Party", "MenuCamSequence/" + MenuCanvas + "/Options" } },
        { "TransistionResultScreen.obj", new[] { "ResultScreen" } },
        { "OptionsApplyScreen.m_resolution", new[] { "MenuCamSequence/" + MenuCanvas + "/Options/Resolution" } },
        { "OptionsApplyScreen.m_screen", new[] { "MenuCamSequence/" + MenuCanvas + "/Options/Screen" } },
        { "OptionsApplyScreen.m_display", new[] { "MenuCamSequence/" + MenuCanvas + "/Options/Display" } },
        { "ItemPopup.backgroundBG", new[] { "ItemPopup/backgroundBG" } },
    };

    /// <summary>
    /// References that the code fills itself when they are empty (a fallback in Awake or Start, or a value set at run time),
    /// by "Class.field": the start leaves them empty, as the scene does.
    /// </summary>
    private static readonly string[] FilledByCode =
    {
        "InteractionHandler.m_Camera", "Holding.baseTransform", "Holding.leftHandJoint", "Holding.rightHandJoint", "WeaponHandler.gunADS",
        "WeaponHandler.m_throwingObjectPreview", "Player.m_SpawnedInventory", "Seat.occupant", "DefuseBombBehaviour.ressHip",
    };

    /// <summary>Behaviours that a prefab holds disabled until the game turns them on.</summary>
    private static readonly Type[] DisabledInPrefabs = { typeof(Skydiving) };

    /// <summary>Marks a part that the scene or prefab holds inactive (a closed screen), in place of a component.</summary>
    private sealed class InactivePart
    {
    }

    private static GameObject s_prefabHolder;
    private static bool s_inPrefab;

    /// <summary>
    /// The roots of a match: the managed-update roots that the player's body parts register with, the input, the in-match
    /// menu, the map's markers, the server handler with the scoreboard, and the roots of the scene's own mode or map.
    /// </summary>
    private static Type[][] MatchRoots(params Type[][] sceneRoots)
    {
        return new[]
        {
            new[] { typeof(ManagedUpdateHandler) },
            new[] { typeof(ManagedFixedUpdateHandler) },
            new[] { typeof(GlobalCollisionChecker) },
            new[] { typeof(GlobalBalance) },
            new[] { typeof(GlobalAnimationObject) },
            new[] { typeof(EventSystem) },
            new[] { typeof(HaxInput) },
            new[] { typeof(MenuTransitions), typeof(InGameMenuTransitions) },
            new[] { typeof(Landfall.Network.MarkerHandler), typeof(MarkerRaycaster) },
            new[] { typeof(Landfall.Network.PhotonServerHandler), typeof(Landfall.Network.ScoreboardUIHandler) },
        }.Concat(sceneRoots).ToArray();
    }

    private static KeyValuePair<string, Type[][]> Scene(string name, params Type[][] roots)
    {
        return new KeyValuePair<string, Type[][]>(name, roots);
    }

    public static int Main(string[] args)
    {
        Start();
        Run(Console.In);
        return 0;
    }

    /// <summary>Sets up the project's physics settings and the scene table and loads scene 0, as the engine does when the game starts.</summary>
    public static void Start()
    {
        RegisterResources();
        for (int layer = 0; layer < 32; layer++)
        {
            foreach (int apart in ApartLayers)
            {
                Physics.IgnoreLayerCollision(apart, layer);
            }
        }
        SceneManager.SetBuildScenes(Scenes.Select(s => s.Key), BuildScene);
        SceneManager.LoadNow(0, LoadSceneMode.Single);
    }

    /// <summary>Runs the commands until Application.Quit, `quit` or the end of the input, then quits as the engine does.</summary>
    public static void Run(TextReader input)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            Execute(line.Trim());
        }
        Engine.Shutdown();
    }

    public static void Execute(string command)
    {
        string[] parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts[0].StartsWith("#"))
        {
            return;
        }
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        string[] words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        bool downOrUp = words.Length == 2 && (words[1] == "down" || words[1] == "up");
        switch (parts[0])
        {
            case "key" when downOrUp && Enum.TryParse(words[0], true, out KeyCode key):
                Input.SetKey(key, words[1] == "down");
                break;
            case "button" when downOrUp && int.TryParse(words[0], out int button) && button >= 0 && button <= 2:
                Input.SetKey(KeyCode.Mouse0 + button, words[1] == "down");
                if (button == 0)
                {
                    Press(words[1] == "down");
                }
                break;
            case "mouse" when words.Length == 2 && float.TryParse(words[0], out float x) && float.TryParse(words[1], out float y):
                Input.SetMousePosition(new Vector2(x, y));
                ExecuteEvents.Execute(s_pressed, Pointer(), ExecuteEvents.dragHandler);
                break;
            case "scroll" when float.TryParse(argument, out float amount):
                Input.AddScroll(new Vector2(0f, amount));
                break;
            case "type" when parts.Length > 1:
                TypeText(parts[1]);
                break;
            case "click":
                Click(argument);
                break;
            case "wait" when int.TryParse(argument, out int frames):
                Engine.RunFrames(frames);
                break;
            case "quit":
                Application.Quit();
                break;
            case "friend" when words.Length > 1 && Steamworks.SteamFriendStandIn.Friend(words[0]).m_SteamID != 0:
                Friend(words);
                break;
            case "key":
            case "button":
            case "mouse":
            case "scroll":
            case "type":
            case "wait":
            case "friend":
                Console.Error.WriteLine("Bad argument: " + command);
                break;
            default:
                Console.Error.WriteLine("Unknown command: " + command);
                break;
        }
    }

    /// <summary>The object that the left button pressed and drags while it is held.</summary>
    private static GameObject s_pressed;

    /// <summary>
    /// Delivers the left button's press to the active control under the mouse that handles drags (a slider; a rect lies on
    /// the screen at its position's x and y), as the event system does, so that the mouse's moves drag it until the release.
    /// </summary>
    private static void Press(bool down)
    {
        TMPro.TMP_Dropdown open = OpenDropdown();
        if (open != null)
        {
            s_pressed = null;
            if (!down)
            {
                open.Hide();
            }
            return;
        }
        s_pressed = down ? UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(c => c is IDragHandler && c.transform is RectTransform
            && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)c.transform, Input.mousePosition))?.gameObject : null;
        ExecuteEvents.Execute(s_pressed, Pointer(), ExecuteEvents.pointerDownHandler);
    }

    private static PointerEventData Pointer()
    {
        return new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left,
            position = Input.mousePosition
        };
    }

    /// <summary>The dropdown whose list is open: the blocker under its list covers the rest of the screen, as the engine's does.</summary>
    private static TMPro.TMP_Dropdown OpenDropdown()
    {
        return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Dropdown>().FirstOrDefault(d => d.IsExpanded);
    }

    /// <summary>
    /// Delivers a click to the active object of that name: its pointer handlers run, as the event system runs them. While a
    /// dropdown's list is open, a click on anything outside the list lands on its blocker, which closes the list.
    /// </summary>
    public static void Click(string objectName)
    {
        GameObject[] named = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == objectName).ToArray();
        if (named.Length == 0)
        {
            Console.Error.WriteLine("No active object named " + objectName);
            return;
        }
        TMPro.TMP_Dropdown open = OpenDropdown();
        bool InList(Transform part) => part != null && (part == open.template || InList(part.parent));
        GameObject target = named.FirstOrDefault(g => open == null || InList(g.transform));
        if (target == null)
        {
            open.Hide();
            return;
        }
        PointerEventData data = Pointer();
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// A friend of the Steam settings acts as their own client would: makes a lobby and invites the user to it, joins
    /// the user's lobby, leaves, or sets lobby data, member data or sends a message (its bytes) in the friend's lobby.
    /// </summary>
    private static void Friend(string[] words)
    {
        Steamworks.CSteamID friend = Steamworks.SteamFriendStandIn.Friend(words[0]);
        Steamworks.CSteamID lobby = Steamworks.SteamFriendStandIn.CurrentLobby(friend);
        string value = words.Length > 3 ? words[3] : "";
        switch (words[1])
        {
            case "invite":
                Steamworks.SteamFriendStandIn.LeaveLobby(friend, lobby);
                lobby = Steamworks.SteamFriendStandIn.CreateLobby(friend, 4);
                Steamworks.SteamFriendStandIn.InviteUserToLobby(friend, lobby, Steamworks.SteamUser.GetSteamID());
                break;
            case "join":
                Steamworks.SteamFriendStandIn.JoinLobby(friend, Steamworks.SteamFriendStandIn.CurrentLobby(Steamworks.SteamUser.GetSteamID()));
                break;
            case "leave":
                Steamworks.SteamFriendStandIn.LeaveLobby(friend, lobby);
                break;
            case "lobbydata" when words.Length > 2:
                Steamworks.SteamFriendStandIn.SetLobbyData(friend, lobby, words[2], value);
                break;
            case "data" when words.Length > 2:
                Steamworks.SteamFriendStandIn.SetLobbyMemberData(friend, lobby, words[2], value);
                break;
            case "message" when words.Skip(2).All(w => byte.TryParse(w, out byte b)):
                Steamworks.SteamFriendStandIn.SendLobbyChatMsg(friend, lobby, words.Skip(2).Select(byte.Parse).ToArray());
                break;
            default:
                Console.Error.WriteLine("Bad argument: friend " + string.Join(" ", words));
                break;
        }
    }

    /// <summary>Types the text into the selected input field, a character at a time, as the keyboard does.</summary>
    public static void TypeText(string text)
    {
        GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
        TMPro.TMP_InputField field = selected == null ? null : selected.GetComponentInChildren<TMPro.TMP_InputField>();
        UnityEngine.UI.InputField legacyField = selected == null ? null : selected.GetComponentInChildren<UnityEngine.UI.InputField>();
        if (field == null && legacyField == null)
        {
            Console.Error.WriteLine("No input field is selected");
            return;
        }
        foreach (char character in text)
        {
            if (field != null)
            {
                field.text += character;
            }
            else
            {
                legacyField.text += character;
            }
        }
    }

    /// <summary>The data assets that the game loads from Resources, in their plainest working form.</summary>
    private static void RegisterResources()
    {
        BrawlSceneDatabase brawlScenes = DataAsset<BrawlSceneDatabase>("BrawlSceneDatabase");
        brawlScenes.SetScenes(new List<string> { "Brawl" });
        DataAsset<Landfall.TABG.ClientInformation>("ClientInformation");
        EquipableDatabase equipables = DataAsset<EquipableDatabase>("EquipableDatabase");
        DataAsset<FeaturedStoreDatabase>("FeaturedStoreDatabase");
        CatchPhraseBank phrases = DataAsset<CatchPhraseBank>("CatchPhraseBankDatabase");
        phrases.blank = new AudioClip { name = "blank" };
        phrases.voices = new[] { ScriptableObject.CreateInstance<CatchPhraseVoice>(), ScriptableObject.CreateInstance<CatchPhraseVoice>() };
        phrases.voices[0].ItemID = CatchPhraseBank.currentVoiceID;
        phrases.voices[1].ItemID = "VOICE_PACK_01";
        ItemSetDatabase sets = DataAsset<ItemSetDatabase>("ItemSetDatabase");
        sets.allSets = new[] { ScriptableObject.CreateInstance<ItemSet>() };
        sets.allSets[0].m_itemID = "ITEM_SET_01";
        DataAsset<MoneyCoinPackCatalog>("Money Coin Pack Catalog");
        DataAsset<LootDatabase>("LootDatabase");
        DataAsset<CurseDatabase>("CurseDatabase");
        DataAsset<CarDatabase>("CarDatabase");
        DataAsset<TABGLootPresetDatabase>("TABGLootPresetDatabase");
        Color[] colours = DataAsset<TABGColourDatabase>("TABGColourDatabase").colours;
        typeof(TABGMaterialDatabase).GetField("m_DeceptionMaterials", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(DataAsset<TABGMaterialDatabase>("TABGMaterialDatabase"), colours.Select(c => (Material)BlankAsset(typeof(Material))).ToArray());
        DataAsset<AprilGearList>("AprilGearList");
        Gear hat = Child("CLOTHING_HAT_01", KeptAsset("Gear").transform).AddComponent<Gear>();
        hat.GearT = Gear.GearType.HEAD;
        hat.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { (Material)BlankAsset(typeof(Material)) };
        typeof(GearDatabase).GetField("m_items", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(DataAsset<GearDatabase>("Gear Database"), new Dictionary<int, GearDataEntry> { { 0, new GearDataEntry(hat.gameObject, 0) } });
        DatabaseEntry parrot = KeptAsset("Parrot").AddComponent<DatabaseEntry>();
        parrot.itemID = PlayfabKeys.STANDARD_PARROT;
        equipables.Parrots = new[] { parrot };
        MusicKit music = KeptAsset("Music").AddComponent<MusicKit>();
        music.itemID = PlayfabKeys.STANDARD_MUSIC;
        music.soundEvent = "event:/Music/Standard";
        equipables.MusicKits = new[] { music };
    }

    /// <summary>An asset's object out of the scenes: inactive, so it is neither woken nor found, and kept over scene loads.</summary>
    private static GameObject KeptAsset(string name)
    {
        GameObject asset = new GameObject(name);
        asset.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(asset);
        return asset;
    }

    /// <summary>The level's item of that name in the loot database, else a blank item built from the prefab table, as a missing asset is.</summary>
    private static Pickup LootItem(string prefabKey, string name)
    {
        Dictionary<int, PickupDataEntry> items = (Dictionary<int, PickupDataEntry>)typeof(LootDatabase).GetField("m_items", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(LootDatabase.Instance);
        GameObject item = items.Values.Select(entry => entry.prefab).FirstOrDefault(prefab => prefab.name == name);
        return (item != null ? item : Prefab(prefabKey, name)).GetComponent<Pickup>();
    }

    private static T DataAsset<T>(string path) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = path;
        Resources.Register(path, asset);
        return asset;
    }

    private static void BuildScene(int index)
    {
        List<Component> rootComponents = new List<Component>();
        List<Component> parts = new List<Component>();
        foreach (Type[] components in Scenes[index].Value)
        {
            if (Prefabs.ContainsKey(components[0].Name))
            {
                UnityEngine.Object.Instantiate(Prefab(components[0].Name, components[0].Name)).name = components[0].Name;
                continue;
            }
            GameObject root = new GameObject(components[0].Name);
            rootComponents.AddRange(components.Select(type => root.AddComponent(type)));
            AddParts(root.transform, PlaceholderParts, components[0].Name);
            parts.AddRange(root.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform) && c.transform != root.transform));
        }
        s_sceneRoots = rootComponents;
        s_prefabHolder = null;
        foreach (Component component in rootComponents.Concat(parts))
        {
            FillSerializedFields(component, component.transform, PlaceholderDepth);
        }
        s_sceneRoots = null;
    }

    /// <summary>Gives each unassigned serialized reference to an engine object a placeholder, in the object and the serializable objects it holds.</summary>
    private static void FillSerializedFields(object target, Transform root, int depth)
    {
        if (depth <= 0)
        {
            return;
        }
        foreach (FieldInfo field in Serialization.SerializedFields(target.GetType()))
        {
            string key = field.DeclaringType.Name + "." + field.Name;
            if (field.DeclaringType.Assembly != typeof(Program).Assembly && !Values.ContainsKey(root.name + "/" + key) || FilledByCode.Contains(key))
            {
                continue;
            }
            object value = field.GetValue(target);
            if (Values.TryGetValue(SceneManager.GetActiveScene().name + "/" + key, out object setting) || Values.TryGetValue(root.name + "/" + key, out setting)
                || Values.TryGetValue(key, out setting))
            {
                field.SetValue(target, setting is string && field.FieldType != typeof(string) ? Part(root, (string)setting, field.FieldType)
                    : setting is string[] && field.FieldType != typeof(string[]) ? Parts(root, (string[])setting, field.FieldType.GetElementType())
                    : setting is Func<Component, object> valueOf ? valueOf((Component)target) : setting);
            }
            else if (Linked(field.FieldType, key) is object linked)
            {
                field.SetValue(target, linked);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
            {
                if ((UnityEngine.Object)value == null)
                {
                    field.SetValue(target, Placeholder(field.FieldType, key, root, depth - 1));
                }
            }
            else if ((field.FieldType.IsArray || field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                && (value == null || ((IList)value).Count == 0))
            {
                field.SetValue(target, ListOf(field.FieldType, (IList)value, key, root, depth - 1));
            }
            else if (value != null && !(value is string) && !(value is IList) && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum)
            {
                FillSerializedFields(value, root, depth - 1);
                if (field.FieldType.IsValueType)
                {
                    field.SetValue(target, value);
                }
            }
        }
    }

    /// <summary>The scene's parts that Links gives the field, as the field's type; null where the scene has not their root.</summary>
    private static object Linked(Type fieldType, string fieldKey)
    {
        string[] paths;
        Type type = fieldType.IsArray ? fieldType.GetElementType() : fieldType;
        if (!Links.TryGetValue(fieldKey, out paths) || s_sceneRoots == null)
        {
            return null;
        }
        Array parts = Array.CreateInstance(type, paths.Length);
        for (int i = 0; i < paths.Length; i++)
        {
            string rootName = paths[i].Split('/')[0];
            Component root = s_sceneRoots.FirstOrDefault(r => r.GetType().Name == rootName);
            Transform part = root == null || paths[i] == rootName ? root?.transform : root.transform.Find(paths[i].Substring(rootName.Length + 1));
            if (part == null)
            {
                return null;
            }
            parts.SetValue(type == typeof(GameObject) ? (object)part.gameObject : part.GetComponent(type), i);
        }
        return fieldType.IsArray ? parts : parts.GetValue(0);
    }

    /// <summary>
    /// The list that the scene puts in an empty list field: as many placeholders as Lists gives the field, else the
    /// scene's roots (in a prefab, the prefab's parts) of the game's component class, else the list as it is.
    /// </summary>
    private static IList ListOf(Type listType, IList value, string fieldKey, Transform root, int depth)
    {
        Type elementType = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        List<object> elements = new List<object>();
        int count;
        if (Lists.TryGetValue(fieldKey, out count))
        {
            for (int i = 0; i < count; i++)
            {
                object element = typeof(UnityEngine.Object).IsAssignableFrom(elementType)
                    ? Placeholder(elementType, fieldKey, root, depth, i) : Values.TryGetValue(fieldKey + i, out object start) ? start : Activator.CreateInstance(elementType);
                if (!(element is UnityEngine.Object))
                {
                    FillSerializedFields(element, root, depth);
                }
                elements.Add(element);
            }
        }
        else if (elementType.Assembly == typeof(Program).Assembly && typeof(Component).IsAssignableFrom(elementType))
        {
            elements.AddRange(s_sceneRoots.Where(elementType.IsInstanceOfType));
        }
        if (elements.Count == 0)
        {
            return value;
        }
        IList list = listType.IsArray ? Array.CreateInstance(elementType, elements.Count) : (IList)Activator.CreateInstance(listType);
        for (int i = 0; i < elements.Count; i++)
        {
            if (listType.IsArray)
            {
                list[i] = elements[i];
            }
            else
            {
                list.Add(elements[i]);
            }
        }
        return list;
    }

    /// <summary>A placeholder for the field; given an index, a list's own element, named after the field and its index.</summary>
    private static UnityEngine.Object Placeholder(Type type, string fieldKey, Transform root, int depth, int index = -1)
    {
        string fieldName = fieldKey.Substring(fieldKey.IndexOf('.') + 1) + (index >= 0 ? index.ToString() : "");
        if (type == typeof(GameObject))
        {
            string prefabKey = Prefabs.ContainsKey(fieldKey) ? fieldKey : "*" + fieldKey.Substring(fieldKey.IndexOf('.'));
            if (Prefabs.ContainsKey(prefabKey))
            {
                return Prefab(prefabKey, fieldName);
            }
            GameObject placeholder = Child(fieldName, root);
            AddParts(placeholder.transform, PlaceholderParts, fieldKey);
            foreach (Component part in placeholder.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform)))
            {
                FillSerializedFields(part, part.transform, depth);
            }
            return placeholder;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            bool gameType = type.Assembly == typeof(Program).Assembly;
            Transform named = s_inPrefab ? root.Find(fieldName) : null;
            Component inScene = index >= 0 ? null : (named != null ? named.GetComponent(type) : null)
                ?? (gameType ? (s_inPrefab ? root.GetComponentInChildren(type, true) : root.gameObject.GetComponentInParent(type, true)) : null)
                ?? (gameType || !s_inPrefab ? s_sceneRoots.FirstOrDefault(type.IsInstanceOfType) : null);
            if (inScene != null)
            {
                return inScene;
            }
            if (type.IsAbstract || (s_inPrefab && gameType && index < 0))
            {
                return null;
            }
            GameObject child = Child(fieldName, root);
            Component component = child.AddComponent(type);
            AddParts(child.transform, PlaceholderParts, type.Name);
            AddParts(child.transform, PlaceholderParts, fieldKey);
            component = child.GetComponent(type);
            if (component is TMPro.TMP_Dropdown)
            {
                ((TMPro.TMP_Dropdown)component).template = (RectTransform)child.transform.Find("Template");
            }
            if (component is PostProcessVolume)
            {
                ((PostProcessVolume)component).sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
                ((PostProcessVolume)component).sharedProfile.settings.Add(ScriptableObject.CreateInstance<ColorGrading>());
            }
            if (component is Renderer)
            {
                ((Renderer)component).sharedMaterial = (Material)BlankAsset(typeof(Material));
            }
            if (component != null)
            {
                FillSerializedFields(component, child.transform, depth);
            }
            return component;
        }
        if (type.IsAbstract || type == typeof(UnityEngine.Object))
        {
            return null;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            asset.name = fieldName;
            FillSerializedFields(asset, root, depth);
            return asset;
        }
        UnityEngine.Object blank = BlankAsset(type);
        if (blank != null)
        {
            blank.name = fieldName;
        }
        return blank;
    }

    /// <summary>
    /// Builds a prefab out of the scene, with its references filled from the prefab itself. Its unassigned references to
    /// the game's components point at its own parts (the holder's child named as the field, else the holder's or the
    /// prefab's first part of that type), else stay null as references to objects handed over at run time do, and its
    /// empty arrays of them list its parts of that type; other references get placeholders.
    /// </summary>
    private static GameObject Prefab(string key, string name)
    {
        if (s_prefabHolder == null)
        {
            s_prefabHolder = new GameObject("Prefabs");
            s_prefabHolder.SetActive(false);
        }
        GameObject prefab = Child(name, s_prefabHolder.transform);
        AddParts(prefab.transform, Prefabs, key);
        foreach (Behaviour behaviour in prefab.GetComponentsInChildren<Behaviour>(true).Where(b => DisabledInPrefabs.Contains(b.GetType())))
        {
            behaviour.enabled = false;
        }
        List<Component> sceneRoots = s_sceneRoots;
        bool inPrefab = s_inPrefab;
        s_sceneRoots = prefab.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform)).ToList();
        s_inPrefab = true;
        foreach (Component component in s_sceneRoots.ToList())
        {
            FillSerializedFields(component, component.transform, PlaceholderDepth);
        }
        s_inPrefab = inPrefab;
        s_sceneRoots = sceneRoots;
        return prefab;
    }

    private static void AddParts(Transform placeholder, Dictionary<string, (string Path, Type[] Components)[]> table, string key)
    {
        (string Path, Type[] Components)[] parts;
        if (!table.TryGetValue(key, out parts))
        {
            return;
        }
        GameObject holder = placeholder.gameObject;
        foreach ((string path, Type[] components) in parts)
        {
            Transform part = holder.transform;
            foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                part = part.Find(name) ?? Child(name, part).transform;
            }
            if (Values.TryGetValue(part.name + "/Transform.localPosition", out object position))
            {
                part.localPosition = (Vector3)position;
            }
            foreach (Type type in components)
            {
                if (type == typeof(InactivePart))
                {
                    part.gameObject.SetActive(false);
                }
                else
                {
                    part.gameObject.AddComponent(type);
                }
            }
            string call;
            if (Clicks.TryGetValue(key + "/" + path, out call))
            {
                foreach (string each in call.Split("; "))
                {
                    Wire((Component)part.GetComponent<Interactable>() ?? part.GetComponent<UnityEngine.UI.Selectable>() ?? part.gameObject.AddComponent<UnityEngine.UI.Button>(), each);
                }
            }
        }
    }

    /// <summary>
    /// Wires the control to "Class.Method" or "Class.Method(argument)" of the class's component on the control or its parents
    /// as the scene's persistent call does (a prefab's copies call their own part), else, for a button, of the scene's object
    /// of that class: a button's click, an interactable's interaction, or the value change of a slider, input field, toggle or dropdown, which passes its
    /// value on to a method that takes it. The method is the overload that takes the argument's type (a bool, else an int,
    /// else a string), or the value's.
    /// </summary>
    private static void Wire(Component control, string call)
    {
        string[] names = call.Split('(')[0].Split('.');
        Type owner = typeof(Program).Assembly.GetTypes().First(t => t.Name == names[0]);
        UnityEngine.Events.UnityEventBase onEvent = control is UnityEngine.UI.Button ? ((UnityEngine.UI.Button)control).onClick
            : control is Interactable ? ((Interactable)control).onInteract
            : (UnityEngine.Events.UnityEventBase)(control.GetType().GetProperty("onValueChanged")?.GetValue(control) ?? control.GetType().GetField("onValueChanged").GetValue(control));
        Type[] valueTypes = onEvent.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
        object[] arguments = call.Contains('(') ? new[] { Argument(call.Split('(', ')')[1]) } : new object[0];
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        MethodInfo method = arguments.Length == 0 && valueTypes.Length > 0 ? owner.GetMethod(names[1], flags, null, valueTypes, null) : null;
        bool passesValue = method != null;
        method = method ?? owner.GetMethod(names[1], flags, null, arguments.Select(a => a.GetType()).ToArray(), null);
        Component target = method.IsStatic ? null : control.gameObject.GetComponentInParent(owner, true);
        if (target != null)
        {
            onEvent.AddPersistentListener(target, method.Name, passesValue ? null : arguments);
            return;
        }
        ((UnityEngine.UI.Button)control).onClick.AddListener(() => method.Invoke(method.IsStatic ? null : (object)control.GetComponentInParent(owner) ?? UnityEngine.Object.FindObjectOfType(owner), arguments));
    }

    /// <summary>A call's argument, typed as the scene stores it: a bool, else an int, else a string.</summary>
    private static object Argument(string text)
    {
        bool flag;
        int number;
        return bool.TryParse(text, out flag) ? flag : int.TryParse(text, out number) ? number : (object)text;
    }

    /// <summary>The part at the path under the object or its nearest parent that has it: its GameObject or its component of the type.</summary>
    private static UnityEngine.Object Part(Transform from, string path, Type type)
    {
        Transform holder = from;
        while (holder != null && holder.Find(path) == null)
        {
            holder = holder.parent;
        }
        Transform part = holder != null ? holder.Find(path) : s_sceneRoots.First(c => c.name == path).transform;
        return type == typeof(GameObject) ? part.gameObject : (UnityEngine.Object)part.GetComponent(type);
    }

    /// <summary>The parts at the paths, as Part finds each, in an array of the type.</summary>
    private static Array Parts(Transform from, string[] paths, Type type)
    {
        Array parts = Array.CreateInstance(type, paths.Length);
        for (int i = 0; i < paths.Length; i++)
        {
            parts.SetValue(Part(from, paths[i], type), i);
        }
        return parts;
    }

    private static GameObject Child(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    /// <summary>A blank asset of the type, made with its simplest constructor.</summary>
    private static UnityEngine.Object BlankAsset(Type type)
    {
        if (type == typeof(Sprite))
        {
            return Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        }
        ConstructorInfo constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
        if (constructor == null)
        {
            return null;
        }
        object[] arguments = constructor.GetParameters().Select(p => BlankArgument(p.ParameterType)).ToArray();
        return (UnityEngine.Object)constructor.Invoke(arguments);
    }

    private static object BlankArgument(Type type)
    {
        if (type == typeof(int))
        {
            return 1;
        }
        if (type == typeof(string))
        {
            return "";
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            return type.IsAbstract ? null : BlankAsset(type);
        }
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
