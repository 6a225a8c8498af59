/*
 * Tests for the main menu, its popups and tabs, store and cosmetics lookups, battle-pass pieces,
 * screen effects, the map, the HUD and the in-match chat. Each test builds only the objects it
 * needs with Make and Add, supplies assets through Resources.Register and reaches private fields
 * by reflection through GetField and SetField. Time moves only through Frames or the script's wait
 * command, and input comes from Program.Execute commands, Press and Input. Some tests run the
 * whole program from the menu through StartMenu or ProgramTests, and each of those ends with
 * ProgramTests.LeaveRun. The helpers at the bottom build the HUD screen, the local player, patch
 * notes, voices, gear and sprites that several tests share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using Landfall.Network;
using Landfall.TABG;
using Landfall.TABG.UI;
using Landfall.TABG.UI.MainMenu;
using TABGPhoton.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static NetworkTests;
using Object = UnityEngine.Object;

/// <summary>The main menu, its popups and UI pieces, the store and cosmetics lookups, screen effects and the map.</summary>
public class MenuTests : EngineTest
{
    // Main-menu presentation and patch-notes popup.

    [Fact]
    public void PatchNotesOfANewPatchOpenOverTheMenuAfterItsIntroAndTheirButtonsWork()
    {
        // The note is assigned after the run has started. The popup still picks it up once the
        // intro is over, and the two waits below check that it does.
        StartMenu();
        // A note one day old falls inside the window GetNewPatchnote accepts. The next test puts
        // that limit between 13 and 15 days.
        PatchNotes note = NewPatchNote(DateTime.UtcNow.AddDays(-1));
        note.HeaderText = "Season 2";
        note.Notes = new[] { "New map", "New gun" };
        note.ReadMoreURL = "https://example.invalid/notes";
        ClientInformation.Instance.m_LatestPatchNotes = note;
        NotificationPopup popup = Object.FindObjectOfType<NotificationPopup>();
        UpdateNotificationPage page = popup.m_UpdateNotifcationPage;

        // After a wait of 150 the intro is still running: the header is still blank and the
        // popup's CanvasGroup does not block raycasts, so nothing is shown yet.
        Program.Execute("wait 150");
        // The ?? lets a null text count as equal to an empty one.
        Assert.Equal("", page.m_HeaderText.text ?? "");
        Assert.False(popup.GetComponent<CanvasGroup>().blocksRaycasts);

        // By a total of 250 the page is filled and the popup has faded in past 0.9 alpha.
        Program.Execute("wait 100");
        Assert.Equal("Season 2", page.m_HeaderText.text);
        // The last four children of the list are one clone of the note prefab per line of Notes,
        // followed by the read-more and confirm buttons. The clones are therefore expected before
        // the buttons, not after them.
        Transform list = page.m_PatchNotePrefab.transform.parent;
        Assert.Equal(new[] { "m_PatchNotePrefab(Clone)", "m_PatchNotePrefab(Clone)", "m_ReadMoreButton", "m_ConfirmationButton" },
            Enumerable.Range(list.childCount - 4, 4).Select(i => list.GetChild(i).name));
        // The clone texts must keep the order of Notes: "New map" before "New gun".
        Assert.Equal(new[] { "New map", "New gun" }, list.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.text));
        Assert.True(popup.GetComponent<CanvasGroup>().alpha > 0.9f);

        // Read more opens ReadMoreURL, which is read back here through Application.OpenedUrl.
        Program.Execute("click m_ReadMoreButton");
        Assert.Equal("https://example.invalid/notes", Application.OpenedUrl);
        // Confirm fades the popup out. Within 60 its alpha is under 0.1 and it no longer blocks
        // raycasts, so the menu behind it takes clicks again.
        Program.Execute("click m_ConfirmationButton");
        Program.Execute("wait 60");
        Assert.True(popup.GetComponent<CanvasGroup>().alpha < 0.1f);
        Assert.False(popup.GetComponent<CanvasGroup>().blocksRaycasts);
        // Every test here that starts the menu or enters a match ends with this call.
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ClientInformationGivesARecentPatchNoteOnlyOnceAndNeverAnOldOne()
    {
        // With no note registered, GetNewPatchnote returns null.
        ClientInformation info = RegisterClientInformation(null);
        Assert.Null(ClientInformation.Instance.GetNewPatchnote());

        // A note 15 days old counts as too old and is never offered.
        info.m_LatestPatchNotes = NewPatchNote(DateTime.UtcNow.AddDays(-15));
        Assert.Null(ClientInformation.Instance.GetNewPatchnote());

        // A note 13 days old is recent enough. It is returned once, and the very next call returns
        // null, so a note counts as seen after the first call.
        PatchNotes recent = NewPatchNote(DateTime.UtcNow.AddDays(-13));
        info.m_LatestPatchNotes = recent;
        Assert.Same(recent, ClientInformation.Instance.GetNewPatchnote());
        Assert.Null(ClientInformation.Instance.GetNewPatchnote());

        // A newer note is offered even though an earlier one was already seen, so showing one note
        // does not block a later one.
        PatchNotes next = NewPatchNote(DateTime.UtcNow);
        info.m_LatestPatchNotes = next;
        Assert.Same(next, ClientInformation.Instance.GetNewPatchnote());
    }

    [Fact]
    public void MessageOfTheDayFromTheTitleDataShowsInTheMenuAndInTheNextMenu()
    {
        // After a wait of 10 the menu's handler shows the message of the day.
        StartMenu();
        Program.Execute("wait 10");
        MessageOfTheDayHandler first = MessageOfTheDayHandler.Instance;
        Assert.Equal("Welcome back!", first.GetComponentInChildren<TextMeshProUGUI>().text);

        // Reloading scene 0 destroys the first handler, which Unity's overloaded == then reports
        // as null. The new menu's handler shows the same text after a wait of only 2.
        SceneManager.LoadScene(0);
        Program.Execute("wait 2");
        Assert.True(first == null);
        Assert.Equal("Welcome back!", MessageOfTheDayHandler.Instance.GetComponentInChildren<TextMeshProUGUI>().text);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MenuCameraSpringsToTheMiddleOfItsTargets()
    {
        // Gravity is off so the two bodies stay where they are put. The camera should settle on
        // their midpoint: (10,0,0) and (10,4,10) average to (10,2,5).
        MenuCamPhysics cam = Make<MenuCamPhysics>("MenuCam");
        Rigidbody left = Make<Rigidbody>("Left");
        Rigidbody right = Make<Rigidbody>("Right");
        left.useGravity = false;
        right.useGravity = false;
        left.position = new Vector3(10f, 0f, 0f);
        right.position = new Vector3(10f, 4f, 10f);
        cam.targets = new[] { left, right };

        // 2500 frames give the spring time to settle within the 0.2 tolerance checked below.
        Frames(2500);

        Assert.True(Vector3.Distance(cam.transform.position, new Vector3(10f, 2f, 5f)) < 0.2f, cam.transform.position.ToString());
    }

    [Fact]
    public void MenuClockRunsOnUnscaledTimeWhilePaused()
    {
        // MenuClock.CurrentTime is static and is read one frame after the clock exists.
        Make<MenuClock>();
        Frames(1);
        float start = MenuClock.CurrentTime;
        // With timeScale 0 scaled time stops, yet over 10 frames the clock must still gain 10
        // unscaled frame lengths. The finally puts timeScale back so that a failing frame does not
        // leave later tests frozen.
        Time.timeScale = 0f;
        try
        {
            Frames(10);
        }
        finally
        {
            Time.timeScale = 1f;
        }

        // The expected value is compared to 4 decimal places to allow for float sums.
        Assert.Equal(start + 10 * Time.unscaledDeltaTime, MenuClock.CurrentTime, 4);
    }

    [Fact]
    public void TheMenuOpensWithItsFrozenIntroItsTabsShowOnlyTheClickedPageAndAResultPageLeadsBack()
    {
        // A Victory result held in the static ResultsStats makes the menu open on the result
        // screen, as the MenuState check below shows.
        ResultsStats.reslut = ResultsStats.Result.Victory;
        StartMenu();
        Program.Execute("wait 50");
        // During the intro timeScale is 0, so game time is frozen until the intro is skipped or
        // ends.
        Assert.Equal(0f, Time.timeScale);
        Transform canvas = MenuCamSequence.instance.transform.Find("MainMenuCam/UICAM/Canvas");
        // The Ready button under LowerLeftButtons must be the same Button that the connector holds
        // in its private m_StartButton field.
        Assert.Same(GetField<Button>(PhotonServerConnector.Instance, "m_StartButton"), canvas.Find("MainScreen/LowerLeftButtons/Ready").GetComponent<Button>());
        Assert.Equal(MenuState.TABGMenuState.ResultScreen, MenuState.CurrentMenuState);
        // Back leaves the result screen for Main and deactivates the ResultScreen object.
        // FindObjectOfType with true is needed to find it once it is inactive.
        Program.Execute("click Back");
        Program.Execute("wait 1");
        Assert.Equal(MenuState.TABGMenuState.Main, MenuState.CurrentMenuState);
        Assert.False(Object.FindObjectOfType<ResultScreen>(true).gameObject.activeSelf);

        // Escape pressed and released one frame apart skips the rest of the intro. After a wait of
        // 100, timeScale is back to 1.
        Program.Execute("key Escape down");
        Program.Execute("wait 1");
        Program.Execute("key Escape up");
        Program.Execute("wait 100");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(canvas.Find("MainScreen/Catchphrase").gameObject.activeSelf);
        // PartyTab hides the catchphrase but keeps the Ready button active beside the Party page.
        Program.Execute("click PartyTab");
        Assert.Equal(new[] { false, true, true }, new[] { "MainScreen/Catchphrase", "Party", "MainScreen/LowerLeftButtons/Ready" }.Select(p => canvas.Find(p).gameObject.activeInHierarchy));
        // Switching tabs turns the previous page off and deselects its tab. The selected tab's
        // selection image is expected at alpha 0.65.
        Program.Execute("click OptionsTab");
        Program.Execute("wait 1");
        Assert.Equal(new[] { false, true }, new[] { "Party", "Options" }.Select(p => canvas.Find(p).gameObject.activeSelf));
        Assert.Equal(new[] { false, true }, new[] { "PartyTab", "OptionsTab" }.Select(t => canvas.Find("Tabs/" + t).GetComponent<TabButton>().selected));
        Assert.Equal(0.65f, canvas.Find("Tabs/OptionsTab").GetComponent<TabButton>().selectionImage.color.a);
        // PlayTab brings the main screen's catchphrase back without any wait.
        Program.Execute("click PlayTab");
        Assert.True(canvas.Find("MainScreen/Catchphrase").gameObject.activeSelf);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void PopulateWithSpritesClonesTheTemplateOncePerSprite()
    {
        // The grid's scale of 2 lets the test check that clones are set to unit local scale rather
        // than keeping a doubled one.
        Transform grid = new GameObject("Grid").transform;
        grid.localScale = new Vector3(2f, 2f, 2f);
        GameObject template = new GameObject("Cell");
        template.transform.SetParent(grid, false);
        Add<Image>("Img", template.transform);
        // The template starts inactive and stays as child 0; Spawn clones it rather than using it.
        template.SetActive(false);
        PopulateWithSprites populate = Make<PopulateWithSprites>();
        populate.targetObj = template;
        populate.sprites = new[] { NewSprite("a"), NewSprite("b") };

        // Two sprites give two clones, so the grid holds the template plus two: 3 children.
        populate.Spawn();

        Assert.Equal(3, grid.childCount);
        for (int i = 0; i < 2; i++)
        {
            // Clones follow the template in order, child i+1 carrying sprites[i] on its Img child,
            // and each clone is switched on.
            Transform clone = grid.GetChild(i + 1);
            Assert.True(clone.gameObject.activeSelf);
            Assert.Equal(Vector3.one, clone.localScale);
            Assert.Same(populate.sprites[i], clone.Find("Img").GetComponent<Image>().sprite);
        }
    }

    // Menu intro, transitions and end-of-match screens.

    [Fact]
    public void IdleCameraFollowsTheMouseAndSpringsBack()
    {
        // A local y of 1 is the rest point the camera should return to; one frame lets it record
        // that point.
        Transform rig = new GameObject("Rig").transform;
        CameraIdleMovement cam = Add<CameraIdleMovement>("IdleCam", rig);
        cam.transform.localPosition = new Vector3(0f, 1f, 0f);
        Frames(1);

        // Sixty frames of upward mouse motion, 100 pixels each. The invariant culture makes the
        // number always print with a dot, whatever the machine's locale.
        float mouseY = 0f;
        for (int i = 0; i < 60; i++)
        {
            mouseY += 100f;
            Program.Execute("mouse 0 " + mouseY.ToString(CultureInfo.InvariantCulture));
            Frames(1);
        }
        // Moving the mouse up lifts the camera above 1.07.
        Assert.True(cam.transform.localPosition.y > 1.07f, cam.transform.localPosition.ToString());

        // With the mouse still for 150 frames it springs back near 1. The range allows for what is
        // left of the swing.
        Frames(150);
        Assert.InRange(cam.transform.localPosition.y, 0.99f, 1.06f);
    }

    [Fact]
    public void BattleCameraStartsHiddenThenShowsAndMovesToThePodium()
    {
        // The root is built inactive so that m_PodiumPosition can be set by reflection before the
        // component wakes. Activating the root is expected to hide the child camera at once.
        GameObject root = new GameObject("BattleCam");
        root.SetActive(false);
        Camera camera = Add<Camera>("Camera", root.transform);
        BattleCameraTAG battleCam = root.AddComponent<BattleCameraTAG>();
        Transform podium = new GameObject("Podium").transform;
        podium.position = new Vector3(5f, 2f, -3f);
        podium.rotation = Quaternion.Euler(0f, 90f, 0f);
        SetField(battleCam, "m_PodiumPosition", podium);
        root.SetActive(true);
        Assert.False(camera.gameObject.activeSelf);

        // Init and then GoToPodium show the camera and copy the podium's world position and
        // rotation. The rotation is compared by angle to allow for float error.
        battleCam.Init();
        battleCam.GoToPodium();

        Assert.True(camera.gameObject.activeInHierarchy);
        Assert.Equal(podium.position, camera.transform.position);
        Assert.True(Quaternion.Angle(podium.rotation, camera.transform.rotation) < 0.01f);
    }

    [Fact]
    public void FlexibleGridSizesCellsFromTheParentRect()
    {
        // The parent rect is 300 by 300, with 10 spacing and five cells.
        GameObject gridObject = new GameObject("Grid", typeof(RectTransform));
        ((RectTransform)gridObject.transform).sizeDelta = new Vector2(300f, 300f);
        FlexibleGridLayout grid = gridObject.AddComponent<FlexibleGridLayout>();
        grid.spacing = new Vector2(10f, 10f);
        RectTransform[] cells = Enumerable.Range(0, 5).Select(i => (RectTransform)new GameObject("Cell" + i, typeof(RectTransform)).transform).ToArray();
        foreach (RectTransform cell in cells)
        {
            cell.SetParent(gridObject.transform, false);
        }

        // SetLayoutHorizontal alone is enough here to size and place every cell.
        grid.SetLayoutHorizontal();

        // Five cells give three columns: (300 - 2 * 10) / 3 = 93.33, which equals 100 - 20/3. The
        // rows work out the same, so the cells are square.
        Assert.Equal(100f - 20f / 3f, grid.cellSize.x, 3);
        Assert.Equal(100f - 20f / 3f, grid.cellSize.y, 3);
        Assert.All(cells, c => Assert.Equal(grid.cellSize, c.sizeDelta));
        // All five positions differ, and cell 3 shares cell 0's x, so the fourth cell starts the
        // second row.
        Assert.Equal(5, cells.Select(c => c.anchoredPosition).Distinct().Count());
        Assert.Equal(cells[0].anchoredPosition.x, cells[3].anchoredPosition.x);
    }

    [Fact]
    public void ColorAndTextChangerAppliesOnlyTheChosenPresetsChanges()
    {
        // The texts and the image have no parent. Only the presets' flags decide what changes.
        TextMeshProUGUI title = Add<TextMeshProUGUI>("Title", null);
        TextMeshProUGUI untouched = Add<TextMeshProUGUI>("Untouched", null);
        title.text = "READY";
        untouched.text = "keep";
        Image background = Add<Image>("Background", null);
        ColorAndTextChanger changer = Make<ColorAndTextChanger>();
        // Preset 0 changes the title's text and colour and the background colour. Its second text
        // entry has a text and a colour but no flags set, so it must stay as it was. Preset 1 has
        // a colour but changeImageColor left off.
        changer.instances = new[]
        {
            new ColorAndTextChangerInstance
            {
                texts = new[]
                {
                    new TextsToChange { text = title, changeText = true, setTextTo = "NOT READY", changeTextColor = true, textColor = Color.red },
                    new TextsToChange { text = untouched, setTextTo = "changed", textColor = Color.red },
                },
                images = new[] { background },
                changeImageColor = true,
                imageColor = Color.green,
            },
            new ColorAndTextChangerInstance
            {
                texts = new TextsToChange[0],
                images = new[] { background },
                imageColor = Color.blue,
            },
        };

        // Preset 1 is applied after preset 0, yet the background must stay green, since preset 1
        // has its image change turned off.
        changer.ChangeTextAndColor(0);
        changer.ChangeTextAndColor(1);

        Assert.Equal("NOT READY", title.text);
        Assert.Equal(Color.red, title.color);
        Assert.Equal("keep", untouched.text);
        Assert.NotEqual(Color.red, untouched.color);
        Assert.Equal(Color.green, background.color);
    }

    [Fact]
    public void TextJiggleSkipsTheFirstChangeThenKicksByKindOfChange()
    {
        // ScaleJiggle gives the kick and AddScaleJiggleOnTextChange watches the text; one frame
        // lets both start.
        TextMeshProUGUI text = Make<TextMeshProUGUI>("Kills");
        text.text = "5";
        ScaleJiggle jiggle = text.gameObject.AddComponent<ScaleJiggle>();
        text.gameObject.AddComponent<AddScaleJiggleOnTextChange>();
        Frames(1);

        // The first change after start gives no kick, so the scale stays at exactly 1.
        text.text = "6";
        Frames(3);
        Assert.Equal(1f, text.transform.localScale.x);

        // A higher number (6 to 7) kicks the scale up. The 200 frames after it let it settle
        // before the next change.
        text.text = "7";
        Frames(3);
        float rise = text.transform.localScale.x - 1f;
        Frames(200);

        // A lower number (7 to 2) must kick by the same amount downward, checked to 4 places
        // below.
        text.text = "2";
        Frames(3);
        float fall = text.transform.localScale.x - 1f;
        Frames(200);

        // A text that is not a number gives a kick more than three times the numeric one.
        text.text = "WINNER";
        Frames(3);
        float word = text.transform.localScale.x - 1f;

        Assert.True(rise > 0f, "rise " + rise);
        Assert.Equal(-rise, fall, 4);
        Assert.True(word > 3f * rise, "word " + word);
    }

    // Equipables, featured store, coin packs.

    [Fact]
    public void EquipableDatabaseFindsItemsByIdAndType()
    {
        // Resources finds the database under the name EquipableDatabase. Parrots and MusicKits are
        // separate lists, each entry keyed by its itemID.
        DatabaseEntry parrot = Make<DatabaseEntry>("Parrot");
        parrot.itemID = "Parrot:Red";
        MusicKit funk = Make<MusicKit>("Funk");
        funk.itemID = "Music:Funk";
        EquipableDatabase database = ScriptableObject.CreateInstance<EquipableDatabase>();
        database.Parrots = new[] { parrot };
        database.MusicKits = new DatabaseEntry[] { funk };
        Resources.Register("EquipableDatabase", database);

        EquipableType type;
        // The out overload searches every list and reports which one held the item.
        Assert.Same(funk, EquipableDatabase.GetItem("Music:Funk", out type));
        Assert.Equal(EquipableType.Music, type);
        Assert.Same(parrot, EquipableDatabase.GetItem("Parrot:Red", EquipableType.Parrot));
        // The typed overload looks only in that type's list, so a parrot ID asked for as Music
        // gives null.
        Assert.Null(EquipableDatabase.GetItem("Parrot:Red", EquipableType.Music));
        // A type whose list was never set gives null, not an empty list.
        Assert.Null(EquipableDatabase.GetItemsOfType(EquipableType.KillParticle));
        // An unknown ID in the out overload throws Exception instead of returning null.
        Assert.Throws<Exception>(() => EquipableDatabase.GetItem("Parrot:Blue", out type));

        DatabaseEntry blue = Make<DatabaseEntry>("Blue");
        blue.itemID = "Parrot:Blue";
        // SetItems replaces the parrot list at run time, and the lookup sees the new entry at
        // once.
        EquipableDatabase.SetItems(EquipableType.Parrot, new[] { blue });
        Assert.Same(blue, EquipableDatabase.GetItem("Parrot:Blue", out type));
        Assert.Equal(EquipableType.Parrot, type);
    }

    [Fact]
    public void StoreDatabasesAreReadFromTheirResourcesAssets()
    {
        // Both catalogues are loaded by their resource names, one of which contains spaces. The
        // static properties hand back the very arrays the assets hold, as Assert.Same checks.
        FeaturedStoreDatabase featured = ScriptableObject.CreateInstance<FeaturedStoreDatabase>();
        featured.timedFeatureStoreSets = new[] { new TimedStoreFeatureSetPack { StoreSet = new[] { ScriptableObject.CreateInstance<ItemSet>() }, TimeStampUTC = "2024-01-01" } };
        Resources.Register("FeaturedStoreDatabase", featured);
        MoneyCoinPackCatalog catalog = ScriptableObject.CreateInstance<MoneyCoinPackCatalog>();
        catalog.moneyCoinPacks = new[] { new MoneyCoinPackCatalog.Pack { MoneyCoinAmount = 500, RealMoneyCost = 5, BonusMC = 50 } };
        Resources.Register("Money Coin Pack Catalog", catalog);

        Assert.Same(featured.timedFeatureStoreSets, FeaturedStoreDatabase.TimedFeaturedSets);
        Assert.Same(catalog.moneyCoinPacks, MoneyCoinPackCatalog.MoneyCoinPacks);
    }

    [Fact]
    public void FeaturedSetVisualPassesPointerEventsOnAndToleratesMissingOnes()
    {
        // OnMouseExitEvent is never assigned here, and OnMouseExitUI must still return without
        // error. The enter listener fires exactly once.
        FeaturedSetVisual visual = Make<FeaturedSetVisual>();
        int entered = 0;
        visual.OnMouseEnterEvent = new UnityEvent();
        visual.OnMouseEnterEvent.AddListener(() => entered++);

        visual.OnMouseEnterUI();
        visual.OnMouseExitUI();

        Assert.Equal(1, entered);
    }

    [Fact]
    public void MoneyCoinsIconShowsEitherAnAmountOrASprite()
    {
        MoneyCoinsIcon icon = Make<MoneyCoinsIcon>();
        icon.otherIcon = Add<Image>("Other", icon.transform);
        icon.MCIcon = Add<Image>("Coin", icon.transform);
        icon.MCText = Add<TextMeshProUGUI>("Amount", icon.transform);

        // Configure with an amount shows the coin image and the "N MC" text and hides the other
        // icon.
        icon.Configure(250);
        Assert.Equal("250 MC", icon.MCText.text);
        Assert.Equal(new[] { false, true, true }, new Behaviour[] { icon.otherIcon, icon.MCIcon, icon.MCText }.Select(b => b.enabled));

        Sprite parrot = NewSprite("parrot");
        // Configure with a sprite does the reverse and puts the sprite on the other icon.
        icon.Configure(parrot);
        Assert.Same(parrot, icon.otherIcon.sprite);
        Assert.Equal(new[] { true, false, false }, new Behaviour[] { icon.otherIcon, icon.MCIcon, icon.MCText }.Select(b => b.enabled));

        // The cast picks the Sprite overload for null; a null sprite leaves the other icon
        // disabled as well.
        icon.Configure((Sprite)null);
        Assert.False(icon.otherIcon.enabled);
    }

    // Catchphrase voices.

    [Fact]
    public void CatchphraseStringIsParsedIntoWordsVoiceAndPitch()
    {
        // The phrase string is split on '|': the first three parts are the words, the fourth is
        // the voice item ID and the fifth is the pitch, parsed here to 2.
        CatchPhraseBank.SetCatchphrase("BIG|SHINY|HAT|Voice:Bob|2");

        Assert.Equal(new[] { "BIG", "SHINY", "HAT" }, CatchPhraseBank.currentPhrases);
        Assert.Equal("Voice:Bob", CatchPhraseBank.currentVoiceID);
        Assert.Equal(2f, CatchPhraseBank.currentPitch);
    }

    [Fact]
    public void CatchphraseBankAndVoicesLookUpWordsAndVoices()
    {
        // Clip names follow Voice-Kind-Word. NewVoice files each clip under its third part, so
        // this clip is the word Hat.
        AudioClip hat = new AudioClip { name = "Bob-Noun-Hat" };
        CatchPhraseVoice bob = NewVoice("Voice:Bob", "Bob", hat);
        CatchPhraseVoice ryan = NewVoice("Voice:Ryan", "Ryan");
        CatchPhraseBank bank = RegisterBank(bob, ryan);
        bank.DefaultFreeVoices = new[] { ryan };

        Assert.Same(bob, bank.GetVoiceFromItemID("Voice:Bob"));
        // An unknown voice ID gives null.
        Assert.Null(bank.GetVoiceFromItemID("Voice:Nobody"));
        // GetDefaultFreeVoices gives item IDs, not voice objects.
        Assert.Equal(new[] { "Voice:Ryan" }, CatchPhraseBank.GetDefaultFreeVoices());
        Assert.Same(hat, bob.GetClipFromWord("Hat"));
        // Any word without a clip, including the empty string, falls back to the bank's blank
        // clip.
        Assert.Same(bank.blank, bob.GetClipFromWord("Shoe"));
        Assert.Same(bank.blank, bob.GetClipFromWord(""));
        Assert.Equal("Hat", CatchPhraseVoice.GetWordFromFileName(hat.name));
        // A name with no dashes, such as Blank, gives null rather than a word.
        Assert.Null(CatchPhraseVoice.GetWordFromFileName(bank.blank.name));
        // Plurulize upper-cases the word and adds S only when it does not already end in s: Hat
        // gives HATS and shoes gives SHOES.
        Assert.Equal("HATS", CatchPhraseVoice.Plurulize("Hat"));
        Assert.Equal("SHOES", CatchPhraseVoice.Plurulize("shoes"));
    }

    [Fact]
    public void VoiceDropdownListsTheBanksVoicesInOrder()
    {
        // The selector fills the dropdown on its first frame from the registered bank. It keeps
        // the bank's voice order and shows each DisplayName.
        RegisterBank(NewVoice("Voice:Bob", "Bob"), NewVoice("Voice:Ryan", "Ryan"));
        GameObject dropdownObject = new GameObject("VoiceDropdown");
        TMP_Dropdown dropdown = dropdownObject.AddComponent<TMP_Dropdown>();
        dropdownObject.AddComponent<CatchphraseVoiceDropdownUISelector>();

        Frames(1);

        Assert.Equal(new[] { "Bob", "Ryan" }, dropdown.options.Select(o => o.text));
    }

    // Battle-pass pieces.

    [Fact]
    public void BattlepassLevelCellShowsLevelReachAndProgress()
    {
        BattlepassLevelUI cell = Make<BattlepassLevelUI>();
        cell.unlockedOutline = new GameObject("Outline");
        cell.m_lvlText = Add<TextMeshProUGUI>("Level", cell.transform);
        cell.xpBarProgressFilImage = Add<Image>("Fill", cell.transform);

        // Level 7 shows "LVL 7", 0.25 becomes the bar's fill, and with the last argument false the
        // outline stays hidden.
        cell.Init(7, 0.25f, false);
        Assert.False(cell.unlockedOutline.activeSelf);
        Assert.Equal("LVL 7", cell.m_lvlText.text);
        Assert.Equal(0.25f, cell.xpBarProgressFilImage.fillAmount);

        // Only the last argument turns the unlocked outline on.
        cell.Init(8, 1f, true);
        Assert.True(cell.unlockedOutline.activeSelf);
    }

    [Fact]
    public void MusicPreviewPlaysAtTheListenerAndReleasesWhenHidden()
    {
        // The preview starts hidden. Setup is expected to show it and start the kit's FMOD event
        // at the listener, here (3,4,5).
        BattlepassMusicPreview preview = Make<BattlepassMusicPreview>("MusicPreview");
        preview.gameObject.SetActive(false);
        preview.listenerTransform = new GameObject("Listener").transform;
        preview.listenerTransform.position = new Vector3(3f, 4f, 5f);
        MusicKit kit = Make<MusicKit>("Kit");
        kit.soundEvent = "event:/Music/Funk";

        preview.Setup(kit);
        Frames(1);

        // soundInstance is private and read by reflection. An EventInstance is a struct, so this
        // copy still refers to the same playing event.
        EventInstance sound = GetField<EventInstance>(preview, "soundInstance");
        PLAYBACK_STATE state;
        sound.getPlaybackState(out state);
        FMOD.ATTRIBUTES_3D attributes;
        sound.get3DAttributes(out attributes);
        Assert.True(preview.gameObject.activeSelf);
        Assert.Equal(PLAYBACK_STATE.PLAYING, state);
        Assert.Equal(3f, attributes.position.x);
        Assert.Equal(5f, attributes.position.z);

        // Hiding the preview must release the event, after which isValid reports false.
        preview.gameObject.SetActive(false);
        Assert.False(sound.isValid());
    }

    [Fact]
    public void VoicePreviewShowsTheVoiceAndPlaysOneOfItsWords()
    {
        // The preview starts hidden and Setup shows it.
        BattlepassVoicePreview preview = Make<BattlepassVoicePreview>("VoicePreview");
        preview.gameObject.SetActive(false);
        preview.icon = Add<Image>("Icon", preview.transform);
        preview.wordsCount = Add<TextMeshProUGUI>("Words", preview.transform);
        preview.audioSource = Add<AudioSource>("Audio", preview.transform);
        AudioClip hat = new AudioClip { name = "Bob-Noun-Hat" };
        AudioClip big = new AudioClip { name = "Bob-Adjective-Big" };
        CatchPhraseVoice voice = NewVoice("Voice:Bob", "Bob", hat, big);
        voice.Icon = NewSprite("bob");

        // Two word clips give "WORDS: 2". PlayRandom picks one of them, so the test only checks
        // that the clip is one of the two.
        preview.Setup(voice);
        preview.PlayRandom();

        Assert.True(preview.gameObject.activeSelf);
        Assert.Same(voice.Icon, preview.icon.sprite);
        Assert.Equal("WORDS: 2", preview.wordsCount.text);
        Assert.Contains(preview.audioSource.clip, new[] { hat, big });
    }

    [Fact]
    public void BoughtPopupRunsItsCallbackOnceOnOkAndHides()
    {
        BattlepassBoughtPopup popup = Make<BattlepassBoughtPopup>("BoughtPopup");
        popup.gameObject.SetActive(false);
        int closed = 0;

        // Show stores the callback and shows the popup; Ok hides it and calls the callback once.
        popup.Show(() => closed++);
        Assert.True(popup.gameObject.activeSelf);
        popup.Ok();
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(1, closed);

        // A null callback must be accepted too: Ok still hides the popup without failing.
        popup.Show(null);
        popup.Ok();
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void BattlepassXpLevelsUpOnlyPastEachLevelsCostAndAtMostTenTimes()
    {
        // Each level's XP cost is read from GetXPNeededToLevel and rounded up, so the sum is
        // always enough to pass levels 0 and 1.
        BattlepassInstanceStats stats = new BattlepassInstanceStats("Season1");
        uint first = (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(0, "Season1"));
        uint second = (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(1, "Season1"));

        // The costs of both levels plus 10 give level 2 with 10 xp left over.
        stats.AddXP(first + second + 10);
        Assert.Equal(2u, stats.level);
        Assert.Equal(10u, stats.xp);

        // A huge amount still raises only ten more levels in one call, from 2 to 12.
        stats.AddXP(10000000);
        Assert.Equal(12u, stats.level);
    }

    [Fact]
    public void BattlepassStatsGiveTheStoredPassOrAnUnstoredFreshOne()
    {
        // GetPass for a stored pass returns the same object on each call, so the 5000 xp added
        // here shows as level 1 on the later call.
        BattlepassStats stats = new BattlepassStats("Season1");
        stats.GetPass("Season1").AddXP(5000);

        // An unknown name gives a fresh level 0 pass carrying that name, but HasPass stays false,
        // so that pass is not stored.
        BattlepassInstanceStats unknown = stats.GetPass("Season2");

        Assert.Equal(1u, stats.GetPass("Season1").level);
        Assert.Equal("Season2", unknown.passName);
        Assert.Equal(0u, unknown.level);
        Assert.False(stats.HasPass("Season2"));
    }

    // Store rows and previews, gear and leaderboard rows.

    [Fact]
    public void StorePopupRowShowsItsItemThenLoadingThenBought()
    {
        StorePopupItem row = Make<StorePopupItem>("Row");
        row.nameText = Add<TextMeshProUGUI>("Name", row.transform);
        row.costText = Add<TextMeshProUGUI>("Cost", row.transform);
        row.loadingBG = Add<Image>("Loading", row.transform);
        row.spinningImage = Add<Image>("Spinner", row.transform);
        row.boughtImage = Add<Image>("Bought", row.transform);
        row.icon = Add<Image>("Icon", row.transform);

        // With a sprite, the icon shows and the cost text is hidden, though its text is still set
        // to "300 MC".
        row.Setup("Cowboy Hat", NewSprite("hat"), 300, false);
        Assert.Equal("Cowboy Hat", row.nameText.text);
        Assert.Equal("300 MC", row.costText.text);
        Assert.False(row.costText.enabled);
        Assert.True(row.icon.enabled);
        // Without a sprite the cost shows and the icon is hidden. The fourth argument is left at
        // its default here.
        row.Setup("Bundle", null, 900);
        Assert.True(row.costText.enabled);
        Assert.False(row.icon.enabled);

        // SetLoading shows the background and spinner but not the bought mark.
        row.SetLoading();
        Assert.Equal(new[] { true, true, false }, new[] { row.loadingBG, row.spinningImage, row.boughtImage }.Select(i => i.enabled));
        // The spinner turns 40 degrees about z over 10 frames.
        Frames(10);
        Assert.Equal(40f, row.spinningImage.rectTransform.localEulerAngles.z, 2);
        // SetPurchased swaps the spinner for the bought mark and keeps the background.
        row.SetPurchased();
        Assert.Equal(new[] { true, false, true }, new[] { row.loadingBG, row.spinningImage, row.boughtImage }.Select(i => i.enabled));
    }

    [Fact]
    public void ThriftShopPreviewFramesTheGearTypeAndSpins()
    {
        ThriftShopCharacter shop = Make<ThriftShopCharacter>("Shop");
        shop.cameraTransform = new GameObject("ShopCamera").transform;
        shop.rotationTransform = new GameObject("Turntable").transform;
        // There are two poses for HEAD. The check against (0,1.6,1) shows that the first matching
        // pose in the array is the one used.
        shop.CamPoses = new[]
        {
            new ThriftShopCharacter.ShopCameraPos { gearType = Gear.GearType.HEAD, LocalPos = new Vector3(0f, 1.6f, 1f) },
            new ThriftShopCharacter.ShopCameraPos { gearType = Gear.GearType.TORSO, LocalPos = new Vector3(0f, 1.1f, 1.5f) },
            new ThriftShopCharacter.ShopCameraPos { gearType = Gear.GearType.HEAD, LocalPos = new Vector3(9f, 9f, 9f) },
        };
        Gear hat = MakeGear("Hat", null);
        hat.previewOffset = new Vector3(0f, -0.2f, 0f);
        hat.previewScale = new Vector3(1.5f, 1.5f, 1.5f);

        // Setup with gear puts the camera at the type's pose and copies the gear's previewOffset
        // and previewScale onto the turntable.
        shop.Setup(Gear.GearType.HEAD, hat);
        Assert.Equal(new Vector3(0f, 1.6f, 1f), shop.cameraTransform.localPosition);
        Assert.Equal(hat.previewOffset, shop.rotationTransform.localPosition);
        Assert.Equal(hat.previewScale, shop.rotationTransform.localScale);

        // FEET has no pose, so the camera stays where the last HEAD pose put it. Without gear the
        // turntable goes back to zero offset and unit scale.
        shop.Setup(Gear.GearType.FEET);
        Assert.Equal(new Vector3(0f, 1.6f, 1f), shop.cameraTransform.localPosition);
        Assert.Equal(Vector3.zero, shop.rotationTransform.localPosition);
        Assert.Equal(Vector3.one, shop.rotationTransform.localScale);

        // The turntable spins 60 degrees about y over 25 frames.
        Frames(25);
        Assert.Equal(60f, shop.rotationTransform.localEulerAngles.y, 2);
    }

    [Fact]
    public void GearSwapsItsColourOnEveryRendererAndRestoresTheDefault()
    {
        // Materials with a null shader are enough to tell the materials apart by identity.
        Material standard = new Material((Shader)null) { name = "Standard" };
        Material red = new Material((Shader)null) { name = "Red" };
        Gear gear = MakeGear("Jacket", standard);
        GameObject sleeve = new GameObject("Sleeve");
        sleeve.AddComponent<MeshRenderer>().sharedMaterials = new[] { standard };
        // AddObject brings the sleeve under the gear, so material and visibility calls reach it
        // too.
        gear.AddObject(sleeve);

        // SetSharedMaterial records colour index 4 and swaps the material on every renderer,
        // including the added sleeve.
        gear.SetSharedMaterial(red, 4);
        Assert.Equal(4, gear.ColorIndex);
        Assert.Same(red, gear.GetComponentInChildren<Renderer>().sharedMaterials[0]);
        Assert.Same(red, sleeve.GetComponent<Renderer>().sharedMaterials[0]);

        // SetDefaultMaterial puts back the material each renderer had and sets ColorIndex to -1.
        gear.SetDefaultMaterial();
        Assert.Equal(-1, gear.ColorIndex);
        Assert.Same(standard, sleeve.GetComponent<Renderer>().sharedMaterials[0]);

        // SetObjectsActive(false) hides both the gear and the added object.
        gear.SetObjectsActive(false);
        Assert.False(sleeve.activeSelf);
        Assert.False(gear.gameObject.activeSelf);
        // Remove destroys both. Unity destroys objects at the end of the frame, so the == null
        // checks come after one frame.
        gear.Remove();
        Frames(1);
        Assert.True(gear == null);
        Assert.True(sleeve == null);
    }

    [Fact]
    public void LeaderboardRowEscapesTheNameAndTintsOnlyTheLocalPlayer()
    {
        LeaderboardUICell mine = MakeLeaderboardCell("Mine");
        LeaderboardUICell theirs = MakeLeaderboardCell("Theirs");

        // The arguments are the name, the value, the placement and whether the row is local. The
        // name is wrapped in noparse, so rich-text tags in a player name show as plain text.
        mine.Configure("<b>me</b>", 42, 1, true);
        theirs.Configure("you", 7, 2, false);

        Assert.Equal("<noparse><b>me</b></noparse>", mine.nameText.text);
        Assert.Equal(new[] { "1", "42" }, new[] { mine.placementText.text, mine.valueText.text });
        // Only the local row's three texts take localPlayerColor; the other row keeps its colours.
        Assert.All(new[] { mine.placementText, mine.nameText, mine.valueText }, t => Assert.Equal(Color.magenta, t.color));
        Assert.All(new[] { theirs.placementText, theirs.nameText, theirs.valueText }, t => Assert.NotEqual(Color.magenta, t.color));
    }

    // Leaving and HUD labels.

    [Fact]
    public void QuitButtonEndsTheGame()
    {
        QuitGame quit = Make<QuitGame>("QuitButton");
        // The Button is added here and wired to Quit, so clicking by object name runs it.
        quit.gameObject.AddComponent<Button>().onClick.AddListener(quit.Quit);

        Program.Click("QuitButton");

        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SetTextAndPlayAnimationUsesThePresetOfTheCalledSlot()
    {
        SetTextAndPlayAnimation helper = Make<SetTextAndPlayAnimation>("Banner");
        Animator animator = Add<Animator>("Anim", helper.transform);
        TextMeshProUGUI text = Add<TextMeshProUGUI>("Text", helper.transform);
        helper.anim1 = new String2 { string1 = "READY", string2 = "Pop" };
        helper.anim3 = new String2 { string1 = "FIGHT", string2 = "Slam" };

        // Anim3 reads anim3, not anim1: string1 goes to the child text, and string2 names the
        // animator state that is expected to play.
        helper.Anim3();

        Assert.Equal("FIGHT", text.text);
        Assert.Equal("Slam", PlayedState(animator));
    }

    // Camera shake and screen effects.

    [Fact]
    public void WobbleShakeFallsOffWithDistanceAndSettlesBack()
    {
        // The wobble and its camera sit at the origin, so the positions passed below are also
        // their distances from it.
        Transform rig = new GameObject("Rig").transform;
        WobbleShake wobble = Add<WobbleShake>("Wobble", rig);
        wobble.movementMultiplier = 1f;
        Add<Camera>("Camera", wobble.transform);
        Frames(1);

        // At 500 away the shake is out of range and adds no velocity.
        wobble.AddShake(new Vector3(0f, 1f, 0f), 0.9f, new Vector3(0f, 0f, 500f));
        Assert.Equal(Vector3.zero, wobble.velocity);
        // At 10 away the kick is scaled by (27.5 - 10) / 27.5 = 0.636. For a y direction it is
        // expected on velocity.x with its sign flipped.
        wobble.AddShake(new Vector3(0f, 1f, 0f), 0.9f, new Vector3(10f, 0f, 0f));
        Assert.Equal(-(27.5f - 10f) / 27.5f, wobble.velocity.x, 4);
        // friction takes the shake's 0.9.
        Assert.Equal(0.9f, wobble.friction);
        // At distance 0 the full kick of 1 lands on velocity.y for an x direction. The lower 0.8
        // of this shake does not replace the 0.9 friction already set.
        wobble.AddShake(new Vector3(1f, 0f, 0f), 0.8f, Vector3.zero);
        Assert.Equal(1f, wobble.velocity.y, 4);
        Assert.Equal(0.9f, wobble.friction);

        // One frame later the camera has turned more than a degree; 300 frames later it is back
        // within half a degree of forward.
        Frames(1);
        Assert.True(Vector3.Angle(wobble.transform.forward, Vector3.forward) > 1f);
        Frames(300);
        Assert.True(Vector3.Angle(wobble.transform.forward, Vector3.forward) < 0.5f);
    }

    [Fact]
    public void ScreenBorderEffectRunsTheChosenEffectsStartThenEnd()
    {
        ScreenBorderEffect border = Make<ScreenBorderEffect>();
        List<string> calls = new List<string>();
        // Two effects, each with its own start and end events.
        border.borderEffects = Enumerable.Range(0, 2).Select(i => new ScreenBorderEffectInstance { startEvent = new UnityEvent(), endEvent = new UnityEvent() }).ToArray();
        for (int i = 0; i < 2; i++)
        {
            // index is copied each pass so that each listener keeps its own number rather than the
            // loop's final value.
            int index = i;
            border.borderEffects[i].startEvent.AddListener(() => calls.Add("start" + index));
            border.borderEffects[i].endEvent.AddListener(() => calls.Add("end" + index));
        }

        // Only effect 1 runs. Its start fires at once, and its end comes between frame 20 and
        // frame 30 for a duration of 0.5.
        border.PlayEffect(1, 0.5f);
        Assert.Equal(new[] { "start1" }, calls);
        Frames(20);
        Assert.Equal(new[] { "start1" }, calls);
        Frames(10);
        Assert.Equal(new[] { "start1", "end1" }, calls);
    }

    // Server debug camera and the map view.

    [Fact]
    public void ServerCameraPansFasterWhenZoomedOutOrSprintingAndZoomsWithKeys()
    {
        Camera camera = Make<Camera>("ServerCam");
        // Orthographic size 100 is the starting zoom; the pan speed is checked at this size and
        // after zooming out.
        camera.orthographicSize = 100f;
        camera.gameObject.AddComponent<ServerCameraMovement>();
        Frames(1);

        // 50 frames of W, then 50 more with LeftShift held, bring the camera to z 30.
        Program.Execute("key W down");
        Frames(50);
        Program.Execute("key LeftShift down");
        Frames(50);
        Program.Execute("key W up");
        Program.Execute("key LeftShift up");
        Assert.Equal(30f, camera.transform.position.z, 1);

        // One press of L grows the size by 10, to 110. The D pan that follows covers 12.1 in 50
        // frames at that size.
        Program.Execute("key L down");
        Frames(1);
        Program.Execute("key L up");
        Program.Execute("key D down");
        Frames(50);
        Program.Execute("key D up");
        Assert.Equal(110f, camera.orthographicSize);
        Assert.Equal(12.1f, camera.transform.position.x, 1);
    }

    [Fact]
    public void MarkerCopyMirrorsTheMarkerAtTheEdgeWhileItIsShown()
    {
        TextMeshProUGUI marker = Make<TextMeshProUGUI>("Marker");
        // The marker sits at x 120 with text A in yellow.
        marker.transform.localPosition = new Vector3(120f, 0f, 0f);
        marker.text = "A";
        marker.color = Color.yellow;
        MarkerCopy copy = Make<MarkerCopy>("MarkerCopy");
        copy.marker = marker.transform;
        copy.offset = 5f;
        TextMeshProUGUI copyText = Add<TextMeshProUGUI>("Label", copy.transform);
        copyText.gameObject.SetActive(false);

        // After a frame the copy's x is the marker's x plus offset 5: 120 + 5 = 125. Its label is
        // switched on and copies the marker's text and colour.
        Frames(1);
        Assert.Equal(new Vector3(125f, 48f, 0f), copy.transform.localPosition);
        Assert.True(copyText.gameObject.activeSelf);
        Assert.Equal("A", copyText.text);
        Assert.Equal(Color.yellow, copyText.color);

        // Hiding the marker hides the label.
        marker.gameObject.SetActive(false);
        Frames(1);
        Assert.False(copyText.gameObject.activeSelf);

        // When the marker is shown again, the label picks up its new text.
        marker.text = "B";
        marker.gameObject.SetActive(true);
        Frames(1);
        Assert.Equal("B", copyText.text);
    }

    [Fact]
    public void MapZoomsWithTheWheelAndPansOnlyWithinTheZoomedBounds()
    {
        MapControl control = Make<MapControl>("MapControl");
        // xScale 100 and yScale 50 set the pan limits per axis. Move, the map's child, is what
        // pans.
        control.xScale = 100f;
        control.yScale = 50f;
        Transform map = new GameObject("Map").transform;
        map.SetParent(control.transform, false);
        Transform mover = new GameObject("Move").transform;
        mover.SetParent(map, false);
        Frames(1);

        // At zoom 1 a 40-frame drag moves nothing.
        Program.Execute("button 0 down");
        Drag(0, 40);
        Assert.Equal(Vector3.zero, mover.localPosition);

        // A scroll of 100 zooms the map to 20 over 150 frames.
        Input.AddScroll(new Vector2(0f, 100f));
        Frames(150);
        Assert.Equal(20f, map.localScale.x, 1);

        // The drag continues from step 40. The mover stops at sqrt(19) * 100 on x and sqrt(19) *
        // 50 on y, so each axis has its own limit scaled by xScale or yScale.
        Drag(40, 40);
        Program.Execute("button 0 up");
        Assert.Equal(Mathf.Sqrt(19f) * 100f, mover.localPosition.x, 1);
        Assert.Equal(Mathf.Sqrt(19f) * 50f, mover.localPosition.y, 1);

        // With the map hidden, scrolling back does nothing and the scale stays at 20.
        map.gameObject.SetActive(false);
        Input.AddScroll(new Vector2(0f, -100f));
        Frames(100);
        Assert.Equal(20f, map.localScale.x, 1);
    }

    // The message box, menu doors, gravestone and options.

    [Fact]
    public void MessageBoxShowsQueuedMessagesOneAtATimeAndRunsEachCloseAction()
    {
        StartMenu();
        UIMessageBox box = GlobalCanvasSingleton.Instance.UIMessageBox;
        TextMeshProUGUI text = GetField<TextMeshProUGUI>(box, "m_MessageText");
        GameObject holder = GetField<GameObject>(box, "m_Holder");
        List<string> closed = new List<string>();

        // Queued messages show one at a time: the second waits until the first is closed.
        box.QueueMessage("Kicked", () => closed.Add("Kicked"));
        box.QueueMessage("Servers busy");
        Assert.Equal("Kicked", text.text);
        Program.Execute("click m_CloseButton");
        Assert.Equal("Servers busy", text.text);
        Assert.True(holder.activeSelf);
        // After the last close the holder hides. Each close runs only its own action, and the
        // second message had none, so only Kicked is recorded.
        Program.Execute("click m_CloseButton");

        Assert.False(holder.activeSelf);
        Assert.Equal(new[] { "Kicked" }, closed);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MenuAfterADeathStartsBehindClosedDoorsThatOpenAfterTheDelay()
    {
        // The intro is disabled, and a UI InputEvent with EnableUIAfterTime sits under it.
        Make<CursorManager>();
        MenuCamSequence intro = Make<MenuCamSequence>("Intro");
        intro.enabled = false;
        Add<InputEvent>("UI", intro.transform).gameObject.AddComponent<EnableUIAfterTime>();
        MainMenuLockedOut doors = Make<MainMenuLockedOut>("Doors");
        doors.m_introEffect = intro;
        // The death doors sit under an inactive parent so they stay a template, with their scale
        // lerp turned off.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        doors.m_prefWinDoors = new GameObject("Win Doors");
        doors.m_prefDeathDoors = new GameObject("Death Doors", typeof(RectTransform), typeof(PhysicsLerpToLocalScale));
        doors.m_prefDeathDoors.GetComponent<PhysicsLerpToLocalScale>().enabled = false;
        doors.m_prefDeathDoors.transform.SetParent(prefabs.transform);
        // This static flag asks the menu to start with the death doors closed.
        LockedOutScreen.m_startMenuWithClosedDeathDoors = true;

        // After one frame the cursor is hidden, the flag has been reset to false, introCounter is
        // 2 and the spawned doors' lerp is still off.
        Frames(1);
        PhysicsLerpToLocalScale opening = doors.GetComponentInChildren<PhysicsLerpToLocalScale>(true);
        Assert.False(Cursor.visible);
        Assert.False(LockedOutScreen.m_startMenuWithClosedDeathDoors);
        Assert.Equal(2f, intro.introCounter);
        Assert.False(opening.enabled);

        // By 105 frames the doors have started opening and the cursor is shown again.
        Frames(105);
        Assert.True(opening.enabled);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void GravestoneTextIsKeptFromItsFieldAndRestoredNextTime()
    {
        // The stone's text is read from the PlayerPrefs key GraveStoneText, and its name line
        // shows the Steam persona name.
        PlayerPrefs.SetString("GraveStoneText", "Here lies a noob");
        StartMenu();
        Program.Execute("wait 10");
        MenuGraveStoneHandler stone = Object.FindObjectOfType<MenuGraveStoneHandler>();
        Assert.Equal("Here lies a noob", stone.inputField.text);
        Assert.Equal(Steamworks.SteamFriends.GetPersonaName(), stone.nameText.text);

        // Typing into the field updates PhotonServerConnector.GraveStoneText straight away.
        stone.inputField.text = "";
        Program.Execute("click inputField");
        Program.Execute("type gg");
        Assert.Equal("gg", PhotonServerConnector.GraveStoneText);
        // After a reload the field shows "gg", so the typed text outlives the scene.
        SceneManager.LoadScene(0);
        Program.Execute("wait 2");
        Assert.Equal("gg", Object.FindObjectOfType<MenuGraveStoneHandler>().inputField.text);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void OptionsStepThroughTheirValuesAndApplyTheChosenScreen()
    {
        StartMenu();
        Program.Execute("wait 1");
        Program.Execute("click OptionsTab");
        Program.Execute("wait 1");
        Transform page = MenuCamSequence.instance.transform.Find("MainMenuCam/UICAM/Canvas/Options");
        // The resolution button starts at 1920x1080, and the Display option is hidden.
        Assert.Equal("1920x1080", page.Find("Resolution").GetComponent<OptionsButton>().valueText.text);
        Assert.False(page.Find("Display").gameObject.activeSelf);

        // Two Resolution clicks step to 1600x900, Screen switches to WINDOWED, and Apply sets the
        // screen to match.
        Program.Execute("click Resolution");
        Program.Execute("click Resolution");
        Program.Execute("click Screen");
        Program.Execute("click Apply");

        Assert.Equal("1600x900", page.Find("Resolution").GetComponent<OptionsButton>().valueText.text);
        Assert.Equal("WINDOWED", page.Find("Screen").GetComponent<OptionsButton>().valueText.text);
        Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
        Assert.False(Screen.fullScreen);
        // Apply also writes UnitySelectMonitor as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("UnitySelectMonitor", -1));
        // The screen is set back to 1920x1080 full screen so later tests start from the same
        // screen.
        Screen.SetResolution(1920, 1080, true, 60);
        ProgramTests.LeaveRun();
    }

    // The Steam party: invites both ways, the party's slots with name, ready and outfit, a member's start request, leaving.

    [Fact]
    public void AFriendsInviteAndTheirJoinFillAPartySlotWithNameReadyAndOutfitAndTheirStartRequestFindsTheMatch()
    {
        // The menu is connected. The gear database holds one head item at index 0, so the friend's
        // GearKey can be turned into a hat.
        ProgramTests.MenuConnected();
        GameObject hat = new GameObject("CLOTHING_HAT_01", typeof(MeshRenderer));
        hat.SetActive(false);
        hat.AddComponent<Gear>().GearT = Gear.GearType.HEAD;
        SetField(GearDatabase.Instance, "m_items", new Dictionary<int, GearDataEntry> { { 0, new GearDataEntry(hat, 0) } });
        PlayerVisibility party = GetField<PlayerVisibility>(PhotonServerConnector.Instance, "m_VisiblePlayers");
        GameObject leave = GetField<Button>(PhotonServerConnector.Instance, "m_LeaveGroupButton").gameObject;

        // An invite from Friend whose lobby has a region and this app's version shows a
        // notification, and yes accepts it.
        Program.Execute("friend Friend invite");
        Program.Execute("friend Friend lobbydata RegionKey EU");
        Program.Execute("friend Friend lobbydata TabgVersionKey " + PhotonLoadBalancingClient.APP_VERSION);
        Program.Execute("wait 2");
        Assert.Equal("Invite from: Friend", NotificationHandler.Instance.messageText.text);
        Program.Execute("click yesButton");
        // PhotonKey and GearKey fill slot 1 with the friend's name and head gear. The ready ball
        // stays off until ReadyKey arrives.
        Program.Execute("friend Friend data PhotonKey PHOTON-FRIEND");
        Program.Execute("friend Friend data GearKey 0,-1");
        Program.Execute("wait 3");
        Assert.Equal(new[] { "", "Friend", "", "" }, party.playerNames.Select(n => n.text ?? ""));
        Assert.False(party.playerBalls[1].activeSelf);
        Assert.NotNull(party.players[1].GetComponent<CharacterGearHandler>().GetGearInstance(Gear.GearType.HEAD));
        // ReadyKey 1 shows the ready ball, and the leave button shows while in a party.
        Program.Execute("friend Friend data ReadyKey 1");
        Program.Execute("wait 2");
        Assert.True(party.playerBalls[1].activeSelf);
        Assert.True(leave.activeSelf);

        // Leaving clears slot 1 and hides the leave button.
        Program.Execute("click m_LeaveGroupButton");
        Program.Execute("wait 3");
        Assert.Equal("", party.playerNames[1].text);
        Assert.False(leave.activeSelf);
        // On the party tab, clicking a friend's cell sends an invite, which the log reports.
        Program.Execute("click PartyTab");
        Assert.Contains("Sent invite to friend: 76561198000000002 SUCCESS!", Logged(() => Program.Execute("click m_CellPrefab(Clone)")));
        // When the friend joins this lobby ready, the start button becomes interactive.
        Program.Execute("friend Friend join");
        Program.Execute("friend Friend data PhotonKey PHOTON-FRIEND");
        Program.Execute("friend Friend data ReadyKey 1");
        Program.Execute("wait 3");
        Assert.Equal("Friend", party.playerNames[1].text);
        Assert.True(GetField<Button>(PhotonServerConnector.Instance, "m_StartButton").interactable);

        // A member's message 1 carrying the Bomb mode byte acts as the start request; within 30
        // the TABG_CS scene is active.
        Program.Execute("friend Friend message 1 " + (byte)GameMode.Bomb);
        Program.Execute("wait 30");
        Assert.Equal("TABG_CS", SceneManager.GetActiveScene().name);
        ProgramTests.LeaveRun();
    }

    // In-match menus, leaving and the result screen.

    [Fact]
    public void EscapeInAMatchOpensTheEscapeMenuWithWobblingButtonsAndClosesIt()
    {
        // The menu is built inactive so its transitions are set up before they wake. Game is the
        // main state, and the Escape state shows Escape Menu.
        GameObject menu = new GameObject("In-Game Menu");
        menu.SetActive(false);
        menu.AddComponent<MenuTransitions>().mainState = MenuState.TABGMenuState.Game;
        menu.AddComponent<InGameMenuTransitions>();
        GenericTransistion escape = menu.AddComponent<GenericTransistion>();
        escape.menuState = MenuState.TABGMenuState.Escape;
        escape.obj = new GameObject("Escape Menu");
        Add<Button>("Resume", escape.obj.transform).gameObject.AddComponent<HoverEvent_WobbleButton>();
        menu.SetActive(true);
        Frames(1);
        Assert.False(escape.obj.activeSelf);

        // Escape opens the escape menu.
        Press(KeyCode.Escape);
        Assert.True(escape.obj.activeSelf);
        GameObject resume = escape.obj.transform.GetChild(0).gameObject;
        // A pointer-enter grows the wobble button to 1.1 over 60 frames.
        ExecuteEvents.Execute(resume, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Frames(60);
        Assert.Equal(1.1f, resume.transform.localScale.x, 2);
        // Clicking it starts its shrink back, under 1.09 one frame later.
        Program.Click("Resume");
        Frames(1);
        Assert.True(resume.transform.localScale.x < 1.09f);

        // Escape again closes the menu and returns to the Game state.
        Press(KeyCode.Escape);
        Assert.False(escape.obj.activeSelf);
        Assert.Equal(MenuState.TABGMenuState.Game, MenuState.CurrentMenuState);
    }

    [Fact]
    public void QuitButtonOutsideANetworkMatchLoadsTheMainMenu()
    {
        // The build scenes come from Program.Scenes, and the loader is a delegate bound by
        // reflection to Program's private static BuildScene, which takes a scene index.
        SceneManager.SetBuildScenes(Program.Scenes.Select(s => s.Key), (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), typeof(Program).GetMethod("BuildScene", BindingFlags.NonPublic | BindingFlags.Static)));
        OfflineMatchRoots();

        // Outside a network match, GoToMenuScene loads MainMenu within one frame.
        Make<QuitButton>().GoToMenuScene();
        Frames(1);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ComingBackWithAResultOpensTheResultScreenWithItsGroupedTimeline()
    {
        Resources.Register("LootDatabase", ScriptableObject.CreateInstance<LootDatabase>());
        // Reset, then start a match of 12 players.
        ResultsStats.Reset();
        ResultsStats.GameStarted(12);
        foreach (float since in new[] { 60f, 15f, 45f })
        {
            // Each pass moves timeStarted earlier by since, so the events fall 60, 75 and 120
            // seconds into the match: two kills, then the death.
            ResultsStats.timeStarted -= since;
            ResultsStats.KillInformation other = new ResultsStats.KillInformation(since.ToString(), "7656", new int[0], 0);
            if (since == 45f)
            {
                ResultsStats.AddDeath(other);
            }
            else
            {
                ResultsStats.AddKill(other);
            }
        }
        // GameEnded(3) gives placement 3, shown below as #3/12.
        ResultsStats.GameEnded(3);
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // The timeline marker template sits under the inactive Prefabs, with a colour and a sprite
        // for each event type.
        ResultsScreenTimelineEventUI marker = new GameObject("Event", typeof(RectTransform)).AddComponent<ResultsScreenTimelineEventUI>();
        marker.transform.SetParent(prefabs.transform);
        marker.iconPrefab = Add<Image>("Icon", prefabs.transform).gameObject.AddComponent<ReslutScreenTimelineEventIconUI>().gameObject;
        marker.iconParent = marker.transform;
        marker.Images = new[] { marker.gameObject.AddComponent<Image>() };
        marker.EventColor = new Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Color> { { ReslutsScreenTimeline.TimelineEvent.EventType.Kill, Color.green }, { ReslutsScreenTimeline.TimelineEvent.EventType.Death, Color.red } };
        marker.EventSprite = marker.EventColor.ToDictionary(e => e.Key, e => NewSprite(e.Key.ToString()));
        // The result screen is built inactive, and the events bar is 800 wide.
        GameObject results = new GameObject("Results");
        results.SetActive(false);
        ResultScreen screen = results.AddComponent<ResultScreen>();
        screen.m_header = Add<TextMeshProUGUI>("Header", results.transform);
        screen.m_teamPlacementText = Add<TextMeshProUGUI>("Placement", results.transform);
        screen.m_timeline = Add<ReslutsScreenTimeline>("Timeline", results.transform);
        screen.m_timeline.eventsParent = (RectTransform)new GameObject("Events", typeof(RectTransform)).transform;
        screen.m_timeline.eventsParent.sizeDelta = new Vector2(800f, 20f);
        screen.m_timeline.eventPrefab = marker.gameObject;
        // The menu with a TransistionResultScreen pointing at results is built between BeginBuild
        // and EndBuild.
        Engine.BeginBuild();
        MenuCamSequence menu = Make<MenuCamSequence>("Menu");
        menu.logo = menu.background = menu.gameObject.AddComponent<MeshRenderer>();
        menu.logo.sharedMaterial = new Material((Shader)null);
        Filled(menu);
        Add<MenuTransitions>("Transitions", menu.transform).gameObject.AddComponent<TransistionResultScreen>().obj = results;
        Engine.EndBuild();

        Frames(1);

        // Showing the result uses it up: reslut goes back to None.
        Assert.Equal(ResultsStats.Result.None, ResultsStats.reslut);
        // A match ending in a death shows YOU DEAD, with placement #3 of 12.
        Assert.Equal(new[] { "YOU DEAD", "#3/12" }, new[] { screen.m_header.text, screen.m_teamPlacementText.text });
        ResultsScreenTimelineEventUI[] markers = screen.m_timeline.eventsParent.GetComponentsInChildren<ResultsScreenTimelineEventUI>();
        // Marker x is event time over match length, times the width: 60 / 120 * 800 = 400 and 120
        // / 120 * 800 = 800. The kill at 75 joins the marker at 60, giving two icons there and one
        // for the death.
        Assert.Equal(new[] { 400f, 800f }, markers.Select(m => m.GetComponent<RectTransform>().anchoredPosition.x));
        Assert.Equal(new[] { 2, 1 }, markers.Select(m => m.GetComponentsInChildren<ReslutScreenTimelineEventIconUI>().Length));
        Assert.Equal(Color.red, markers[1].GetComponentInChildren<Image>().color);
    }

    // The HUD.

    [Fact]
    public void HudFollowsTheLocalPlayersHealthAndDrawsOneEntryPerFilledWeaponSlot()
    {
        Transform screen = HudScreen();
        HealthBarHandler health = Add<HealthBarHandler>("Health", screen);
        // m_IsMainHealth marks this bar as the one tracking the local player.
        SetField(health, "m_IsMainHealth", true);
        Player player = LocalPlayer(screen.gameObject);
        // The bar is found in the instance that the player spawned, not in the prefab under
        // Prefabs.
        HealthBarHandler hp = InventoryUI.instance.GetComponentInChildren<HealthBarHandler>();
        Frames(60);
        Assert.Equal(1f, hp.bar.fillAmount, 2);

        // AssignNewHealth(60) shows "60 / 100". After 60 frames the fill is near 0.6, checked to 1
        // decimal place.
        player.m_playerDeath.AssignNewHealth(60f, true);
        Frames(60);
        Assert.Equal("60 / 100", hp.healthText.text);
        Assert.Equal(0.6f, hp.bar.fillAmount, 1);
        // The rifle is two-handed and sits alone in slot 02. The pistol and revolver are
        // one-handed and fill both sub-slots of slot 03.
        Pickup[] guns = new[] { "Rifle", "Pistol", "Revolver" }.Select(n => new GameObject(n).AddComponent<Pickup>()).ToArray();
        foreach (Pickup gun in guns)
        {
            gun.icon = NewSprite(gun.name);
            gun.OneHanded = gun.name != "Rifle";
        }
        player.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot02).Slot01.WeaponInSlot = guns[0];
        Inventory.WeaponSlot third = player.m_inventory.GetWeaponSlot(Pickup.EquipSlots.WeaponSlot03);
        third.Slot01.WeaponInSlot = guns[1];
        third.Slot02.WeaponInSlot = guns[2];
        InventoryUI.Redraw();

        // Each filled slot gives one entry: a big icon for the rifle and two small icons for the
        // pair. The second small icon is expected at alpha 0.25.
        WeaponHUDObject[] strip = InventoryUI.instance.GetComponentsInChildren<WeaponHUDObject>();
        Assert.Equal(2, strip.Length);
        Assert.Same(guns[0].icon, strip[0].BigWeaponIcon.sprite);
        Assert.Equal(new[] { guns[1].icon, guns[2].icon }, new[] { strip[1].SmallWeaponIcon01.sprite, strip[1].SmallWeaponIcon02.sprite });
        Assert.Equal(0.25f, strip[1].SmallWeaponIcon02.color.a);
    }

    [Fact]
    public void HitMarkerShowsOverTheHitInTheHeadshotColourThenHides()
    {
        Player player = LocalPlayer(HudScreen().gameObject);
        Player2dSFX sounds = Add<Player2dSFX>("Sounds", player.m_playerCamera.transform);
        Hitmark hitmarks = Add<Hitmark>("Hitmarks", player.transform);
        hitmarks.hsColor = Color.red;
        RectTransform mark = (RectTransform)new GameObject("Mark", typeof(RectTransform), typeof(Animator), typeof(Image)).transform;
        Add<TextMeshProUGUI>("Damage", mark);
        // The mark starts inactive and is the only instance the hitmarks can use.
        mark.gameObject.SetActive(false);
        hitmarks.markObject = new[] { new HitmarkInstance { trans = mark } };
        Frames(2);
        Vector3 hit = new Vector3(1f, 2f, 10f);

        // The expected mark is red, at 1.5 scale and over the hit's screen point from the player
        // camera.
        sounds.PlayHit(hit, 30f, 2f, null);
        Frames(1);

        Assert.True(mark.gameObject.activeSelf);
        Assert.Equal(Color.red, mark.GetComponent<Image>().color);
        Assert.Equal(1.5f, mark.localScale.x);
        Assert.Equal(player.m_playerCamera.GetComponent<Camera>().WorldToScreenPoint(hit), mark.position);
        // By 5 frames later the mark is hidden again.
        Frames(5);
        Assert.False(mark.gameObject.activeSelf);
    }

    [Fact]
    public void KillFeedAddsARowForAKnownKillerAndVictimAndTheKillTextCountsUp()
    {
        Resources.Register("TABGColourDatabase", ScriptableObject.CreateInstance<TABGColourDatabase>());
        Resources.Register("LootDatabase", ScriptableObject.CreateInstance<LootDatabase>());
        KillFeedUI feed = Make<KillFeedUI>("Kill Feed");
        feed.deadSprite = NewSprite("dead");
        // The row template sits under Rows, with its texts and icon on a Panel child.
        KillFeedItem template = Add<KillFeedItem>("Row", Add<Transform>("Rows", feed.transform));
        Transform panel = new GameObject("Panel").transform;
        panel.SetParent(template.transform);
        template.text1 = Add<TextMeshProUGUI>("Killer", panel);
        template.text2 = Add<TextMeshProUGUI>("Victim", panel);
        template.iconImage = Add<Image>("Icon", panel);
        feed.sourceItem = template.gameObject;
        template.gameObject.SetActive(false);
        // The killer's name is 40 characters long; each client's last argument is its colour
        // index.
        TABGPlayerClient killer = new TABGPlayerClient(new string('K', 40), 1, 0, false, 2);
        TABGPlayerClient victim = new TABGPlayerClient("Victim", 2, 1, false, 3);

        // The first call adds a row. The second has no victim, and Single below requires that it
        // adds no row.
        feed.AddFeedObject(killer, victim, 7);
        feed.AddFeedObject(killer, null, 7);

        KillFeedItem row = feed.GetComponentsInChildren<KillFeedItem>().Single();
        // The killer's name is cut to 32 characters.
        Assert.Equal(new[] { new string('K', 32), "Victim" }, new[] { row.text1.text, row.text2.text });
        // The victim's text takes colour index 3 from the colour database.
        Assert.Equal(TABGColourDatabase.Instance.GetColourByIndex(3), row.text2.color);
        Assert.Same(feed.deadSprite, row.iconImage.sprite);
        // The panel's parent is the row, so the row itself is placed straight under the feed
        // rather than under Rows.
        Assert.Same(feed.transform, row.text1.transform.parent.parent);

        KillFeedback kills = Add<OneShotSFX>("Kill Text", null).gameObject.AddComponent<KillFeedback>();
        kills.youKilledText = Add<TextMeshProUGUI>("You Killed", kills.transform);
        kills.totalKillText = Add<TextMeshProUGUI>("Total", kills.transform);
        kills.sound1 = "event:/UI/Kill";
        kills.sound2 = "event:/UI/KillCount";
        Frames(1);
        // The one-shots played so far are cleared, so only those of AddRekt are counted.
        RuntimeManager.PlayedOneShots.Clear();
        // AddRekt shows the previous total, 2, at first. After 15 frames it shows 3, and the later
        // text has two spaces before the number.
        kills.AddRekt("YOU KILLED VICTIM", 3);
        Assert.Equal("TOTAL KILLS 2", kills.totalKillText.text);
        Frames(15);
        Assert.Equal("TOTAL KILLS  3", kills.totalKillText.text);
        // The kill sound plays first, then the count sound.
        Assert.Equal(new[] { "event:/UI/Kill", "event:/UI/KillCount" }, RuntimeManager.PlayedOneShots.Select(s => s.Path));
    }

    [Fact]
    public void ScoreboardTeamBoxListsItsPlayersByKillsTintsTheLocalRowAndDropsSpareRows()
    {
        Resources.Register("TABGColourDatabase", ScriptableObject.CreateInstance<TABGColourDatabase>());
        GameObject cell = new GameObject("Player Row", typeof(Image));
        cell.SetActive(false);
        // The row template starts inactive, and its references are filled in as a scene's would
        // be.
        Filled(cell.AddComponent<PlayerStandingScoreboardHandler>());
        TeamStandingScoreboardUIHandler box = Make<TeamStandingScoreboardUIHandler>("Team Box");
        SetField(box, "m_PlayerCell", cell);
        Filled(box);
        // Both players belong to team 4. Mate has one kill, and the team counts one kill.
        TABGPlayerClient me = new TABGPlayerClient("Me", 1, 4, false, 0);
        TABGPlayerClient mate = new TABGPlayerClient("Mate", 2, 4, false, 1);
        mate.AddKill();
        TeamWrapper team = new TeamWrapper(4);
        team.AddPlayerToTeam(me);
        team.AddPlayerToTeam(mate);
        team.AddKill();

        // Populate lists players by kills, so Mate with 1 comes before Me.
        box.Populate(team, 0, me);

        PlayerStandingScoreboardHandler[] rows = box.GetComponentsInChildren<PlayerStandingScoreboardHandler>();
        Assert.Equal(new[] { "Mate", "Me" }, rows.Select(r => GetField<TextMeshProUGUI>(r, "m_PlayerNameText").text));
        // The stats text pads kills and deaths onto one line.
        Assert.Equal("KILLS: 1               DEATHS: 0", GetField<TextMeshProUGUI>(rows[0], "m_PlayerStatsText").text);
        // The local row is tinted with 0.698 green, which differs from the other row.
        Assert.Equal(0.698f, rows[1].GetComponent<Image>().color.g, 3);
        Assert.NotEqual(rows[1].GetComponent<Image>().color, rows[0].GetComponent<Image>().color);
        Assert.Equal("KILLS: 1", GetField<TextMeshProUGUI>(box, "m_KillsPerTeamText").text);

        // With Mate removed, a second Populate drops the spare row, gone one frame later.
        team.RemovePlayerFromTeam(mate);
        box.Populate(team, 0, me);
        Frames(1);
        Assert.Single(box.GetComponentsInChildren<PlayerStandingScoreboardHandler>());
    }

    [Fact]
    public void InAMatchTheNameTagsPortraitsAndTheScoreboardOnQFollowTheServersPlayers()
    {
        ProgramTests.StartAndEnterMatch();
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        TeamMateNames names = InventoryUI.instance.GetComponentInChildren<TeamMateNames>();
        TeamPortraitsHandler portraits = InventoryUI.instance.GetComponentInChildren<TeamPortraitsHandler>();
        ScoreboardUIHandler board = PhotonServerHandler.instance.GetComponent<ScoreboardUIHandler>();

        // Index 6 joins the local player's group as Mate. Index 7 joins the next group as Rival,
        // on the other side at x -1.
        foreach ((byte index, byte team, string name, float x) in new[] { ((byte)6, local.GroupIndex, "Mate", 1f), ((byte)7, (byte)(local.GroupIndex + 1), "Rival", -1f) })
        {
            OtherPlayerJoins(index, team, name);
            PlayerMovesTo(index, new Vector3(x, 0f, 5f));
        }
        // Name tags cover both other players and are sorted here because their order is not fixed.
        Assert.Equal(new[] { "Mate", "Rival" }, names.GetComponentsInChildren<TeamMateNameUI>().Select(t => t.playerNameUI.text).OrderBy(n => n));
        // The first portrait group lists the local player, then Mate, leaving out the rival.
        Assert.Equal(new[] { local.PlayerName, "Mate" }, portraits.transform.GetChild(0).GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text));

        // HEALTH_CHANGE for index 6 at 40 updates Mate's portrait, while the local one stays at
        // 100.
        ServerSends(EventCode.HEALTH_CHANGE, w =>
        {
            w.Write((byte)6);
            w.Write(40f);
        });
        Assert.Equal(new[] { 100f, 40f }, portraits.GetComponentsInChildren<HealthBarHandler>().Select(h => h.hpToDistplay));
        // After the PLAYER_DEAD event Mate's name tag is gone and Mate's portrait shows Death.
        ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            w.Write(new byte[] { 6, byte.MaxValue, byte.MaxValue, 0 });
            w.Write(0);
            w.Write(false);
        });
        Assert.Equal(new[] { "Rival" }, names.GetComponentsInChildren<TeamMateNameUI>().Select(t => t.playerNameUI.text));
        Assert.True(portraits.transform.GetChild(0).GetChild(1).Find("Death").gameObject.activeSelf);

        // Holding Q shows the scoreboard with one box per team, and releasing Q hides it.
        Input.SetKey(KeyCode.Q, true);
        Frames(2);
        Assert.True(GetField<GameObject>(board, "m_ScoreBoardObject").activeSelf);
        TeamStandingScoreboardUIHandler[] teams = board.GetComponentsInChildren<TeamStandingScoreboardUIHandler>();
        Assert.Equal(2, teams.Length);
        Input.SetKey(KeyCode.Q, false);
        Frames(1);
        Assert.False(GetField<GameObject>(board, "m_ScoreBoardObject").activeSelf);
        ProgramTests.LeaveRun();
    }

    // Chat and the talking rock.

    [Fact]
    public void ChatOpensOnReturnAndSendsTheTextWithoutTagsToTheHeadPopup()
    {
        Transform screen = HudScreen();
        // The chat field lives in the screen under a TABGInputTag object; the EventSystem lets it
        // take focus.
        Make<EventSystem>();
        Transform input = Add<TABGInputTag>("Chat", screen).transform;
        input.gameObject.AddComponent<PhysicsScaler>();
        Add<TMP_InputField>("Field", input);
        Player player = LocalPlayer(screen.gameObject);
        TABGChat chat = player.gameObject.AddComponent<TABGChat>();
        chat.m_preChatPopup = ChatPopupPrefab();
        List<string> heard = new List<string>();
        chat.AddOnChatListener(heard.Add);
        Frames(1);

        // Return opens the chat, and a second Return sends the text.
        Press(KeyCode.Return);
        Assert.True(TABGChat.inChat);
        InventoryUI.instance.GetComponentInChildren<TMP_InputField>().text = "hi <b>all";
        Press(KeyCode.Return);
        Frames(10);

        TABGChatPopup popup = player.GetComponentInChildren<TABGChatPopup>();
        Assert.False(TABGChat.inChat);
        // Only '<' is stripped: "hi <b>all" arrives as "hi b>all", both at the listener and in the
        // popup.
        Assert.Equal(new[] { "hi b>all" }, heard);
        Assert.Equal("hi b>all", popup.GetComponentInChildren<TextMeshPro>().text);
        // The popup sits one unit above the head.
        Assert.Equal(player.m_head.transform.position + Vector3.up, popup.transform.position);
        // By 400 frames the bubble's first child is hidden.
        Frames(400);
        Assert.False(popup.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void TalkingRockCarriesItsParrotAndPopsItsMessageAfterFiveSeconds()
    {
        // The database holds the parrot that Init spawns on the rock.
        Make<ManagedUpdateHandler>();
        DatabaseEntry parrot = Make<DatabaseEntry>("Parrot");
        parrot.itemID = "Parrot:Red";
        EquipableDatabase database = ScriptableObject.CreateInstance<EquipableDatabase>();
        database.Parrots = new[] { parrot };
        Resources.Register("EquipableDatabase", database);
        GameObject rockObject = new GameObject("Rock");
        // The rock is built inactive so the dust and popup prefab are set before it wakes.
        rockObject.SetActive(false);
        GameObject dust = Add<ParticleSystem>("Dust", rockObject.transform).gameObject;
        dust.SetActive(false);
        TalkingRock rock = rockObject.AddComponent<TalkingRock>();
        rock.m_chatPopup = ChatPopupPrefab();
        rockObject.SetActive(true);

        // Init puts a parrot clone under the rock.
        rock.Init("gg", "Parrot:Red");
        Assert.NotNull(rock.transform.Find("Parrot(Clone)"));
        // No popup exists at frame 240, but by frame 260 it has appeared with the message, 0.75
        // above the rock, and the dust is shown.
        Frames(240);
        Assert.Null(Object.FindObjectOfType<TABGChatPopup>());
        Frames(20);

        TABGChatPopup popup = Object.FindObjectOfType<TABGChatPopup>();
        Assert.Equal("gg", popup.GetComponentInChildren<TextMeshPro>().text);
        Assert.Equal(rock.transform.position + Vector3.up * 0.75f, popup.transform.position);
        Assert.True(dust.activeSelf);
        // 260 frames later the rock has been destroyed.
        Frames(260);
        Assert.True(rock == null);
    }

    private static GameObject ChatPopupPrefab()
    {
        // The inactive parent keeps the popup a template that the chat and rock instantiate,
        // rather than a live object.
        GameObject prefabs = new GameObject("Popup Prefabs");
        prefabs.SetActive(false);
        PhysicsScaler scaler = Add<PhysicsScaler>("Chat Popup", prefabs.transform);
        // A spring of 100 makes the scaler settle within the frames the tests wait.
        scaler.spring = 100f;
        GameObject popup = scaler.gameObject;
        Add<TextMeshPro>("Bubble", popup.transform);
        popup.AddComponent<FollowTransform>();
        popup.AddComponent<TABGChatPopup>();
        return popup;
    }

    // The map, markers, pings and the compass bar.

    [Fact]
    public void MapClickPlacesAMarkerOnTheMapAndCompassAndALookedAtPingExpires()
    {
        Transform screen = HudScreen();
        // Images starts inactive with the player ball; the marker ball sits directly on the map.
        MapHandler map = Add<MapHandler>("Map", screen);
        Transform images = new GameObject("Images").transform;
        images.SetParent(map.transform);
        images.gameObject.SetActive(false);
        map.markerBalls = new[] { Add<Image>("Marker Ball", map.transform).transform };
        map.playerBalls = new[] { Add<Image>("Player Ball", images).transform };
        AngleBarHandler compass = Add<AngleBarHandler>("Compass", screen);
        compass.markerIcons = new[] { (RectTransform)new GameObject("Icon", typeof(RectTransform), typeof(Image)).transform };
        compass.markerIcons[0].SetParent(compass.transform);
        // The compass is set on the InventoryUI prefab, so the spawned screen refers to it.
        SetField(screen.GetComponent<InventoryUI>(), "angleBarHandler", compass);
        MarkerHandler markers = Make<MarkerHandler>("Markers");
        markers.markers = new[] { WorldMarker("Marker") };
        markers.m_PingMarkers = new[] { WorldMarker("Ping") };
        // A mask of ~0 lets the raycaster hit every layer, including the wall.
        markers.gameObject.AddComponent<MarkerRaycaster>().mask = ~0;
        Player player = LocalPlayer(screen.gameObject);
        // A unit box at z 10 stands in front of the player's eye, which is 1.7 up.
        Make<BoxCollider>("Wall").transform.position = new Vector3(0f, 1.7f, 10f);
        Frames(2);

        // M opens the big map. A click at (50,20) places the marker, and a second M closes the
        // map.
        Press(KeyCode.M);
        Assert.True(MapHandler.isMiniMap);
        Program.Execute("mouse 50 20");
        Press(KeyCode.Mouse0);
        Press(KeyCode.M);
        Frames(1);

        Marker placed = markers.GetLocalMarker();
        Assert.False(MapHandler.isMiniMap);
        // The click puts the marker at (50,120,20) in the world and the map ball at (50,20,0).
        Assert.Equal(new Vector3(50f, 120f, 20f), placed.position);
        Assert.Equal(placed.position, placed.markerObject.position);
        Assert.Equal(new Vector3(50f, 20f, 0f), InventoryUI.instance.GetComponentInChildren<MapHandler>().markerBalls[0].localPosition);
        RectTransform icon = InventoryUI.AngleBarHandler.markerIcons[0];
        Assert.True(icon.gameObject.activeSelf);
        // The compass icon's x is its bearing over 180 times 600: atan2(50,20) is 68.2 degrees,
        // giving about 227.3.
        Assert.Equal(Mathf.Atan2(50f, 20f) * Mathf.Rad2Deg / 180f * 600f, icon.anchoredPosition.x, 1);

        // A middle click pings where the view hits the wall: z 9.45 is 0.05 in front of its near
        // face at 9.5.
        Press(KeyCode.Mouse2);
        Assert.True(markers.m_PingMarkers[0].active);
        Assert.Equal(new Vector3(0f, 1.7f, 9.45f), markers.m_PingMarkers[0].position);
        // The ping expires within 260 frames, while the placed marker stays.
        Frames(260);
        Assert.False(markers.m_PingMarkers[0].active);
        Assert.True(placed.active);
    }

    /// <summary>A world marker as the match scene holds it: its visuals, springy scale and name label.</summary>
    internal static Marker WorldMarker(string name)
    {
        // The marker root is what moves; its visuals carry the scale shake and the name text.
        Transform marker = new GameObject(name).transform;
        MarkerVisuals visuals = Add<MarkerVisuals>("Visuals", marker);
        visuals.gameObject.AddComponent<ScaleShake>();
        visuals.gameObject.AddComponent<TextMeshPro>();
        return new Marker { markerObject = marker, markerVis = visuals };
    }

    /// <summary>In an offline match, the inventory screen prefab that the local player spawns, with the parts that InventoryUI redraws.</summary>
    private static Transform HudScreen()
    {
        // Children of the inactive Prefabs are templates; the player spawns its own copy of the
        // screen.
        OfflineMatchRoots();
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Transform screen = Add<InventoryUI>("Inventory UI", prefabs.transform).transform;
        screen.gameObject.AddComponent<GameUIHandler>();
        WeaponHUD weapons = Add<WeaponHUD>("Weapons", screen);
        // The weapon entry template lives under Prefabs, outside the screen, so redraws clone it.
        weapons.weaponObjectPrefab = Add<WeaponHUDObject>("Weapon", prefabs.transform).gameObject;
        SetField(screen.GetComponent<GameUIHandler>(), "weaponHUD", weapons);
        InventoryUIManager manager = Add<InventoryUIManager>("Manager", screen);
        // Three blessing slots, an item list with its own slot template, and a drop slot.
        manager.BlessingsSlots = Enumerable.Range(0, 3).Select(i => Add<BlessingSlot>("Blessing", manager.transform)).ToArray();
        manager.ItemSlots = Add<ItemSlots>("Items", manager.transform);
        manager.ItemSlots.itemSlotPrefab = Add<ItemSlot>("Item", prefabs.transform).gameObject;
        manager.DropSlot = Add<CanvasGroup>("Drop", manager.transform).gameObject.AddComponent<DropSlot>();
        SetField(screen.GetComponent<InventoryUI>(), "inventoryUIManager", manager);
        // The character render view is given to InventoryUI through its private characterRT field.
        GameObject character = new GameObject("RT", typeof(RectTransform), typeof(RawImage), typeof(InvetoryCharacterRT));
        character.transform.SetParent(screen);
        SetField(screen.GetComponent<InventoryUI>(), "characterRT", character.GetComponent<InvetoryCharacterRT>());
        return screen;
    }

    /// <summary>The local player in its plainest form: its parts, look rig, health and weapon handling; it spawns the given screen, whose references are filled as the start fills a scene's.</summary>
    private static Player LocalPlayer(GameObject screen)
    {
        // New player actions and empty loot and equipable databases are all the player needs from
        // assets here.
        TABGInput.PlayerActions.Instance = new TABGInput.PlayerActions();
        Resources.Register("LootDatabase", ScriptableObject.CreateInstance<LootDatabase>());
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        // Every template under Prefabs is filled first, so the screen the player spawns has its
        // references in place.
        foreach (Transform part in screen.transform.parent)
        {
            Filled(part);
        }
        Engine.BeginBuild();
        Transform root = new GameObject("Player").transform;
        root.gameObject.AddComponent<HasControl>().hasControl = true;
        foreach (Type part in new[] { typeof(Hip), typeof(Torso), typeof(Head), typeof(HandRight), typeof(HandLeft) })
        {
            // Each body part is kinematic, so the parts stay put; the hip is at height 1 and the
            // others at 1.5.
            Transform body = new GameObject(part.Name, part, typeof(Rigidbody), typeof(MeleeWeapon)).transform;
            body.GetComponent<Rigidbody>().isKinematic = true;
            body.SetParent(root);
            body.localPosition = new Vector3(0f, part == typeof(Hip) ? 1f : 1.5f, 0f);
        }
        new GameObject("TabsUnit").transform.SetParent(root);
        // Yaw holds Pitch, and Pitch holds the camera rig. The eye is 1.7 up, which the marker
        // raycast test depends on.
        Transform pitch = Add<TABG.MouseYLook>("Pitch", Add<TABG.RotateByMouseInput>("Yaw", root).transform).transform;
        pitch.parent.localPosition = new Vector3(0f, 1.7f, 0f);
        Add<PlayerCamera>("Camera", Add<CameraMovement>("Rig", pitch).transform).gameObject.AddComponent<Camera>().gameObject.AddComponent<StudioListener>();
        Add<Camera>("UI Camera", root).gameObject.AddComponent<UICharacterCamera>();
        // m_inventoryPrefab is private, and it is the screen the player spawns.
        SetField(root.gameObject.AddComponent<Player>(), "m_inventoryPrefab", screen);
        foreach (Type handler in new[] { typeof(PlayerDeath), typeof(CurseHandler), typeof(WeaponHandler), typeof(InteractionHandler), typeof(Healing), typeof(Resurection), typeof(AltarReviveHandler), typeof(DefuseBombBehaviour) })
        {
            root.gameObject.AddComponent(handler);
        }
        Engine.EndBuild();
        return root.GetComponent<Player>();
    }

    private static void Drag(int from, int frames)
    {
        // Steps run from from+1 to from+frames, each at i * 500 on both axes, one frame apiece.
        // Drag(0, 40) ends at 20000 and Drag(40, 40) ends at 40000.
        for (int i = from + 1; i <= from + frames; i++)
        {
            Program.Execute("mouse " + (i * 500) + " " + (i * 500));
            Frames(1);
        }
    }

    /// <summary>Starts as a fresh run does, with the menu's intro not yet seen and no party of an earlier run.</summary>
    private static void StartMenu()
    {
        // The Steam manager must be initialised before the run starts.
        Assert.True(SteamManager.Initialized);
        // Going offline and resetting these two statics clears what earlier runs left behind.
        PhotonServerConnector.GoOffline();
        MenuCamSequence.firsTime = true;
        EnableUIAfterTime.impatience = false;
        Program.Start();
    }

    private static ClientInformation RegisterClientInformation(PatchNotes note)
    {
        // Registered under the name ClientInformation, so the Instance lookups in the tests find
        // it.
        ClientInformation info = ScriptableObject.CreateInstance<ClientInformation>();
        info.m_LatestPatchNotes = note;
        Resources.Register("ClientInformation", info);
        return info;
    }

    private static PatchNotes NewPatchNote(DateTime timestamp)
    {
        PatchNotes note = ScriptableObject.CreateInstance<PatchNotes>();
        // A unique name keeps one note from being taken for an earlier one.
        note.name = "PN_" + Guid.NewGuid().ToString("N");
        // The timestamp is written in a fixed invariant format, so parsing it does not depend on
        // the machine's culture.
        note.PatchTimestamp = timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return note;
    }

    private static CatchPhraseVoice NewVoice(string itemId, string displayName, params AudioClip[] words)
    {
        CatchPhraseVoice voice = ScriptableObject.CreateInstance<CatchPhraseVoice>();
        voice.ItemID = itemId;
        voice.DisplayName = displayName;
        foreach (AudioClip word in words)
        {
            // The third dash part of the clip name is the word key: Bob-Noun-Hat is filed as Hat.
            // A name with fewer than two dashes would throw here.
            voice.AllWords[word.name.Split('-')[2]] = word;
        }
        return voice;
    }

    private static CatchPhraseBank RegisterBank(params CatchPhraseVoice[] voices)
    {
        CatchPhraseBank bank = ScriptableObject.CreateInstance<CatchPhraseBank>();
        bank.voices = voices;
        // The blank clip is what voices give for unknown words.
        bank.blank = new AudioClip { name = "Blank" };
        Resources.Register("CatchPhraseBankDatabase", bank);
        return bank;
    }

    private static Gear MakeGear(string name, Material material)
    {
        GameObject gearObject = new GameObject(name);
        // The gear is built inactive so its mesh child exists before the Gear component wakes.
        gearObject.SetActive(false);
        GameObject mesh = new GameObject("Mesh");
        mesh.transform.SetParent(gearObject.transform, false);
        mesh.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        Gear gear = gearObject.AddComponent<Gear>();
        gearObject.SetActive(true);
        return gear;
    }

    private static LeaderboardUICell MakeLeaderboardCell(string name)
    {
        LeaderboardUICell cell = Make<LeaderboardUICell>(name);
        cell.placementText = Add<TextMeshProUGUI>("Placement", cell.transform);
        cell.nameText = Add<TextMeshProUGUI>("Name", cell.transform);
        cell.valueText = Add<TextMeshProUGUI>("Value", cell.transform);
        // Magenta marks the local row in the leaderboard test.
        cell.localPlayerColor = Color.magenta;
        return cell;
    }

    private static Sprite NewSprite(string name)
    {
        // A 1x1 texture with a centred pivot; only the sprite's identity and name matter.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
