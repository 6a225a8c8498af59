using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using TABGPhoton.Common;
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
        // PlayFabManager keeps its caches in static fields, which outlive a test instance, so each
        // one is written back by reflection to the empty value a fresh process would start with.
        PlayFabStandIn.Reset();
        // Key actions are callbacks registered against a key, as RemoveKeyAction in SignIn shows;
        // clearing them means no handler on an earlier test's objects is called.
        PlayFabManager.ClearKeyActions();
        SetField(typeof(PlayFabManager), "m_TABGStoreWrapper", new TABGStoreWrapper(0));
        SetField(typeof(PlayFabManager), "m_CurrentPlayerTitleData", new Dictionary<string, string>());
        SetField(typeof(PlayFabManager), "m_CurrentTitleData", new Dictionary<string, string>());
        SetField(typeof(PlayFabManager), "_LOGIN_ATTEMPTS", 0);
        // Set far before any time a test reaches, so the first buy attempt of a test is not taken
        // as a repeat; the coin pack test relies on repeated clicks within a short span being
        // refused.
        SetField(typeof(PlayFabManager), "lastTriedBuying", -1000f);
        // The stock market manager is marked not inited and its owned-stock list emptied, so the
        // stock test sees only the stocks its own sign-in loads.
        SetField(typeof(PlayFabStockMarketManager), "m_Inited", false);
        PlayFabStockMarketManager.StocksInPossession.Clear();
        // The battle pass test assigns this cache itself before fetching stats, so it must start
        // null here.
        PhotonServerConnector.CACHED_BATTLE_PASS_STATS = null;
        PhotonServerConnector.RetrieveStats = false;
        // Cleared to empty, so the ID that the sign-in test reads after Start can only come from
        // that test's own sign-in.
        typeof(PhotonServerConnector).GetProperty("PlayFabID").SetValue(null, "");
    }

    /// <summary>Ends the run: the party left, the client and paid purchases dropped.</summary>
    void IDisposable.Dispose()
    {
        // Going offline is done only when the Steam manager reports itself initialised.
        if (SteamManager.Initialized)
        {
            PhotonServerConnector.GoOffline();
        }
        // The static client is dropped so the next test cannot reuse this test's session; Menu
        // clears it the same way.
        typeof(PhotonServerConnector).GetProperty("Client").SetValue(null, null);
        PlayFabStandIn.Reset();
        // The unqualified call reaches the inherited Dispose, not this explicit implementation,
        // which can only be called through IDisposable, so there is no recursion.
        Dispose();
    }

    // Sign in.

    [Fact]
    public void SignInFromTheStartLoadsProfileTitleDataAndBattlepass()
    {
        Start();

        MainMenuManager menu = Object.FindObjectOfType<MainMenuManager>();
        LevelProgressionUI level = Object.FindObjectOfType<LevelProgressionUI>();
        Assert.Equal("1000000000000001", PhotonServerConnector.PlayFabID);
        Assert.Equal(new[] { "LEVEL 3", "350 XP", "1000 MC" }, new[] { level.levelText.text, level.xpText.text, Object.FindObjectOfType<SetMC>().GetComponent<TextMeshProUGUI>().text });
        Assert.Equal("Welcome back!", Object.FindObjectOfType<MessageOfTheDayHandler>().GetComponentInChildren<TextMeshProUGUI>().text);
        // The expected icons are the sprites made in Databases, so the equipped item IDs in the
        // service state resolved through the registered EquipableDatabase.
        Assert.Equal(new[] { m_parrot.icon, m_music.icon }, new[] { EquipableType.Parrot, EquipableType.Music }.Select(t => Slot(menu.equipableMenu, t).iconImage.sprite));
        Assert.Equal(new[] { "I", "AM", "ALIVE" }, new[] { menu.catchPhraseUI.word1, menu.catchPhraseUI.word2, menu.catchPhraseUI.word3 }.Select(w => w.text.text));
        // The preview UI sits in a non-public field of the connector and is read by reflection.
        Assert.Equal("PASS LVL 3", GetField<BattlepassPreviewUI>(PhotonServerConnector.Instance, "m_battlePassPreviewUI").passLevelText.text);
        ProgramTests.LeaveRun();
    }

    // Dress the character.

    [Fact]
    public void PickedGearAndColourDressTheCharacterAreSavedAndWornOnTheNextStart()
    {
        Start();
        DripMenu drip = Object.FindObjectOfType<MainMenuManager>().dripMenu;
        Program.Execute("click DripTab");
        Program.Execute("click HEAD");
        // Opening the HEAD slot alone leaves the colour grid hidden.
        Assert.False(drip.dripColorSelection.gridParent.gameObject.activeSelf);
        Program.Execute("click searchField");
        Program.Execute("type zzz");
        // A search for text no item name contains empties the gear list.
        Assert.Empty(drip.gearList.GetComponentsInChildren<DripGearListButton>());
        Program.Execute("click HEAD");
        DripGearListButton[] buttons = drip.gearList.GetComponentsInChildren<DripGearListButton>();
        // Clicking HEAD again rebuilds the list; of the two registered HEAD entries only
        // CLOTHING_HAT_01 is listed.
        Assert.Equal(new[] { "CLOTHING_HAT_01" }, buttons.Select(b => b.itemName));
        Program.Execute("click " + buttons[0].name);
        Program.Execute("click HEAD");
        // Child 2 of the colour grid selects colour index 2, which is why the saved string below
        // carries "&2" and the worn material is m_colours[2].
        Click(drip.dripColorSelection.gridParent.GetChild(2));
        // Logged captures the log while the tabs are switched with the changed outfit; none of
        // those switches may log an exception.
        Assert.DoesNotContain("[Exception]", Logged(() => new[] { "click PlayTab", "click BattlepassTab", "click LeaderboardTab", "wait 1" }.ToList().ForEach(Program.Execute)));
        // Every assertion below is made after leaving the drip tab and waiting.
        Program.Execute("click PlayTab");
        Program.Execute("wait 2");

        // characterGearHandlers[0] is the menu's displayed character.
        Gear worn = drip.characterGearHandlers[0].GetGearInstance(Gear.GearType.HEAD);
        // Index 0 is the hat's key in the m_items dictionary that Databases sets.
        Assert.Equal(0, worn.Index);
        Assert.Same(m_colours[2], worn.GetComponent<MeshRenderer>().sharedMaterials[0]);
        // The local gear array holds six pairs of gear index and colour index, one pair per slot:
        // the hat with colour 2 gives {0, 2}, and each empty slot gives {-1, -1}.
        Assert.Equal(new[] { 0, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 }, GearDatabase.Instance.LoadLocalGear());
        // Six slots as NAME&colour joined by "|", with NULL&-1 marking an empty slot.
        Assert.Equal("CLOTHING_HAT_01&2|NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1", ServiceData(PlayfabKeys.EQUIPED_DRIP_KEY));

        ProgramTests.LeaveRun();
        // Start calls Databases again, which makes new materials; since m_colours then holds the
        // fresh array, the assertion below proves that the colour index was carried over and
        // applied, not a material kept from the first run.
        Start();
        worn = Object.FindObjectOfType<MainMenuManager>().dripMenu.characterGearHandlers[0].GetGearInstance(Gear.GearType.HEAD);
        Assert.Equal(0, worn.Index);
        Assert.Same(m_colours[2], worn.GetComponent<MeshRenderer>().sharedMaterials[0]);
    }

    [Fact]
    public void LoadedOutfitWearsASecondHeadItemAsHelmetAndRemoveEmptiesASlot()
    {
        Start();
        DripMenu drip = Object.FindObjectOfType<MainMenuManager>().dripMenu;
        Program.Execute("click DripTab");

        // The outfit string is fed straight to OnGotGear, with a cap in the first slot and the
        // hat, a second HEAD item, in the third.
        drip.OnGotGear("CLOTHING_CAP_02&-1|NULL&-1|CLOTHING_HAT_01&1|NULL&-1|NULL&-1|NULL&-1");
        CharacterGearHandler character = drip.characterGearHandlers[0];
        // Traced: the cap (index 1, colour -1) fills the first pair, and the hat (index 0, colour
        // 1) fills the last pair, the helmet slot.
        Assert.Equal(new[] { 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 0, 1 }, character.GetAllGearIndices());
        // The helmet slot shows gear entry 0's icon, the hat's.
        Assert.Same(GearDatabase.Instance.GetDataEntry(0).m_icon, DripSlot(drip, Gear.GearType.HELMET).iconImage.sprite);

        Click(DripSlot(drip, Gear.GearType.HELMET).removeButton.transform);
        // One frame lets the removal reach the character and the slot UI.
        Frames(1);
        Assert.Null(character.GetGearInstance(Gear.GearType.HELMET));
        Assert.True(DripSlot(drip, Gear.GearType.HELMET).emptyHeader.activeSelf);
        // After the removal the third string entry reads NULL&-1 again, so the helmet slot maps to
        // that entry; this reads the client's cached title data, not the service.
        Assert.Equal("CLOTHING_CAP_02&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1|NULL&-1", PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY));
        // A null drip string converts to empty slots, -1 for each value.
        Assert.Equal(new[] { -1, -1 }, PlayFabManager.ConvertFromDripString(null).Take(2));
    }

    // Equip a parrot or a music kit.

    [Fact]
    public void ChosenParrotAndMusicKitShowInTheirSlotsAndAreSavedOnClose()
    {
        Start();
        EquipableMenu menu = Object.FindObjectOfType<MainMenuManager>().equipableMenu;
        Program.Execute("click EquipablesTab");
        Program.Execute("click Parrot");
        // The wait lets the list of parrots be built before its cells are read.
        Program.Execute("wait 20");
        SlotEquipListCell[] cells = menu.EquipList.contentParent.GetComponentsInChildren<SlotEquipListCell>();
        // Both registered parrots are listed in database order, so cells[1] is the gold one.
        Assert.Equal(new[] { "Chat Parrot", "Gold Parrot" }, cells.Select(c => c.nameText.text));
        Click(cells[1]);
        Program.Execute("click Music");
        Program.Execute("wait 20");
        Assert.Equal(new[] { "Standard Music" }, menu.EquipList.contentParent.GetComponentsInChildren<SlotEquipListCell>().Select(c => c.nameText.text));
        Program.Execute("click " + menu.EquipList.contentParent.GetChild(0).name);
        Program.Execute("click PlayTab");
        Program.Execute("wait 1");

        Assert.Same(m_goldParrot.icon, Slot(menu, EquipableType.Parrot).iconImage.sprite);
        Assert.Same(m_music.icon, Slot(menu, EquipableType.Music).iconImage.sprite);
        // The stored values are item IDs, not display names.
        Assert.Equal("GOLD_PARROT", ServiceData(PlayfabKeys.EQUIPED_PARROT_KEY));
        Assert.Equal("MUSIC_STANDARD", ServiceData(PlayfabKeys.EQUIPED_MUSIC_KEY));
    }

    // Edit and preview the catchphrase.

    [Fact]
    public void CatchphraseWordsVoiceAndPitchArePreviewedAndSaved()
    {
        Start();
        CatchPhraseUI phrase = Object.FindObjectOfType<MainMenuManager>().catchPhraseUI;
        // The true argument includes inactive children, so the source is found even while hidden.
        AudioSource voice = phrase.GetComponentInChildren<AudioSource>(true);
        Program.Execute("wait 210");

        Program.Execute("click word2");
        CatchPhraseListButton[] words = phrase.gridParent.GetComponentsInChildren<CatchPhraseListButton>();
        // Ryan's words give a NOUNS and a VERBS header; his Bonus category gets none.
        Assert.Equal(new[] { "NOUNS", "VERBS" }, phrase.gridParent.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text));
        // Five entries are listed: one with null text, then I, AM, ALIVE and DANCE; WOW is not
        // among them.
        Assert.Equal(new[] { null, "I", "AM", "ALIVE", "DANCE" }, words.Select(w => w.text.text));
        Click(words[4]);
        Assert.Equal("DANCE", phrase.word2.text.text);
        // Voice names each clip voice-category-word, so this is Ryan's DANCE clip.
        Assert.Equal("Ryan-Verb-DANCE", voice.clip.name);
        // Saved as word1|word2|word3|voice item ID|pitch, and the pitch starts at 1.
        Assert.Equal("I|DANCE|ALIVE|Voice:Ryan|1", ServiceData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));

        // Dragging with the left button from x -25 to x 0 moves the pitch slider; the FMOD
        // parameter then reads 0.5.
        Program.Execute("mouse -25 0");
        Program.Execute("button 0 down");
        Program.Execute("mouse 0 0");
        Program.Execute("button 0 up");
        phrase.aaahEventInstance.getParameterByName("CatchPhraseMenuPitchSlider", out float pitch);
        Assert.Equal(0.5f, pitch);
        Program.Execute("click VoiceButton");
        CatchphraseVoiceCell[] voices = phrase.voiceButton.dropdown.GetComponentsInChildren<CatchphraseVoiceCell>();
        Assert.Equal(new[] { "Ryan", "Bob" }, voices.Select(v => v.nameText.text));
        Click(voices[1]);
        // After switching to Bob, whose words do not include DANCE, the second word is saved
        // empty, along with his item ID and the 0.5 pitch.
        Assert.Equal("I||ALIVE|VOICE_PACK_01|0.5", ServiceData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));

        // Playback begins with word1; by the 55th wait the clip playing is Bob's ALIVE, the third
        // word.
        Program.Execute("click playButton");
        Assert.Equal("Bob-Noun-I", voice.clip.name);
        Program.Execute("wait 55");
        Assert.Equal("Bob-Verb-ALIVE", voice.clip.name);
    }

    // The store: shops, previews, buying, coin packs.

    [Fact]
    public void StoreShowsShopsWithPreviewsAndABuyAnswersUnpaid()
    {
        // Program.Start is called directly, so Databases does not run in this test.
        Program.Start();
        // Neither the startup nor opening the store may log any exception.
        Assert.DoesNotContain("Exception", Logged(() =>
        {
            Program.Execute("wait 10");
            Program.Execute("click StoreTab");
            Program.Execute("wait 1");
        }));
        PlayfabStoreUIHandler store = Object.FindObjectOfType<PlayfabStoreUIHandler>();
        ItemPopup popup = Object.FindObjectOfType<ItemPopup>();

        StoreItem[] tiles = store.GetComponentsInChildren<StoreItem>();
        Assert.Equal(new[] { "Hat", "Voice Pack" }, tiles.Select(t => t.m_itemDisplayNameText.text));
        Assert.Equal(new[] { "OWNED", "200 MC" }, tiles.Select(t => t.m_cost.text));
        Assert.True(tiles[1].m_spriteIcon.enabled);
        // The hat tile's icon is a render texture; the camera rendering into it sits under a
        // character handler that wears a clone of the hat.
        Camera hatCamera = Object.FindObjectsOfType<Camera>().First(c => c.targetTexture == tiles[0].m_icon.texture);
        Assert.Equal("CLOTHING_HAT_01(Clone)", hatCamera.transform.parent.GetComponent<CharacterGearHandler>().GetGearInstance(Gear.GearType.HEAD).name);
        FeaturedItem featured = store.GetComponentInChildren<FeaturedItem>();
        Assert.Equal(new[] { "Hat and Voice Set", "450 MC" }, new[] { featured.m_itemDisplayNameText.text, featured.m_cost.text });
        // The countdown reads days, hours, minutes and seconds, each with its letter, and ends
        // with a space.
        Assert.Matches(@"^\d+D \d+H \d+M \d+S $", GetField<TextMeshProUGUI>(store, "m_thriftShopCountdownTimer").text);

        Program.Execute("click " + featured.name);
        Program.Execute("wait 15");
        Assert.Equal(new[] { "Hat", "Voice Pack" }, popup.GetComponentsInChildren<StorePopupItem>().Select(r => r.nameText.text));
        Program.Execute("click ConfirmPurchase");
        Program.Execute("wait 3");
        // With purchases unpaid, buying the 450 MC set fails for insufficient funds, although the
        // 1000 MC balance exceeds its price.
        Assert.StartsWith("FAILED TO PURCHASE INSUFFICIENT FUNDS", popup.GetComponentInChildren<StorePopupItem>().nameText.text);
        Assert.True(popup.okButtons.gameObject.activeSelf);
        Assert.Equal("450 MC", featured.m_cost.text);
        // A failed purchase leaves both the shown price and the balance unchanged.
        Assert.Equal(1000, PlayFabManager.GetPlayerMoneyCoins());
        Program.Execute("click ClosePurchase");
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinPacksWhoseOrdersSteamNeverAuthorizes()
    {
        PlayfabStoreUIHandler store = Open<PlayfabStoreUIHandler>("StoreTab");
        PlayFabStandIn.PurchasesArePaid = true;
        PlayFabManager.TryBuyBattlePass();
        // A paid battle pass takes the balance from 1000 to 50, too little for the 200 MC voice
        // pack.
        Frames(5);
        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());

        Click(store.GetComponentsInChildren<StoreItem>()[1]);
        // Clicking a tile the player cannot afford switches storeStates from the main shop to the
        // second state, the coin packs.
        Assert.Equal(new[] { false, true }, store.storeStates.Select(s => s.parent.activeSelf));
        MoneyCoinPack pack = store.GetComponentInChildren<MoneyCoinPack>();
        // Pack 1200 is the 1000 base coins plus the 200 bonus.
        Assert.Equal(new[] { "9$", "1200", "+200 BONUS MC", "1000 MC" }, new[] { pack.m_realMoneyCost, pack.m_packMoneyCoinsCount, pack.m_bonusMoneyCoinsCount, pack.m_baseMoneyCoinsCount }.Select(t => t.text));
        Frames(400);
        // The recorded one-shots are cleared so that only the sounds of the clicks below are
        // counted.
        FMODUnity.RuntimeManager.PlayedOneShots.Clear();
        Program.Execute("click " + pack.name);
        Program.Execute("click " + pack.name);
        Program.Execute("wait 100");
        // The first click plays the pack's sound and the second click, coming right after it,
        // plays nothing; a single order is recorded.
        Assert.Single(FMODUnity.RuntimeManager.PlayedOneShots, o => o.Path == "{d3a24043-ede2-4f3a-9184-5520dc2d05ce}");
        Assert.Equal(new[] { "MC_PACK_1200" }, PlayFabManager.CurrentlyTryingToBuy);
        // The order is never authorised by Steam, so no coins arrive.
        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());
        Program.Execute("wait 320");
        Program.Execute("click " + pack.name);
        // After 320 more waits a further click is accepted and plays the sound again, making two
        // in total.
        Assert.Equal(2, FMODUnity.RuntimeManager.PlayedOneShots.Count);
        Program.Execute("click MainStoreButton");
        Assert.Equal(new[] { true, false }, store.storeStates.Select(s => s.parent.activeSelf));
    }

    [Fact]
    public void PaidPurchaseGrantsTheItemAndItsBundleShowsOwned()
    {
        PlayfabStoreUIHandler store = Open<PlayfabStoreUIHandler>("StoreTab");
        ItemPopup popup = Object.FindObjectOfType<ItemPopup>();
        PlayFabStandIn.PurchasesArePaid = true;
        string owned = null;
        PlayFabManager.PurchaseItem("CLOTHING_HAT_01", (ok, message) => owned = message);
        // The answer for an item already owned arrives at once, without any frames passing.
        Assert.Equal("Already Owned", owned);

        Click(store.GetComponentsInChildren<StoreItem>()[1]);
        Program.Execute("click ConfirmPurchase");
        Program.Execute("wait 5");
        Assert.Equal("SUCCESSFULLY PURCHASED", popup.GetComponentInChildren<StorePopupItem>().nameText.text);
        // The 200 MC voice pack takes the balance from 1000 to 800.
        Assert.Equal(800, PlayFabManager.GetPlayerMoneyCoins());
        // With both the hat and the voice pack owned, the two tiles and the featured set, which
        // holds both, all show OWNED.
        Assert.Equal(new[] { "OWNED", "OWNED", "OWNED" }, store.GetComponentsInChildren<StoreItem>().Select(t => t.m_cost.text).Append(store.GetComponentInChildren<FeaturedItem>().m_cost.text));
        Program.Execute("click " + store.GetComponentInChildren<FeaturedItem>().name);
        // Opening the owned set shows a single row instead of one row per item.
        Assert.Equal(new[] { "SUCCESSFULLY PURCHASED" }, popup.GetComponentsInChildren<StorePopupItem>().Select(r => r.nameText.text));
    }

    // The battle pass: view, preview, progress and level-up, premium purchase.

    [Fact]
    public void BattlepassShowsTrackPreviewsAndLevelUpRewardsWhilePremiumStaysUnpaid()
    {
        BattlepassUI pass = Open<BattlepassUI>("BattlepassTab");
        ItemPopup popup = Object.FindObjectOfType<ItemPopup>();

        BattlepassLevelUI[] levels = pass.itemParent.GetComponentsInChildren<BattlepassLevelUI>();
        Assert.Equal(new[] { "LVL 1", "LVL 2", "LVL 3", "LVL 4", "LVL 5" }, levels.Select(l => l.m_lvlText.text));
        // Levels 1 to 3 are unlocked because the player's pass level is 3.
        Assert.Equal(new[] { true, true, true, false, false }, levels.Select(l => l.unlockedOutline.activeSelf));
        // Level 4's bar is filled to 1200 of 4999 XP, about 0.2400, checked to 4 decimal places.
        Assert.Equal(1200f / 4999f, levels[3].xpBarProgressFilImage.fillAmount, 4);
        BattlePassMCItemUI[] tiles = pass.itemParent.GetComponentsInChildren<BattlePassMCItemUI>();
        Assert.Equal(new[] { "100 MC", "250 MC", "150 MC", "500 MC", "200 MC" }, tiles.Select(t => t.moneyCoinsText.text));
        // The premium rewards at levels 2 and 4 stay locked without the pass; the free rewards do
        // not.
        Assert.Equal(new[] { false, true, false, true, false }, tiles.Select(t => t.locked.activeSelf));
        // Before any click, the info window shows the first tile and a money coin preview is
        // built.
        Assert.Equal("100 MC", pass.infoWindow.itemNameText.text);
        Assert.True(pass.hoverPreviewRT.enabled);
        Assert.NotNull(GameObject.Find("m_moneyCoinsPreviewPrefab(Clone)"));

        Click(tiles[3]);
        // Level 4's 500 MC tile is a premium reward of gold importance.
        Assert.Equal("LEVEL: 4" + Environment.NewLine + "PREMIUM REWARD", pass.infoWindow.additionalInformation.text);
        Assert.Equal("500 MC", pass.infoWindow.itemNameText.text);
        Assert.Equal(Battlepass.GetColor(Battlepass.Item.ItemImportance.Gold), pass.infoWindow.gradient.color);

        Program.Execute("click BuyBattlePass");
        Program.Execute("wait 5");
        // An unpaid purchase leaves the premium tile locked, shows no bought popup and costs
        // nothing.
        Assert.True(tiles[3].locked.activeSelf);
        Assert.False(pass.boughtPopup.gameObject.activeSelf);
        Assert.Equal(1000, PlayFabManager.GetPlayerMoneyCoins());

        // A fresh stats instance is put in the cache before fetching, so the fetched level 3 is
        // compared against it and counts as a level-up.
        PhotonServerConnector.CACHED_BATTLE_PASS_STATS = new BattlepassInstanceStats(PlayfabKeys.TMP_BATTLE_PASS_NAME);
        PlayFabManager.GetBattlepassStats(PhotonServerConnector.EntityKey);
        Frames(200);
        // After 200 frames no reward is shown yet; it appears within 40 more frames, as level 3's
        // free 150 MC reward.
        Assert.False(popup.GetComponentInChildren<RecievedItemUI>());
        Frames(40);
        Assert.Equal(new[] { "BATTLEPASS LEVEL UP", "LVL 3" }, new[] { popup.upperHeaderText.text, popup.lowerHeaderText.text });
        Assert.Equal(new[] { "150 MC" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(r => r.itemText.text));
    }

    [Fact]
    public void PaidPremiumPassUnlocksLevelsAndHandsOutReachedPremiumRewards()
    {
        BattlepassUI pass = Open<BattlepassUI>("BattlepassTab");
        ItemPopup popup = Object.FindObjectOfType<ItemPopup>();
        PlayFabStandIn.PurchasesArePaid = true;

        Program.Execute("click BuyBattlePass");
        Program.Execute("wait 8");

        // A paid pass costs 950 of the 1000 MC.
        Assert.Equal(50, PlayFabManager.GetPlayerMoneyCoins());
        Assert.False(GameObject.Find("BuyBattlePass"));
        Assert.All(pass.itemParent.GetComponentsInChildren<BattlePassMCItemUI>(), t => Assert.False(t.locked.activeSelf));
        Program.Execute("click BoughtPassOk");
        Program.Execute("wait 2");
        Assert.False(pass.boughtPopup.gameObject.activeSelf);
        // Only premium rewards the player has already reached are handed out: level 2's 250 MC,
        // not level 4's.
        Assert.Equal(new[] { "RECIEVED PREMIUM ITEM", "LVL 2" }, new[] { popup.upperHeaderText.text, popup.lowerHeaderText.text });
        Assert.Equal(new[] { "250 MC" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(r => r.itemText.text));
    }

    [Fact]
    public void ReceivedRewardsShowOneBatchAtATime()
    {
        Start();
        ItemPopup popup = Object.FindObjectOfType<ItemPopup>();

        // Two batches are queued; only the first is shown until the popup is closed.
        popup.EnqueItemsRecieved(new[] { new Battlepass.Item("GMC_100"), new Battlepass.Item("NEQ_GOLD_PARROT") }, "FIRST", "LVL 2");
        popup.EnqueItemsRecieved(new[] { new Battlepass.Item("BVP_VOICE_PACK_01") }, "SECOND", "LVL 3");
        Frames(15);
        RecievedItemUI[] cards = popup.GetComponentsInChildren<RecievedItemUI>();
        // GMC_100 shows as 100 MC with the coin icon, and NEQ_GOLD_PARROT as the parrot's display
        // name with its database icon.
        Assert.Equal(new[] { "100 MC", "Gold Parrot" }, cards.Select(c => c.itemText.text));
        Assert.Equal(new[] { true, false }, cards.Select(c => c.MCIcon.enabled));
        Assert.Same(m_goldParrot.icon, cards[1].ItemIcon.sprite);

        popup.Close();
        // One frame after Close, the next queued batch is shown, with BVP_VOICE_PACK_01 named by
        // the voice's display name.
        Frames(1);
        Assert.Equal("SECOND", popup.upperHeaderText.text);
        Assert.Equal(new[] { "Bob" }, popup.GetComponentsInChildren<RecievedItemUI>().Select(c => c.itemText.text));
        popup.Close();
        Frames(15);
        // Closing the last batch leaves no reward cards.
        Assert.Empty(popup.GetComponentsInChildren<RecievedItemUI>());
    }

    // Leaderboards.

    [Fact]
    public void LeaderboardsRankEachStatisticAndCircleAndTintTheLocalPlayer()
    {
        LeaderboardUI board = Open<LeaderboardUI>("LeaderboardTab");
        Assert.Equal("Kills", board.leaderboardHeaderText.text);
        // Each row reads placement, noparse-wrapped name and value; the second row, Player, is the
        // local player.
        Assert.Equal(new[] { "1 <noparse>Friend</noparse> 40", "2 <noparse>Player</noparse> 12", "3 <noparse>ExampleTrader</noparse> 3" }, Rows(board));
        // Only the local player's value is tinted with localPlayerColor.
        Assert.Equal(new[] { false, true, false }, board.contentParent.GetComponentsInChildren<LeaderboardUICell>().Select(c => c.valueText.color == c.localPlayerColor));

        Program.Execute("click Level");
        Program.Execute("click Friends");
        Program.Execute("wait 1");
        // The Level statistic filtered to friends gives two rows.
        Assert.Equal(new[] { "1 <noparse>Friend</noparse> 6", "2 <noparse>Player</noparse> 3" }, Rows(board));

        // Switching to Monthly resets the statistic to Kills, shows no rows and hides the Level
        // button.
        Program.Execute("click Monthly");
        Program.Execute("wait 2");
        Assert.Equal("Kills", board.leaderboardHeaderText.text);
        Assert.Empty(Rows(board));
        Assert.False(board.transform.Find("Level").gameObject.activeSelf);
    }

    // The stock market.

    [Fact]
    public void OwnedStocksAreListedAndTheStockPageSellsButCannotBuyUnpaid()
    {
        StockMarketNavigation navigation = Open<StockMarketNavigation>("StockMarketTab");
        // The grid is a non-public field and is read by reflection.
        Transform grid = GetField<Transform>(navigation.GetComponentInChildren<Stock_Ownership_UI>(), "m_Grid");
        // One owned stock is followed by an empty cell.
        Assert.Equal(new[] { "m_StockCell(Clone)", "m_EmptyStockCell(Clone)" }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name));
        Program.Execute("click m_StockCell(Clone)");
        Assert.Equal("1000000000000003", PlayFabStockMarketManager.CurrentSelectedStock);

        Program.Execute("click ViewStock");
        Program.Execute("wait 1");
        Stock_Page_UI page = navigation.GetComponentInChildren<Stock_Page_UI>();
        // Each text puts its label and its value on two lines.
        Assert.Equal(new[] { "ExampleTrader", "Owners\n1", "Stock Price\n25", "Total Value\n25" }, new[] { "m_StockNameText", "m_OwnersText", "m_StockPriceText", "m_TotalValueText" }.Select(f => GetField<TextMeshProUGUI>(page, f).text));
        Assert.Equal(25, navigation.GetComponent<StockMarketHandler>().currentPrice);

        Program.Execute("click m_NrOfStocksInput");
        Program.Execute("type 2");
        Program.Execute("click m_BuyButton");
        Program.Execute("wait 1");
        // With purchases unpaid, buying 2 stocks leaves the second page open.
        Assert.True(navigation.pages[1].activeSelf);
        Program.Execute("click m_SellButton");
        Program.Execute("wait 1");
        // Selling moves the view on to the fifth page.
        Assert.Equal(new[] { false, false, false, false, true }, navigation.pages.Select(p => p.activeSelf));
        // Both trades reach the service as cloud script calls; the filter keeps only those ending
        // in Stock.
        Assert.Equal(new[] { "buyStock", "sellStock" }, PlayFabStandIn.CloudScriptCalls.Select(c => c.FunctionName).Where(n => n.EndsWith("Stock")));
        Program.Execute("click Continue");
        Program.Execute("wait 1");
        // Continue returns to the first page.
        Assert.Equal(new[] { true, false, false, false, false }, navigation.pages.Select(p => p.activeSelf));
    }

    // Report a player.

    [Fact]
    public void AKillFromTheLastMatchIsReportedFromTheResultScreenWithTypeAndComment()
    {
        ProgramTests.StartAndEnterMatch();
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        // Player index 5 joins under the name Cheater.
        NetworkTests.OtherPlayerJoins(5, 3, "Cheater");
        NetworkTests.ServerSends(EventCode.PLAYER_ACCOUNT_ID, w =>
        {
            // The account event's payload: a count of 2, then for each player an index, a Steam
            // ID, the byte length of the PlayFab ID and its UTF-16 bytes; a 16-character ID gives
            // 32.
            w.Write((byte)2);
            foreach ((byte index, ulong steamId, string playFabId) in new[] { (local.PlayerIndex, 76561198000000001UL, "1000000000000001"), ((byte)5, 76561198000000009UL, "1000000000000009") })
            {
                w.Write(index);
                w.Write(steamId);
                w.Write((byte)(playFabId.Length * 2));
                w.Write(System.Text.Encoding.Unicode.GetBytes(playFabId));
            }
        });
        // The death event's payload holds the indices 5 and the local player, then byte.MaxValue,
        // the name as a byte length (7 characters, 14 bytes) followed by its UTF-16 bytes, then an
        // int and a bool.
        NetworkTests.ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            w.Write((byte)5);
            w.Write(local.PlayerIndex);
            w.Write(byte.MaxValue);
            w.Write((byte)14);
            w.Write(System.Text.Encoding.Unicode.GetBytes("Cheater"));
            w.Write(7);
            w.Write(false);
        });
        // The local group is reported dead, and the disconnect and the wait that follow bring up
        // the result screen.
        NetworkTests.ServerSends(EventCode.TEAM_DEAD, w => w.Write(new byte[] { local.GroupIndex, 2, 0 }));
        PhotonServerHandler.instance.Disconnect(true);
        Program.Execute("wait 20");

        // The icon on the result screen opens the report popup for the player who was named in the
        // death event.
        Program.Execute("click iconPrefab(Clone)");
        ReportPopupUI report = Object.FindObjectOfType<ReportPopupUI>();
        Assert.Equal("REPORT PLAYER: Cheater", report.reportPlayerHeader.text);
        // The dropdown lists IncidentType's names in declaration order.
        Assert.Equal(Enum.GetNames(typeof(IncidentType)), report.typeDropdown.options.Select(o => o.text));
        Program.Execute("click typeDropdown");
        Program.Execute("click misconduct__griefing");
        Program.Execute("click commentField");
        Program.Execute("type aimbot");
        Program.Execute("click SubmitReport");
        Program.Execute("wait 2");

        Assert.False(report.gameObject.activeInHierarchy);
        (string name, object parameter) = PlayFabStandIn.CloudScriptCalls.Last();
        Assert.Equal("reportPlayer", name);
        // playerID is the Steam ID that the account event gave index 5, userID the local player's,
        // and matchID the last room.
        Assert.Equal("{\"playerID\":\"76561198000000009\",\"userID\":\"76561198000000001\",\"matchID\":\"" + PhotonServerConnector.LastRoom + "\",\"type\":\"misconduct__griefing\",\"comment\":\"aimbot\"}", Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        ProgramTests.LeaveRun();
    }

    // The menu as the start builds it.

    /// <summary>Starts as a run does, with the data assets holding the items that the service's state names, and signs in.</summary>
    private void Start()
    {
        // Databases runs after Program.Start but before the wait, so the assets are registered by
        // the time sign-in answers arrive during the wait.
        Program.Start();
        Databases();
        Program.Execute("wait 10");
    }

    /// <summary>Starts and opens the tab of the screen.</summary>
    private T Open<T>(string tab) where T : Component
    {
        Start();
        Program.Execute("click " + tab);
        Program.Execute("wait 1");
        // The screen is looked up only once its tab has been opened and a wait has passed.
        return Object.FindObjectOfType<T>();
    }

    /// <summary>The menu, inactive: data assets, Steam and the connector, which signs in when it wakes.</summary>
    private Transform Menu()
    {
        Databases();
        Make<SteamManager>();
        PhotonServerConnector.GoOffline();
        typeof(PhotonServerConnector).GetProperty("Client").SetValue(null, null);
        Transform ui = Inactive("Menu");
        // The connector's serialized references are given placeholders two levels deep while the
        // menu is still inactive, so they are set before it wakes.
        FillFields(Child<PhotonServerConnector>("Connector", ui), 2);
        return ui;
    }

    /// <summary>Wakes the menu, which signs in. The region list is kept from the connector: connecting is matchmaking's.</summary>
    private static void SignIn(Transform ui, Action woken = null)
    {
        ui.gameObject.SetActive(true);
        // A delegate built from the same target and method compares equal to the one registered,
        // which is what lets RemoveKeyAction find and remove it.
        PlayFabManager.RemoveKeyAction(PlayfabKeys.IP_REFRESH, (Action)Delegate.CreateDelegate(typeof(Action), PhotonServerConnector.Instance, "OnIPListRecieved"));
        // The callback runs after the removal and before the frames in which the sign-in proceeds.
        woken?.Invoke();
        Frames(10);
    }

    // The data assets.

    private DatabaseEntry m_parrot;
    private DatabaseEntry m_goldParrot;
    private MusicKit m_music;
    private Material[] m_colours;

    /// <summary>The Resources data assets, holding the items that the service's state names.</summary>
    private void Databases()
    {
        // Three materials with no shader; index 2 is the colour the drip test picks.
        m_colours = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
        GearDatabase gear = ScriptableObject.CreateInstance<GearDatabase>();
        // The dictionary keys are the gear indices that the saved gear arrays use: hat 0, cap 1.
        SetField(gear, "m_items", new Dictionary<int, GearDataEntry>
        {
            { 0, new GearDataEntry(MakeGear("CLOTHING_HAT_01").gameObject, 0) { m_icon = Icon("hat") } },
            { 1, new GearDataEntry(MakeGear("CLOTHING_CAP_02").gameObject, 1) { m_icon = Icon("cap") } }
        });
        SetField(gear, "m_materials", m_colours);
        // The colours are listed in the same order as the materials.
        SetField(gear, "m_colors", new[] { Color.red, Color.green, Color.blue });
        Resources.Register("Gear Database", gear);

        EquipableDatabase equipables = ScriptableObject.CreateInstance<EquipableDatabase>();
        // The assignments inside the array keep references that the tests compare icons against.
        equipables.Parrots = new[] { m_parrot = Equipable<DatabaseEntry>("CHAT_PARROT", "Chat Parrot"), m_goldParrot = Equipable<DatabaseEntry>("GOLD_PARROT", "Gold Parrot") };
        equipables.MusicKits = new DatabaseEntry[] { m_music = Equipable<MusicKit>("MUSIC_STANDARD", "Standard Music") };
        Resources.Register("EquipableDatabase", equipables);

        CatchPhraseBank bank = ScriptableObject.CreateInstance<CatchPhraseBank>();
        // Ryan's item ID Voice:Ryan and Bob's VOICE_PACK_01 are the IDs that appear in the saved
        // catchphrase strings.
        bank.voices = new[] { Voice("Voice:Ryan", "Ryan", "Noun-I", "Verb-AM", "Verb-ALIVE", "Verb-DANCE", "Bonus-WOW"), Voice("VOICE_PACK_01", "Bob", "Noun-I", "Verb-AM", "Verb-ALIVE") };
        bank.DefaultFreeVoices = bank.voices;
        bank.blank = new AudioClip { name = "Blank" };
        Resources.Register("CatchPhraseBankDatabase", bank);
        ItemSet set = ScriptableObject.CreateInstance<ItemSet>();
        set.m_itemID = "ITEM_SET_01";
        // The set's featured preview prefab carries a camera child.
        set.featuredStorePrefab = Prefab<FeaturedSetVisual>("FeaturedPreview", v => Child<Camera>("Camera", v.transform)).gameObject;
        ItemSetDatabase sets = ScriptableObject.CreateInstance<ItemSetDatabase>();
        sets.allSets = new[] { set };
        Resources.Register("ItemSetDatabase", sets);
    }

    private Gear MakeGear(string name)
    {
        // Each gear prefab gets a renderer with one material slot, which a colour choice replaces,
        // as the drip test checks through sharedMaterials[0].
        Gear gear = Prefab<Gear>(name, g => g.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null) });
        // Both gear entries are HEAD items, which is what lets a second one be worn in the helmet
        // slot.
        gear.GearT = Gear.GearType.HEAD;
        return gear;
    }

    private T Equipable<T>(string id, string name) where T : DatabaseEntry
    {
        // The ID is set in the callback, before Fill gives placeholders to the remaining
        // references.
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
        // "Verb-AM" splits into the category Verb and the word AM.
        foreach (string[] word in words.Select(w => w.Split('-')))
        {
            AudioClip clip = new AudioClip { name = name + "-" + word[0] + "-" + word[1] };
            // Containers are made per category in first-seen order, so the Noun container comes
            // before the Verb container.
            CatchPhraseVoice.CategoryContainer container = voice.WordContainers.FirstOrDefault(c => c.CategoryName == word[0]);
            if (container == null)
            {
                voice.WordContainers.Add(container = new CatchPhraseVoice.CategoryContainer { CategoryName = word[0] });
            }
            container.Words.Add(clip);
            // AllWords is keyed by the word alone, so a word repeated in one voice keeps only its
            // last clip.
            voice.AllWords[word[1]] = clip;
        }
        return voice;
    }

    // Building objects as a scene or prefab holds them.

    private Transform m_prefabs;

    /// <summary>A prefab of the component: kept under an inactive holder, so it is neither woken nor found, and Instantiate copies it.</summary>
    private T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        // xUnit makes a new class instance per test, so each test creates its own holder the first
        // time a prefab is made.
        T component = Child<T>(name, m_prefabs ?? (m_prefabs = Inactive("Prefabs")));
        set?.Invoke(component);
        return Fill(component);
    }

    private static T Ui<T>(string name, Transform parent) where T : Component => Fill(Child<T>(name, parent));

    private static T Fill<T>(T component) where T : Component
    {
        // Depth 2 fills the component's own references and those of the children it creates, but
        // goes no deeper.
        FillFields(component, 2);
        return component;
    }

    /// <summary>Gives each unassigned serialized reference a placeholder, as the start does.</summary>
    private static void FillFields(Component component, int depth)
    {
        foreach (FieldInfo field in Serialization.SerializedFields(component.GetType()))
        {
            Type type = field.FieldType;
            // Skipped are fields at depth 0, fields declared outside the game assembly, and fields
            // that already hold an object; as binds before !=, so Unity's null comparison is the
            // one applied.
            if (depth <= 0 || field.DeclaringType.Assembly != typeof(PlayFabManager).Assembly || field.GetValue(component) as Object != null)
            {
                continue;
            }
            if (type == typeof(GameObject))
            {
                // A GameObject field gets a new child object named after the field.
                field.SetValue(component, Child<Transform>(field.Name, component.transform).gameObject);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                // A concrete component type gets a child carrying that component, filled one level
                // shallower before it is assigned; abstract types are skipped because they cannot
                // be added.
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
        // Every GameObject already has a Transform and one cannot be added, so the existing
        // Transform is returned.
        return type == typeof(Transform) ? child.transform : child.AddComponent(type);
    }

    private static Transform Inactive(string name)
    {
        GameObject holder = new GameObject(name);
        // Objects created under an inactive parent do not run Awake until that parent is
        // activated.
        holder.SetActive(false);
        return holder.transform;
    }

    private static Sprite Icon(string name)
    {
        // A 1x1 texture is enough to make the sprite, and the name tells the sprites apart.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    // Reading and driving them.

    private static GenericEquipSlot Slot(EquipableMenu menu, EquipableType type) => menu.GetComponentsInChildren<GenericEquipSlot>(true).First(s => s.EquipableType == type);

    private static DripEquipSlot DripSlot(DripMenu drip, Gear.GearType type) => drip.GetComponentsInChildren<DripEquipSlot>(true).First(s => s.GearType == type);

    private static string[] Rows(LeaderboardUI board) => board.contentParent.GetComponentsInChildren<LeaderboardUICell>().Select(c => c.placementText.text + " " + c.nameText.text + " " + c.valueText.text).ToArray();

    private static void Click(Component target)
    {
        PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        // Pointer enter is sent before the click, as with a real mouse, so handlers that act on
        // hover run first.
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>The player's data on the service, as the service answers it.</summary>
    private static string ServiceData(string key)
    {
        string value = null;
        // The value is requested from the service, not from the client's cache.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { key } }, r => value = r.Data[key].Value, null);
        // One frame lets the answer arrive; if none arrives in that frame the result stays null.
        Frames(1);
        return value;
    }
}
