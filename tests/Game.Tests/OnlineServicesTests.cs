using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using Landfall.StockMarket;
using Landfall.StockMarket.UI;
using Landfall.TABG.UI;
using Landfall.TABG.UI.Catchphrase;
using Landfall.TABG.UI.MainMenu;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using StoreItem = Landfall.TABG.UI.StoreItem;

/// <summary>The online services: sign-in, cosmetics, the store, the battle pass, leaderboards, stocks, reports and the Steam party.</summary>
public class OnlineServicesTests : EngineTest, IDisposable
{

    /// <summary>Each test starts as a fresh run: the service's state reloaded and the client's session caches empty.</summary>
    public OnlineServicesTests()
    {
        PlayFabStandIn.Reset();
        PlayFabManager.ClearKeyActions();
        SetField(typeof(PlayFabManager), "m_TABGStoreWrapper", new TABGStoreWrapper(0));
        SetField(typeof(PlayFabManager), "m_CurrentPlayerTitleData", new Dictionary<string, string>());
        SetField(typeof(PlayFabManager), "m_CurrentTitleData", new Dictionary<string, string>());
        SetField(typeof(PlayFabManager), "_LOGIN_ATTEMPTS", 0);
        SetField(typeof(PlayFabManager), "lastTriedBuying", -1000f);
        SetField(typeof(PlayFabStockMarketManager), "m_Inited", false);
        PlayFabStockMarketManager.StocksInPossession.Clear();
        PhotonServerConnector.CACHED_BATTLE_PASS_STATS = null;
        PhotonServerConnector.RetrieveStats = false;
    }

    /// <summary>Ends the run: the party left, the client and paid purchases dropped.</summary>
    void IDisposable.Dispose()
    {
        if (SteamManager.Initialized)
        {
            PhotonServerConnector.GoOffline();
        }
        typeof(PhotonServerConnector).GetProperty("Client").SetValue(null, null);
        PlayFabStandIn.Reset();
        Dispose();
    }

    // Sign in (notes-4 job 1).

    [Fact]
    public void SignInFromTheStartLoadsProfileTitleDataAndBattlepass()
    {
        Assert.True(SteamManager.Initialized);
        PhotonServerConnector.GoOffline();
        typeof(PhotonServerConnector).GetProperty("PlayFabID").SetValue(null, "");
        Program.Start();
        Program.Execute("wait 10");

        LevelProgressionUI level = Object.FindObjectOfType<LevelProgressionUI>();
        Assert.Equal("1000000000000001", PhotonServerConnector.PlayFabID);
        Assert.Equal(new[] { "LEVEL 3", "350 XP", "1000 MC" }, new[] { level.levelText.text, level.xpText.text, Object.FindObjectOfType<SetMC>().GetComponent<TextMeshProUGUI>().text });
        Assert.Equal("Welcome back!", MessageOfTheDayHandler.Instance.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal("PASS LVL 3", GetField<BattlepassPreviewUI>(PhotonServerConnector.Instance, "m_battlePassPreviewUI").passLevelText.text);
        ProgramTests.LeaveRun();
    }

    // Dress the character (notes-4 job 2).

    [Fact]
    public void PickedGearAndColourDressTheCharacterAndAreSaved()
    {
        Transform ui = Menu();
        DripMenu drip = Get<DripMenu>(ui);
        SignIn(ui);

        DripEquipSlot head = DripSlot(drip, Gear.GearType.HEAD);
        Click(head);
        Assert.False(drip.dripColorSelection.gridParent.gameObject.activeSelf);
        DripGearListButton[] buttons = drip.gearList.GetComponentsInChildren<DripGearListButton>();
        Assert.Equal(new[] { "CLOTHING_HAT_01" }, buttons.Select(b => b.itemName));
        drip.gearList.Filter("Cap");
        Assert.False(buttons[0].gameObject.activeSelf);
        drip.gearList.Filter("Hat");
        Click(buttons[0]);
        Click(head);
        Click(drip.dripColorSelection.gridParent.GetChild(2));
        drip.gameObject.SetActive(false);
        Frames(2);

        Gear worn = drip.characterGearHandlers[0].GetGearInstance(Gear.GearType.HEAD);
        Assert.Equal(0, worn.Index);
        Assert.Same(m_colours[2], worn.GetComponent<MeshRenderer>().sharedMaterials[0]);
        Assert.Equal(new[] { 0, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 }, GearDatabase.Instance.LoadLocalGear());
        Assert.Equal("CLOTHING_HAT_01&2|NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1", ServiceData(PlayfabKeys.EQUIPED_DRIP_KEY));
    }

    [Fact]
    public void LoadedOutfitWearsASecondHeadItemAsHelmetAndRemoveEmptiesASlot()
    {
        Transform ui = Menu();
        DripMenu drip = Get<DripMenu>(ui);
        SignIn(ui);

        drip.OnGotGear("CLOTHING_CAP_02&-1|NULL&-1|CLOTHING_HAT_01&1|NULL&-1|NULL&-1|NULL&-1");
        CharacterGearHandler character = drip.characterGearHandlers[0];
        Assert.Equal(new[] { 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 0, 1 }, character.GetAllGearIndices());
        Assert.Same(GearDatabase.Instance.GetDataEntry(0).m_icon, DripSlot(drip, Gear.GearType.HELMET).iconImage.sprite);

        DripEquipSlotRemoveButton remove = DripSlot(drip, Gear.GearType.HELMET).removeButton.AddComponent<DripEquipSlotRemoveButton>();
        remove.dripEquipSlot = DripSlot(drip, Gear.GearType.HELMET);
        Click(remove);
        Frames(1);
        Assert.Null(character.GetGearInstance(Gear.GearType.HELMET));
        Assert.True(remove.dripEquipSlot.emptyHeader.activeSelf);
        Assert.Equal("CLOTHING_CAP_02&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1", PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY));
        Assert.Equal(new[] { -1, -1 }, PlayFabManager.ConvertFromDripString(null).Take(2));
    }

    // Equip a parrot or a music kit (notes-4 job 3).

    [Fact]
    public void ChosenParrotShowsInItsSlotAndIsSavedOnClose()
    {
        Transform ui = Menu();
        EquipableMenu menu = Get<EquipableMenu>(ui);
        SignIn(ui);

        Click(Slot(menu, EquipableType.Parrot));
        Frames(20);
        SlotEquipListCell[] cells = menu.EquipList.GetComponentsInChildren<SlotEquipListCell>();
        Assert.Equal(new[] { "Chat Parrot", "Gold Parrot" }, cells.Select(c => c.nameText.text));
        Assert.Equal(Vector3.one, menu.EquipList.transform.localScale);
        Click(cells[1]);
        Frames(20);
        menu.gameObject.SetActive(false);
        Frames(1);

        Assert.Same(m_goldParrot.icon, Slot(menu, EquipableType.Parrot).iconImage.sprite);
        Assert.Equal(Vector3.zero, menu.EquipList.transform.localScale);
        Assert.Equal("GOLD_PARROT", ServiceData(PlayfabKeys.EQUIPED_PARROT_KEY));
        Assert.Equal("MUSIC_STANDARD", ServiceData(PlayfabKeys.EQUIPED_MUSIC_KEY));
    }

    // Edit and preview the catchphrase (notes-1 job 21).

    [Fact]
    public void CatchphraseWordsVoiceAndPitchArePreviewedAndSaved()
    {
        Transform ui = Menu();
        CatchPhraseUI phrase = Get<CatchPhraseUI>(ui);
        AudioSource voice = phrase.GetComponentInChildren<AudioSource>(true);
        SignIn(ui);
        Frames(20);

        phrase.word2.Go();
        CatchPhraseListButton[] words = phrase.gridParent.GetComponentsInChildren<CatchPhraseListButton>();
        Assert.Equal(new[] { "NOUNS", "VERBS" }, phrase.gridParent.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text));
        Assert.Equal(new[] { null, "I", "AM", "ALIVE", "DANCE" }, words.Select(w => w.text.text));
        words[4].Go();
        Assert.Equal("DANCE", phrase.word2.text.text);
        Assert.Equal("Ryan-Verb-DANCE", voice.clip.name);
        Assert.Equal("I|DANCE|ALIVE|Voice:Ryan|1", ServiceData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));

        phrase.pitchSlider.value = 0.5f;
        phrase.UpdatePitch();
        phrase.aaahEventInstance.getParameterByName("CatchPhraseMenuPitchSlider", out float pitch);
        Assert.Equal(0.5f, pitch);
        Click(phrase.voiceButton);
        CatchphraseVoiceCell[] voices = phrase.voiceButton.dropdown.GetComponentsInChildren<CatchphraseVoiceCell>();
        Assert.Equal(new[] { "Ryan", "Bob" }, voices.Select(v => v.nameText.text));
        Click(voices[1]);
        Assert.Equal("I||ALIVE|VOICE_PACK_01|0.5", ServiceData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));

        phrase.PlayCatchphrase();
        Assert.Equal("Bob-Noun-I", voice.clip.name);
        Frames(55);
        Assert.Equal("Bob-Verb-ALIVE", voice.clip.name);
    }

    // The store: shops, previews, buying, coin packs (notes-4 jobs 4 to 6, notes-3 job 29).

    [Fact]
    public void StoreShowsShopsWithPreviewsAndABuyAnswersUnpaid()
    {
        PlayfabStoreUIHandler store = Open(Store);
        ItemPopup popup = Get<ItemPopup>(store.transform.parent);

        StoreItem[] tiles = store.GetComponentsInChildren<StoreItem>();
        Assert.Equal(new[] { "Hat", "Voice Pack" }, tiles.Select(t => t.m_itemDisplayNameText.text));
        Assert.Equal(new[] { "OWNED", "200 MC" }, tiles.Select(t => t.m_cost.text));
        Assert.Same(m_bob.Icon, tiles[1].m_spriteIcon.sprite);
        Camera hatCamera = Object.FindObjectsOfType<Camera>().First(c => c.targetTexture == tiles[0].m_icon.texture);
        Assert.Equal("CLOTHING_HAT_01(Clone)", hatCamera.transform.parent.GetComponent<CharacterGearHandler>().GetGearInstance(Gear.GearType.HEAD).name);
        FeaturedItem featured = store.GetComponentInChildren<FeaturedItem>();
        Assert.Equal(new[] { "Hat and Voice Set", "450 MC" }, new[] { featured.m_itemDisplayNameText.text, featured.m_cost.text });
        Assert.Same(featured.m_renderTextureImage.texture, Object.FindObjectOfType<FeaturedSetVisual>().GetComponentInChildren<Camera>().targetTexture);
        Assert.Matches(@"^\d+D \d+H \d+M \d+S $", GetField<TextMeshProUGUI>(store, "m_thriftShopCountdownTimer").text);

        Click(tiles[1]);
        Frames(15);
        Assert.Equal(new[] { "Voice Pack" }, popup.GetComponentsInChildren<StorePopupItem>().Select(r => r.nameText.text));
        popup.ConfirmPurchase();
        Frames(3);
        Assert.StartsWith("FAILED TO PURCHASE INSUFFICIENT FUNDS", popup.GetComponentInChildren<StorePopupItem>().nameText.text);
        Assert.True(popup.okButtons.gameObject.activeSelf);
        Assert.Equal("200 MC", tiles[1].m_cost.text);
        Assert.Equal(1000, PlayFabManager.GetPlayerMoneyCoins());
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinPacksWhoseOrdersSteamNeverAuthorizes()
    {
        PlayfabStoreUIHandler store = Open(Store);
        PlayFabStandIn.PurchasesArePaid = true;
        PlayFabManager.TryBuyBattlePass();
        Frames(5);
        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());

        Click(store.GetComponentsInChildren<StoreItem>()[1]);
        Assert.Equal(new[] { false, true }, store.storeStates.Select(s => s.parent.activeSelf));
        MoneyCoinPack pack = store.GetComponentInChildren<MoneyCoinPack>();
        Assert.Equal(new[] { "9$", "1200", "+200 BONUS MC", "1000 MC" }, new[] { pack.m_realMoneyCost, pack.m_packMoneyCoinsCount, pack.m_bonusMoneyCoinsCount, pack.m_baseMoneyCoinsCount }.Select(t => t.text));
        Frames(400);
        FMODUnity.RuntimeManager.PlayedOneShots.Clear();
        Click(pack);
        Click(pack);
        Frames(100);
        Assert.Single(FMODUnity.RuntimeManager.PlayedOneShots, o => o.Path == "{d3a24043-ede2-4f3a-9184-5520dc2d05ce}");
        Assert.Equal(new[] { "MC_PACK_1200" }, PlayFabManager.CurrentlyTryingToBuy);
        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());
        Frames(320);
        Click(pack);
        Assert.Equal(2, FMODUnity.RuntimeManager.PlayedOneShots.Count);
    }

    [Fact]
    public void PaidPurchaseGrantsTheItemAndItsBundleShowsOwned()
    {
        PlayfabStoreUIHandler store = Open(Store);
        ItemPopup popup = Get<ItemPopup>(store.transform.parent);
        PlayFabStandIn.PurchasesArePaid = true;
        string owned = null;
        PlayFabManager.PurchaseItem("CLOTHING_HAT_01", (ok, message) => owned = message);
        Assert.Equal("Already Owned", owned);

        Click(store.GetComponentsInChildren<StoreItem>()[1]);
        popup.ConfirmPurchase();
        Frames(5);
        Assert.Equal("SUCCESSFULLY PURCHASED", popup.GetComponentInChildren<StorePopupItem>().nameText.text);
        Assert.Equal(800, PlayFabManager.GetPlayerMoneyCoins());
        Assert.Equal(new[] { "OWNED", "OWNED", "OWNED" }, store.GetComponentsInChildren<StoreItem>().Select(t => t.m_cost.text).Append(store.GetComponentInChildren<FeaturedItem>().m_cost.text));
        Click(store.GetComponentInChildren<FeaturedItem>());
        Assert.Equal(new[] { "SUCCESSFULLY PURCHASED" }, popup.GetComponentsInChildren<StorePopupItem>().Select(r => r.nameText.text));
    }

    // The battle pass: view, preview, progress and level-up, premium purchase (notes-4 jobs 7 and 8, notes-1 job 17).

    [Fact]
    public void BattlepassShowsTrackPreviewsAndLevelUpRewardsWhilePremiumStaysUnpaid()
    {
        BattlepassUI pass = Open(Pass);
        ItemPopup popup = Get<ItemPopup>(pass.transform.parent);

        BattlepassLevelUI[] levels = pass.itemParent.GetComponentsInChildren<BattlepassLevelUI>();
        Assert.Equal(new[] { "LVL 1", "LVL 2", "LVL 3", "LVL 4", "LVL 5" }, levels.Select(l => l.m_lvlText.text));
        Assert.Equal(new[] { true, true, true, false, false }, levels.Select(l => l.unlockedOutline.activeSelf));
        Assert.Equal(1200f / 4999f, levels[3].xpBarProgressFilImage.fillAmount, 4);
        BattlePassMCItemUI[] tiles = pass.itemParent.GetComponentsInChildren<BattlePassMCItemUI>();
        Assert.Equal(new[] { "100 MC", "250 MC", "150 MC", "500 MC", "200 MC" }, tiles.Select(t => t.moneyCoinsText.text));
        Assert.Equal(new[] { false, true, false, true, false }, tiles.Select(t => t.locked.activeSelf));
        Assert.Equal("100 MC", pass.infoWindow.itemNameText.text);
        Assert.True(pass.hoverPreviewRT.enabled);
        Assert.NotNull(GameObject.Find("Coins(Clone)"));

        Click(tiles[3]);
        Assert.Equal("LEVEL: 4" + Environment.NewLine + "PREMIUM REWARD", pass.infoWindow.additionalInformation.text);
        Assert.Equal("500 MC", pass.infoWindow.itemNameText.text);
        Assert.Equal(Battlepass.GetColor(Battlepass.Item.ItemImportance.Gold), pass.infoWindow.gradient.color);

        Click(pass.GetComponentInChildren<Button>());
        Frames(5);
        Assert.True(tiles[3].locked.activeSelf);
        Assert.False(pass.boughtPopup.gameObject.activeSelf);
        Assert.Equal(1000, PlayFabManager.GetPlayerMoneyCoins());

        PhotonServerConnector.CACHED_BATTLE_PASS_STATS = new BattlepassInstanceStats(PlayfabKeys.TMP_BATTLE_PASS_NAME);
        PlayFabManager.GetBattlepassStats(PhotonServerConnector.EntityKey);
        Frames(200);
        Assert.False(popup.GetComponentInChildren<RecievedItemUI>());
        Frames(40);
        Assert.Equal(new[] { "BATTLEPASS LEVEL UP", "LVL 3" }, new[] { popup.upperHeaderText.text, popup.lowerHeaderText.text });
        Assert.Equal(new[] { "150 MC" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(r => r.itemText.text));
    }

    [Fact]
    public void PaidPremiumPassUnlocksLevelsAndHandsOutReachedPremiumRewards()
    {
        BattlepassUI pass = Open(Pass);
        ItemPopup popup = Get<ItemPopup>(pass.transform.parent);
        PlayFabStandIn.PurchasesArePaid = true;

        Button buy = pass.GetComponentInChildren<Button>();
        Click(buy);
        Frames(8);

        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());
        Assert.False(buy.gameObject.activeSelf);
        Assert.All(pass.itemParent.GetComponentsInChildren<BattlePassMCItemUI>(), t => Assert.False(t.locked.activeSelf));
        pass.boughtPopup.Ok();
        Frames(2);
        Assert.False(pass.boughtPopup.gameObject.activeSelf);
        Assert.Equal(new[] { "RECIEVED PREMIUM ITEM", "LVL 2" }, new[] { popup.upperHeaderText.text, popup.lowerHeaderText.text });
        Assert.Equal(new[] { "250 MC" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(r => r.itemText.text));
    }

    [Fact]
    public void ReceivedRewardsShowOneBatchAtATime()
    {
        Databases();
        Transform ui = Inactive("Menu");
        ItemPopup popup = Popup(ui);
        ui.gameObject.SetActive(true);

        popup.EnqueItemsRecieved(new[] { new Battlepass.Item("GMC_100"), new Battlepass.Item("NEQ_GOLD_PARROT") }, "FIRST", "LVL 2");
        popup.EnqueItemsRecieved(new[] { new Battlepass.Item("BVP_VOICE_PACK_01") }, "SECOND", "LVL 3");
        Frames(15);
        RecievedItemUI[] cards = popup.GetComponentsInChildren<RecievedItemUI>();
        Assert.Equal(new[] { "100 MC", "Gold Parrot" }, cards.Select(c => c.itemText.text));
        Assert.Equal(new[] { true, false }, cards.Select(c => c.MCIcon.enabled));
        Assert.Same(m_goldParrot.icon, cards[1].ItemIcon.sprite);

        popup.Close();
        Frames(1);
        Assert.Equal("SECOND", popup.upperHeaderText.text);
        Assert.Equal(new[] { "Bob" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(c => c.itemText.text));
        popup.Close();
        Frames(15);
        Assert.Empty(popup.GetComponentsInChildren<RecievedItemUI>());
    }

    // Leaderboards (notes-4 job 9).

    [Fact]
    public void LeaderboardsRankEachStatisticAndCircleAndTintTheLocalPlayer()
    {
        LeaderboardUI board = Open(ui =>
        {
            LeaderboardUI built = Child<LeaderboardUI>("Leaderboard", ui);
            built.cellPrefab = Prefab<LeaderboardUICell>("Row", c => c.localPlayerColor = Color.yellow).gameObject;
            return Fill(built);
        });
        Frames(1);
        Assert.Equal("Kills", board.leaderboardHeaderText.text);
        Assert.Equal(new[] { "1 <noparse>Friend</noparse> 40", "2 <noparse>Player</noparse> 12", "3 <noparse>ExampleTrader</noparse> 3" }, Rows(board));
        Assert.Equal(new[] { false, true, false }, board.contentParent.GetComponentsInChildren<LeaderboardUICell>().Select(c => c.valueText.color == Color.yellow));

        board.ShowLeaderboard((int)LeaderboardUI.LeaderboardType.Level);
        board.SetLeaderboardVision((int)LeaderboardUI.LeaderboardVision.Friends);
        Frames(1);
        Assert.Equal(new[] { "1 <noparse>Friend</noparse> 6", "2 <noparse>Player</noparse> 3" }, Rows(board));

        board.ShowLeaderboard(true);
        Frames(2);
        Assert.Equal("Kills", board.leaderboardHeaderText.text);
        Assert.Empty(Rows(board));
        Assert.False(board.levelButton.activeSelf);
    }

    // The stock market (notes-3 job 32).

    [Fact]
    public void OwnedStocksAreListedAndTheStockPageSellsButCannotBuyUnpaid()
    {
        Transform ui = Menu();
        StockMarketHandler market = Child<StockMarketHandler>("StockMarket", ui);
        StockMarketNavigation navigation = market.gameObject.AddComponent<StockMarketNavigation>();
        navigation.pages = Enumerable.Range(0, 5).Select(i => Child<Transform>("Page" + i, market.transform).gameObject).ToArray();
        Stock_Ownership_UI owned = Child<Stock_Ownership_UI>("Owned", navigation.pages[0].transform);
        owned.gameObject.SetActive(false);
        SetField(owned, "m_StockCell", Prefab<Stock_Owned_Cell_UI>("StockCell", c => c.gameObject.AddComponent<Button>()).gameObject);
        Fill(owned);
        Stock_Page_UI page = Ui<Stock_Page_UI>("StockPage", navigation.pages[1].transform);
        TMP_InputField amount = GetField<TMP_InputField>(page, "m_NrOfStocksInput");
        SignIn(ui, PlayFabStockMarketManager.Init);

        owned.gameObject.SetActive(true);
        Transform grid = GetField<Transform>(owned, "m_Grid");
        Assert.Equal(new[] { "StockCell(Clone)", "m_EmptyStockCell(Clone)" }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name));
        Click(grid.GetChild(0));
        Assert.Equal("1000000000000003", PlayFabStockMarketManager.CurrentSelectedStock);

        navigation.GoToPageWithID(1);
        page.Init();
        Frames(1);
        Assert.Equal(new[] { "ExampleTrader", "Owners\n1", "Stock Price\n25", "Total Value\n25" }, new[] { "m_StockNameText", "m_OwnersText", "m_StockPriceText", "m_TotalValueText" }.Select(f => GetField<TextMeshProUGUI>(page, f).text));
        Assert.Equal(25, market.currentPrice);

        foreach (string typed in new[] { "0", "two", "3" })
        {
            amount.text = typed;
            Click(GetField<Button>(page, "m_BuyButton"));
        }
        Frames(1);
        Assert.True(navigation.pages[1].activeSelf);
        amount.text = "2";
        Click(GetField<Button>(page, "m_SellButton"));
        Frames(1);
        Assert.Equal(new[] { false, false, false, false, true }, navigation.pages.Select(p => p.activeSelf));
        Assert.Equal(new[] { "buyStock", "sellStock" }, PlayFabStandIn.CloudScriptCalls.Select(c => c.FunctionName).Where(n => n.EndsWith("Stock")));
    }

    // Report a player (notes-2 job 30, notes-4 job 10).

    [Fact]
    public void ReportGoesToTheServiceWithTypeAndComment()
    {
        Transform ui = Menu();
        ReportPopupUI report = Ui<ReportPopupUI>("Report", ui);
        report.ReportTypes = new[] { IncidentType.misconduct__griefing, IncidentType.cheating__tool_assist }.Select(t => new ReportPopupUI.ReportType { incidentType = t, displayName = t.ToString().Split('_')[0] }).ToArray();
        SignIn(ui);
        Resources.Register("TABGColourDatabase", ScriptableObject.CreateInstance<TABGColourDatabase>());
        PhotonServerHandler.instance = Child<PhotonServerHandler>("Match", Inactive("MatchHolder"));
        TABGPlayerClient local = new TABGPlayerClient("Player", 0, 0, false, 0);
        local.AssignAccountIDs("76561198000000001", "1000000000000001");
        typeof(PhotonServerHandler).GetProperty("LocalPlayer").SetValue(PhotonServerHandler.instance, local);
        PhotonServerConnector.LastRoom = "EU-ROOM-7";
        bool? reported = null;

        report.Setup("Cheater", "76561198000000009", ok => reported = ok);
        report.typeDropdown.value = 1;
        report.commentField.text = "aimbot";
        report.SubmitReport();
        Frames(2);

        Assert.Equal("REPORT PLAYER: Cheater", report.reportPlayerHeader.text);
        Assert.Equal(new[] { "misconduct", "cheating" }, report.typeDropdown.options.Select(o => o.text));
        Assert.True(reported);
        (string name, object parameter) = PlayFabStandIn.CloudScriptCalls.Last();
        Assert.Equal("reportPlayer", name);
        Assert.Equal("{\"playerID\":\"76561198000000009\",\"userID\":\"76561198000000001\",\"matchID\":\"EU-ROOM-7\",\"type\":\"cheating__tool_assist\",\"comment\":\"aimbot\"}", Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
    }

    // The menu as the scene holds it.

    /// <summary>The menu, inactive: data assets, Steam, the cosmetics menus and the connector, which signs in when it wakes.</summary>
    private Transform Menu()
    {
        Databases();
        Make<SteamManager>();
        PhotonServerConnector.GoOffline();
        typeof(PhotonServerConnector).GetProperty("PlayFabID").SetValue(null, "");
        typeof(PhotonServerConnector).GetProperty("Client").SetValue(null, null);
        Transform ui = Inactive("Menu");
        Child<TextMeshProUGUI>("Motd", ui).gameObject.AddComponent<MessageOfTheDayHandler>();
        MainMenuManager menu = Child<MainMenuManager>("MainMenuManager", ui);
        menu.equipableMenu = EquipMenu(ui);
        menu.dripMenu = Drip(ui);
        menu.catchPhraseUI = CatchphraseMenu(ui);
        PhotonServerConnector connector = Child<PhotonServerConnector>("Connector", ui);
        SetField(connector, "m_ItemPopup", Popup(ui));
        SetField(connector, "m_dripMenu", menu.dripMenu);
        FillFields(connector, 2);
        return ui;
    }

    /// <summary>Wakes the menu, which signs in. The region list is kept from the connector: connecting is matchmaking's.</summary>
    private static void SignIn(Transform ui, Action woken = null)
    {
        ui.gameObject.SetActive(true);
        PlayFabManager.RemoveKeyAction(PlayfabKeys.IP_REFRESH, (Action)Delegate.CreateDelegate(typeof(Action), PhotonServerConnector.Instance, "OnIPListRecieved"));
        woken?.Invoke();
        Frames(10);
    }

    /// <summary>Signs in with the screen closed, then opens it.</summary>
    private T Open<T>(Func<Transform, T> screen) where T : Component
    {
        Transform ui = Menu();
        T opened = screen(ui);
        opened.gameObject.SetActive(false);
        SignIn(ui);
        opened.gameObject.SetActive(true);
        Frames(1);
        return opened;
    }

    private ItemPopup Popup(Transform ui)
    {
        ItemPopup popup = Child<ItemPopup>("ItemPopup", ui);
        popup.confirmPurchaseAnim = Child<CurveAnimation>("Confirm", popup.transform);
        popup.itemRecievedAnim = Child<CurveAnimation>("Recieved", popup.transform);
        popup.confirmPurchaseAnim.transform.localScale = popup.itemRecievedAnim.transform.localScale = Vector3.zero;
        popup.parent = popup.confirmPurchaseAnim.transform;
        popup.itemRecievedParent = popup.itemRecievedAnim.transform;
        popup.itemPrefab = Prefab<StorePopupItem>("Row").gameObject;
        popup.itemRecievedPrefab = Prefab<RecievedItemUI>("Reward").gameObject;
        return Fill(popup);
    }

    private EquipableMenu EquipMenu(Transform ui)
    {
        EquipableMenu menu = Child<EquipableMenu>("EquipableMenu", ui);
        SlotEquipList list = Child<SlotEquipList>("List", menu.transform);
        list.transform.localScale = Vector3.zero;
        list.equipableMenu = menu;
        list.expandAnimation = list.gameObject.AddComponent<CurveAnimation>();
        list.contentParent = list.transform;
        list.cellPrefab = Prefab<SlotEquipListCell>("Cell", c => c.equipList = list).gameObject;
        menu.EquipList = Fill(list);
        foreach (EquipableType type in new[] { EquipableType.Parrot, EquipableType.Music })
        {
            GenericEquipSlot slot = Child<GenericEquipSlot>(type + "Slot", Child<Transform>(type + "Slots", menu.transform));
            slot.EquipableType = type;
            slot.SelectableMenu = menu;
            Fill(slot);
        }
        return menu;
    }

    private DripMenu Drip(Transform ui)
    {
        DripMenu drip = Child<DripMenu>("DripMenu", ui);
        drip.characterGearHandlers = new[] { Ui<CharacterGearHandler>("Character", drip.transform) };
        drip.gearList = Child<DripGearList>("GearList", drip.transform);
        drip.gearList.gearEntryPrefab = Prefab<DripGearListButton>("GearButton").gameObject;
        Fill(drip.gearList);
        drip.dripColorSelection = Child<DripColorSelection>("Colours", drip.transform);
        drip.dripColorSelection.dripMenu = drip;
        drip.dripColorSelection.prefab = Prefab<DripColorButton>("Colour", b => b.gameObject.AddComponent<Image>()).gameObject;
        Fill(drip.dripColorSelection);
        foreach (Gear.GearType type in Enum.GetValues(typeof(Gear.GearType)))
        {
            DripEquipSlot slot = Child<DripEquipSlot>(type + "Slot", drip.transform);
            slot.GearType = type;
            slot.dripMenu = drip;
            Fill(slot);
        }
        return drip;
    }

    private CatchPhraseUI CatchphraseMenu(Transform ui)
    {
        CatchPhraseUI menu = Child<CatchPhraseUI>("CatchPhraseUI", ui);
        menu.gameObject.AddComponent<PlayCatchphrase>();
        Child<AudioSource>("Voice", menu.transform);
        foreach (string word in new[] { "word1", "word2", "word3" })
        {
            CatchPhraseWordButton button = Child<CatchPhraseWordButton>(word, menu.transform);
            button.ui = menu;
            SetField(menu, word, Fill(button));
        }
        CatchphraseVoiceButtonDropdown dropdown = Child<CatchphraseVoiceButtonDropdown>("Dropdown", menu.transform);
        dropdown.ui = menu;
        SetField(dropdown, "m_openCloseAnim", dropdown.gameObject.AddComponent<CurveAnimation>());
        CatchphraseVoiceCell template = Child<CatchphraseVoiceCell>("VoiceCell", dropdown.transform);
        template.gameObject.SetActive(false);
        template.dropdown = dropdown;
        template.ui = menu;
        dropdown.prefab = Fill(template).gameObject;
        menu.voiceButton = Child<CatchphraseVoiceButtonUI>("VoiceButton", menu.transform);
        menu.voiceButton.dropdown = Fill(dropdown);
        menu.categoryPrefab = Prefab<Transform>("Category", c => Child<TextMeshProUGUI>("Name", c)).gameObject;
        menu.wordPrefab = Prefab<CatchPhraseListButton>("Word").gameObject;
        Fill(menu.voiceButton);
        return Fill(menu);
    }

    /// <summary>The store: pages, preview rigs, tiles, packs, the featured set's preview and the purchase sound.</summary>
    private PlayfabStoreUIHandler Store(Transform ui)
    {
        PlayfabStoreUIHandler store = Child<PlayfabStoreUIHandler>("Store", ui);
        store.gameObject.AddComponent<FMODUnity.StudioEventEmitter>();
        Transform main = Child<Transform>("Main", store.transform);
        Transform packs = Child<Transform>("Packs", store.transform);
        store.storeStates = new[] { main, packs }.Select((t, i) => new PlayfabStoreUIHandler.StoreStateWrapper { storeState = (PlayfabStoreUIHandler.StoreState)i, parent = t.gameObject }).ToArray();
        SetField(store, "m_ThriftShopParent", main);
        SetField(store, "m_moneyCoinsPackParent", packs);
        CharacterGearHandler rig = Prefab<CharacterGearHandler>("Rig", r => Child<Camera>("Camera", r.transform));
        Fill(Child<ThriftShopCharacter>("Turntable", rig.transform)).CamPoses = new ThriftShopCharacter.ShopCameraPos[0];
        SetField(store, "m_gearPlayerPrefab", rig.gameObject);
        SetField(store, "m_ThriftShopPrefab", Prefab<StoreItem>("Tile", t => t.gameObject.AddComponent<RectTransform>()).gameObject);
        SetField(store, "m_moneyCoinsPackPrefab", Prefab<MoneyCoinPack>("Pack", p => p.m_selectionImages = new Image[0]).gameObject);
        SetField(store, "m_FeaturedSlots", new[] { Ui<FeaturedItem>("Featured", main) });
        SetField(store, "m_ItemPopup", Get<ItemPopup>(ui));
        ItemSet set = ScriptableObject.CreateInstance<ItemSet>();
        set.m_itemID = "ITEM_SET_01";
        set.featuredStorePrefab = Prefab<FeaturedSetVisual>("FeaturedPreview", v => Child<Camera>("Camera", v.transform)).gameObject;
        ItemSetDatabase sets = ScriptableObject.CreateInstance<ItemSetDatabase>();
        sets.allSets = new[] { set };
        Resources.Register("ItemSetDatabase", sets);
        return Fill(store);
    }

    /// <summary>The battle pass with its buy button, info window and the turntable that previews rewards.</summary>
    private BattlepassUI Pass(Transform ui)
    {
        BattlepassUI pass = Child<BattlepassUI>("Battlepass", ui);
        pass.m_levelParentPrefab = Prefab<BattlepassLevelUI>("Level").gameObject;
        pass.m_moneyCoinsItemPrefab = Prefab<BattlePassMCItemUI>("CoinTile", t => t.gameObject.AddComponent<RectTransform>()).gameObject;
        pass.m_moneyCoinsPreviewPrefab = Prefab<Transform>("Coins").gameObject;
        pass.infoWindow = Child<RectTransform>("Info", ui).gameObject.AddComponent<BattlepassUIInfoWindow>();
        pass.infoWindow.gameObject.AddComponent<CurveAnimation>();
        Fill(pass.infoWindow);
        Button buy = Child<Button>("BuyPass", pass.transform);
        buy.gameObject.AddComponent<BuyBattlePassUIHandler>();
        pass.gameObject.AddComponent<EnableIfNotPremiumPass>().target = buy.gameObject;
        pass.boughtPopup = Ui<BattlepassBoughtPopup>("Bought", pass.transform);
        pass.boughtPopup.gameObject.SetActive(false);
        Child<DripCamera>("DripCamera", ui).dripPlayer = Ui<CharacterGearHandler>("DripPlayer", ui);
        return Fill(pass);
    }

    // The data assets.

    private DatabaseEntry m_parrot;
    private DatabaseEntry m_goldParrot;
    private MusicKit m_music;
    private CatchPhraseVoice m_bob;
    private Material[] m_colours;

    /// <summary>The Resources data assets, holding the items that the service's state names.</summary>
    private void Databases()
    {
        m_colours = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
        GearDatabase gear = ScriptableObject.CreateInstance<GearDatabase>();
        SetField(gear, "m_items", new Dictionary<int, GearDataEntry>
        {
            { 0, new GearDataEntry(MakeGear("CLOTHING_HAT_01").gameObject, 0) { m_icon = Icon("hat") } },
            { 1, new GearDataEntry(MakeGear("CLOTHING_CAP_02").gameObject, 1) { m_icon = Icon("cap") } }
        });
        SetField(gear, "m_materials", m_colours);
        SetField(gear, "m_colors", new[] { Color.red, Color.green, Color.blue });
        Resources.Register("Gear Database", gear);

        EquipableDatabase equipables = ScriptableObject.CreateInstance<EquipableDatabase>();
        equipables.Parrots = new[] { m_parrot = Equipable<DatabaseEntry>("CHAT_PARROT", "Chat Parrot"), m_goldParrot = Equipable<DatabaseEntry>("GOLD_PARROT", "Gold Parrot") };
        equipables.MusicKits = new DatabaseEntry[] { m_music = Equipable<MusicKit>("MUSIC_STANDARD", "Standard Music") };
        Resources.Register("EquipableDatabase", equipables);

        CatchPhraseBank bank = ScriptableObject.CreateInstance<CatchPhraseBank>();
        bank.voices = new[] { Voice("Voice:Ryan", "Ryan", "Noun-I", "Verb-AM", "Verb-ALIVE", "Verb-DANCE", "Bonus-WOW"), m_bob = Voice("VOICE_PACK_01", "Bob", "Noun-I", "Verb-AM", "Verb-ALIVE") };
        bank.DefaultFreeVoices = bank.voices;
        bank.blank = new AudioClip { name = "Blank" };
        m_bob.Icon = Icon("bob");
        Resources.Register("CatchPhraseBankDatabase", bank);
    }

    private Gear MakeGear(string name)
    {
        Gear gear = Prefab<Gear>(name, g => g.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null) });
        gear.GearT = Gear.GearType.HEAD;
        return gear;
    }

    private T Equipable<T>(string id, string name) where T : DatabaseEntry
    {
        T entry = Prefab<T>(id, e => e.itemID = id);
        entry.displayName = name;
        entry.icon = Icon(id);
        return entry;
    }

    private static CatchPhraseVoice Voice(string itemId, string name, params string[] words)
    {
        CatchPhraseVoice voice = ScriptableObject.CreateInstance<CatchPhraseVoice>();
        voice.ItemID = itemId;
        voice.DisplayName = name;
        foreach (string[] word in words.Select(w => w.Split('-')))
        {
            AudioClip clip = new AudioClip { name = name + "-" + word[0] + "-" + word[1] };
            CatchPhraseVoice.CategoryContainer container = voice.WordContainers.FirstOrDefault(c => c.CategoryName == word[0]);
            if (container == null)
            {
                voice.WordContainers.Add(container = new CatchPhraseVoice.CategoryContainer { CategoryName = word[0] });
            }
            container.Words.Add(clip);
            voice.AllWords[word[1]] = clip;
        }
        return voice;
    }

    // Building objects as a scene or prefab holds them.

    private Transform m_prefabs;

    /// <summary>A prefab of the component: kept under an inactive holder, so it is neither woken nor found, and Instantiate copies it.</summary>
    private T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        T component = Child<T>(name, m_prefabs ?? (m_prefabs = Inactive("Prefabs")));
        set?.Invoke(component);
        return Fill(component);
    }

    private static T Ui<T>(string name, Transform parent) where T : Component => Fill(Child<T>(name, parent));

    private static T Fill<T>(T component) where T : Component
    {
        FillFields(component, 2);
        return component;
    }

    /// <summary>Gives each unassigned serialized reference a placeholder, as the start does.</summary>
    private static void FillFields(Component component, int depth)
    {
        foreach (FieldInfo field in Serialization.SerializedFields(component.GetType()))
        {
            Type type = field.FieldType;
            if (depth <= 0 || field.DeclaringType.Assembly != typeof(PlayFabManager).Assembly || field.GetValue(component) as Object != null)
            {
                continue;
            }
            if (type == typeof(GameObject))
            {
                field.SetValue(component, Child<Transform>(field.Name, component.transform).gameObject);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                Component child = Child(type, field.Name, component.transform);
                FillFields(child, depth - 1);
                field.SetValue(component, child);
            }
        }
    }

    private static T Child<T>(string name, Transform parent) where T : Component => (T)Child(typeof(T), name, parent);

    private static Component Child(Type type, string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return type == typeof(Transform) ? child.transform : child.AddComponent(type);
    }

    private static Transform Inactive(string name)
    {
        GameObject holder = new GameObject(name);
        holder.SetActive(false);
        return holder.transform;
    }

    private static Sprite Icon(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    // Reading and driving them.

    private static T Get<T>(Transform ui) where T : Component => ui.GetComponentInChildren<T>(true);

    private static GenericEquipSlot Slot(EquipableMenu menu, EquipableType type) => menu.GetComponentsInChildren<GenericEquipSlot>(true).First(s => s.EquipableType == type);

    private static DripEquipSlot DripSlot(DripMenu drip, Gear.GearType type) => drip.GetComponentsInChildren<DripEquipSlot>(true).First(s => s.GearType == type);

    private static string[] Rows(LeaderboardUI board) => board.contentParent.GetComponentsInChildren<LeaderboardUICell>().Select(c => c.placementText.text + " " + c.nameText.text + " " + c.valueText.text).ToArray();

    private static void Click(Component target)
    {
        PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>The player's data on the service, as the service answers it.</summary>
    private static string ServiceData(string key)
    {
        string value = null;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { key } }, r => value = r.Data[key].Value, null);
        Frames(1);
        return value;
    }
}
