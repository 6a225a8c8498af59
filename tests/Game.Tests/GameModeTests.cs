using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using ExitGames.Client.Photon.StandIn;
using Landfall.TABG.UI;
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
using Random = UnityEngine.Random;

/// <summary>
/// Game-mode score, timer and hooks, the altar and blessings in play, bomb mode and its shop, brawl arenas and loot,
/// special rounds, the boss fight and the training range.
/// </summary>
public class GameModeTests : EngineTest, IDisposable
{
    /// <summary>
    /// Inactive holder for everything a test treats as a prefab (items, blessings, players, UI).
    /// Components under an inactive parent do not wake, so Instantiate copies are the first live
    /// instances. Match and Online each make a new one; Online also keeps it across scene loads.
    /// </summary>
    private GameObject m_prefabs;

    /// <summary>
    /// Item writes each prefab here under its index, and the loot database's private m_items field
    /// is pointed at this same dictionary instance. Items registered after Match or Online are
    /// therefore still visible to the database, since the field holds a reference and not a copy.
    /// </summary>
    private readonly Dictionary<int, PickupDataEntry> m_loot = new Dictionary<int, PickupDataEntry>();

    /// <summary>
    /// Set only by Online, so Dispose leaves a run only when this test started one.
    /// </summary>
    private bool m_online;

    /// <summary>Closes the menus and ends the boss fight that a test left open (their flags are the game's statics) and leaves an online run.</summary>
    public new void Dispose()
    {
        // The class lists IDisposable again, so the interface maps to this public new method and
        // xUnit calls it, not the base method. These flags outlive the test objects, and tests run
        // one after another in the same process, so an open menu or fight would carry into the
        // next test.
        BlessingsMenu.IsOpen = false;
        CA_BuyMenu.IsOpen = false;
        BossFightHandler.IN_BOSS_FIGHT = false;
        if (m_online)
        {
            // Leaving the run comes before base.Dispose, so the engine is reset only after the
            // online session has been left.
            ProgramTests.LeaveRun();
        }
        base.Dispose();
    }

    // Team score, rounds and timer.

    [Fact]
    public void PointCounterCountsEachTeamsPointsIntoItsTextsAndTellsListeners()
    {
        GM_PointCounter counter = Make<GM_PointCounter>();
        counter.bluePoints = new[] { true, false };
        counter.redPoints = new bool[0];
        counter.bluePointCounterTexts.Add(Add<TextMeshProUGUI>("Blue", null));
        counter.redPointCounterTexts.Add(Add<TextMeshProUGUI>("Red", null));
        counter.redPointCounterTexts.Add(Add<TextMeshProUGUI>("RedTop", null));
        List<int> told = new List<int>();
        // Each change is recorded as blue array length × 10 + red array length. Values of 30, 31
        // and 32 therefore mean one blue entry added, then one red, then another red, to arrays
        // that started at lengths 2 and 0.
        counter.pointsChangedAction += (blue, red) => told.Add(blue.Length * 10 + red.Length);

        // The calls go through the static instance, which checks that creating the component
        // registered it.
        GM_PointCounter.instance.AddBlue();
        GM_PointCounter.instance.AddRed();
        GM_PointCounter.instance.AddRed();

        // The blue array is now {true, false, true}: the seeded true and the added point count,
        // and the false entry does not, giving 2.
        Assert.Equal(2, counter.GetBluePoints());
        Assert.Equal("2", counter.bluePointCounterTexts[0].text);
        // Both red texts receive the same count, so any number of texts can show one team.
        Assert.Equal(new[] { "2", "2" }, counter.redPointCounterTexts.Select(t => t.text));
        Assert.Equal(new[] { 30, 31, 32 }, told);

        // Destroy takes effect only at the end of the frame, so a frame has to pass before the
        // instance is expected to clear.
        Object.Destroy(counter.gameObject);
        Frames(1);
        Assert.Null(GM_PointCounter.instance);
    }

    [Fact]
    public void RoundCounterRedrawsOneSlotPerPointMarkingEachTeamsWins()
    {
        GM_PointCounter counter = Make<GM_PointCounter>();
        counter.bluePoints = new bool[0];
        counter.redPoints = new bool[0];
        GameObject slot = new GameObject("Slot");
        new GameObject("Red").transform.SetParent(slot.transform, false);
        new GameObject("Blue").transform.SetParent(slot.transform, false);
        // Both marks start hidden, so any active mark in a copied slot was switched on by the
        // round counter.
        slot.transform.GetChild(0).gameObject.SetActive(false);
        slot.transform.GetChild(1).gameObject.SetActive(false);
        CA_ScoreboardRoundCounter rounds = Make<CA_ScoreboardRoundCounter>("Rounds");
        rounds.playerItem = slot;
        rounds.totalPoints = 3;
        // One frame lets the round counter start and build its slots before any point is added.
        Frames(1);

        counter.AddRed();
        counter.AddBlue();

        // One slot is kept per point of totalPoints (3), whatever the score.
        Assert.Equal(3, rounds.transform.childCount);
        bool[][] marks = Enumerable.Range(0, 3).Select(i => new[]
        {
            rounds.transform.GetChild(i).Find("Red").gameObject.activeSelf,
            rounds.transform.GetChild(i).Find("Blue").gameObject.activeSelf,
        }).ToArray();
        // With one red and one blue point, each team's first point lights its own mark in the
        // first slot, and the later slots stay blank.
        Assert.Equal(new[] { true, true }, marks[0]);
        Assert.Equal(new[] { false, false }, marks[1]);
        Assert.Equal(new[] { false, false }, marks[2]);
    }

    [Fact]
    public void TimerCountsDownAsMinutesAndSecondsAndStopsAtZero()
    {
        GM_Timer timer = Make<GM_Timer>();
        TextMeshProUGUI top = Add<TextMeshProUGUI>("Top", null);
        TextMeshProUGUI side = Add<TextMeshProUGUI>("Side", null);
        timer.testsToUpdate.Add(top);
        timer.testsToUpdate.Add(side);

        // The label is the ceiling of the remaining seconds: 65.3 s is 1 min 5.3 s and shows
        // 01:06, not 01:05.
        GM_Timer.instance.SetTimer(65.3f, "RoundTime");
        Frames(1);
        Assert.Equal("01:06", top.text);
        Assert.Equal("01:06", side.text);

        // After one frame's tick the time is just under 60, and rounding up still shows 01:00.
        GM_Timer.instance.SetTimer(60f, "RoundTime");
        Frames(1);
        Assert.Equal("01:00", top.text);

        // 0.1 s runs out well within ten frames, and the timer stops at exactly 0 instead of going
        // negative.
        GM_Timer.instance.SetTimer(0.1f, "BombPlant");
        Frames(10);
        Assert.Equal("00:00", top.text);
        Assert.Equal(0f, timer.currentTimer);
    }

    // Game-mode hooks.

    [Fact]
    public void TheBombScenesHooksFireOnTheServersCountdownStartRoundWinPlantAndLostGame()
    {
        // Bomb mode is entered from its menu button, so the bomb scene's hook objects exist and
        // their instances are set.
        TABGPlayerClient local = Online("m_BombGameModeButton");
        List<string> fired = new List<string>();
        GM_RoundStart.instance.unityEvent.AddListener(() => fired.Add("round"));
        GM_ActionStart.instance.unityEvent.AddListener(() => fired.Add("action"));
        GM_WinRound.instance.unityEvent.AddListener(() => fired.Add("won round"));
        // The custom-event hook is looked up by title; "Plant" is the title the bomb-planted
        // message fires in this test.
        GM_CustomEvent.instance.events = new[] { new EventWithTitle { title = "Plant", unityEvent = Event(() => fired.Add("plant")) } };
        GM_LoseGame.instance.unityEvent.AddListener(() => fired.Add("lost game"));

        // Each state change carries its own payload: the countdown's float, the start's int, and
        // for the round end the winning group and the cause.
        ServerSends(EventCode.GAME_STATE_CHANGED, w => { w.Write((byte)GameState.CountDown); w.Write(3f); });
        ServerSends(EventCode.GAME_STATE_CHANGED, w => { w.Write((byte)GameState.Started); w.Write(90); });
        // The winning group is the local player's own, so the win-round hook fires and not the
        // lose-round one.
        ServerSends(EventCode.GAME_STATE_CHANGED, w => w.Write(new byte[] { (byte)GameState.RoundOver, local.GroupIndex, (byte)RoundOverCause.BombExploded }));
        ServerSends(EventCode.BOMB_PLANTED, w => { w.Write(local.PlayerIndex); WriteV3(w, Vector3.zero); w.Write(40f); });
        // The game ends with a group other than the local one winning, which fires the lose-game
        // hook.
        ServerSends(EventCode.GAME_STATE_CHANGED, w => w.Write(new byte[] { (byte)GameState.Ended, (byte)(local.GroupIndex + 1) }));
        // The order of the list checks that each hook fires at the moment its message arrives.
        Assert.Equal(new[] { "round", "action", "won round", "plant", "lost game" }, fired);
    }

    [Fact]
    public void SpawnRelaysPassSpawnsOnOnlyWhileTheirObjectIsActive()
    {
        GM_SpawnPlayerAction players = Make<GM_SpawnPlayerAction>();
        GM_SpawnWeaponAction guns = Make<GM_SpawnWeaponAction>();
        List<string> heard = new List<string>();
        players.spawnPlayerAction += p => heard.Add("player " + p.name);
        players.spawnLocalPlayerAction += p => heard.Add("local " + p.name);
        guns.spawnGunAction += g => heard.Add("gun " + g.name);

        GM_SpawnPlayerAction.instance.SpawnLocalPlayer(new GameObject("Me"));
        GM_SpawnPlayerAction.instance.SpawnPlayer(new GameObject("Me"));
        GM_SpawnWeaponAction.instance.SpawnGun(new GameObject("Pistol"));
        // Once its object is inactive the relay passes nothing on, neither a player spawn nor a
        // local-player spawn, so both later calls are missing from the list.
        players.gameObject.SetActive(false);
        GM_SpawnPlayerAction.instance.SpawnPlayer(new GameObject("Other"));
        GM_SpawnPlayerAction.instance.SpawnLocalPlayer(new GameObject("Other"));

        Assert.Equal(new[] { "local Me", "player Me", "gun Pistol" }, heard);
    }

    [Fact]
    public void UiTogglerHidesObjectsSharingADisabledKeyAndCustomObjectsRunTheirOwnEvent()
    {
        GM_UI_Toggler toggler = Make<GM_UI_Toggler>();
        toggler.KeysToDisable = new[] { "Money", "Rounds" };
        // MakeToggled gives each object its keys; an object is affected when any of its keys is in
        // KeysToDisable.
        GM_UI_TogglerObject money = MakeToggled("MoneyText", GM_UI_TogglerObject.DisableType.DisableObject, "Shop", "Money");
        GM_UI_TogglerObject timer = MakeToggled("TimerText", GM_UI_TogglerObject.DisableType.DisableObject, "Timer");
        GM_UI_TogglerObject custom = MakeToggled("Scoreboard", GM_UI_TogglerObject.DisableType.Custom, "Rounds");
        int customOff = 0;
        custom.turnOffEvent = Event(() => customOff++);
        // This custom object's key is Timer, which is not disabled, so its event must not run.
        MakeToggled("Killfeed", GM_UI_TogglerObject.DisableType.Custom, "Timer").turnOffEvent = Event(() => customOff++);

        // One frame lets the toggler and the objects start, which is when the keys are compared.
        Frames(1);

        // DisableObject switches off the object itself when it shares the Money key.
        Assert.False(money.gameObject.activeSelf);
        Assert.True(timer.gameObject.activeSelf);
        // A Custom object stays active and runs its turnOffEvent instead, so the counter reads 1
        // and not 2.
        Assert.True(custom.gameObject.activeSelf);
        Assert.Equal(1, customOff);

        // With the toggler destroyed, an object that starts later is not switched off, because no
        // toggler is left to apply the disabled keys.
        Object.Destroy(toggler.gameObject);
        Frames(1);
        GM_UI_TogglerObject later = MakeToggled("LateMoney", GM_UI_TogglerObject.DisableType.DisableObject, "Money");
        Frames(1);
        Assert.True(later.gameObject.activeSelf);
    }

    // Brawl arenas.

    [Fact]
    public void BrawlSceneDatabasePicksArenasByIndexOrAtRandom()
    {
        BrawlSceneDatabase database = ScriptableObject.CreateInstance<BrawlSceneDatabase>();
        database.SetScenes(new List<string> { "Arena_Farm", "Arena_Castle", "Arena_Docks" });
        // Instance finds the database through Resources under this name, so it must be registered
        // before the first use.
        Resources.Register("BrawlSceneDatabase", database);

        Assert.Equal(3, BrawlSceneDatabase.Instance.ItemCount);
        Assert.Equal("Arena_Castle", BrawlSceneDatabase.Instance.GetSceneFromIndex(1));
        // Index 3 with three scenes wraps around to the first (3 % 3 = 0).
        Assert.Equal("Arena_Farm", BrawlSceneDatabase.Instance.GetSceneFromIndex(3));

        // A fixed seed keeps the random picks the same on every run; 60 picks are enough for all
        // three indices to turn up.
        Random.InitState(7);
        byte[] picks = Enumerable.Range(0, 60).Select(i => BrawlSceneDatabase.Instance.GetRandomScene()).ToArray();
        Assert.Equal(new byte[] { 0, 1, 2 }, picks.Distinct().OrderBy(b => b).ToArray());
    }

    // Blessing effects and their HUD bars.

    [Fact]
    public void ChargeUpFiresEachEventAboveItsMinimumOncePerEarnedCall()
    {
        ChargeUpEvent charge = Make<ChargeUpEvent>();
        List<string> fired = new List<string>();
        charge.startChargeEvent = Event(() => fired.Add("start"));
        charge.stopChargeEvent = Event(() => fired.Add("stop"));
        charge.fullyChargedEvent = Event(() => fired.Add("full"));
        // The first event fires repeatedly, 0.1 s apart, from any charge level. The second needs
        // at least 0.8 charge and fires once.
        charge.events = new[]
        {
            new ChargeUpEventInstance { eventToCall = Event(() => fired.Add("shot")), minCharge = 0f, callsPerCharge = 4f, baseCalls = 1, interval = 0.1f },
            new ChargeUpEventInstance { eventToCall = Event(() => fired.Add("big")), minCharge = 0.8f, baseCalls = 1 },
        };

        // Releasing without charging fires only the stop event: no start, no shots.
        charge.Release();
        Assert.Equal(new[] { "stop" }, fired);
        fired.Clear();

        charge.StartCharge();
        Frames(30);
        // The release resets currentCharge to 0 and fires the first shot straight away. The
        // remaining shots follow at the interval, so three are counted only after 15 more frames.
        charge.Release();
        Assert.Equal(0f, charge.currentCharge);
        // "big" is missing here because a 30-frame charge stays under its 0.8 minimum.
        Assert.Equal(new[] { "start", "stop", "shot" }, fired);
        Frames(15);
        Assert.Equal(3, fired.Count(f => f == "shot"));
        fired.Clear();

        charge.StartCharge();
        // 80 frames reach full charge, so fullyChargedEvent fires once and "big" is past its
        // minimum.
        Frames(80);
        charge.Release();
        Frames(30);
        Assert.Equal(1, fired.Count(f => f == "full"));
        Assert.Equal(1, fired.Count(f => f == "big"));
        // Five shots at full charge are baseCalls 1 plus callsPerCharge 4.
        Assert.Equal(5, fired.Count(f => f == "shot"));
    }

    [Fact]
    public void ChickenEffectJittersEveryChildRigidbody()
    {
        ChickenManManEffect effect = Make<ChickenManManEffect>("Chicken");
        effect.force = 50f;
        Rigidbody[] parts = new[] { new Vector3(0.123f, 1f, 0.456f), new Vector3(-0.3712f, 1f, 0.8156f) }.Select(p =>
        {
            Rigidbody part = Add<Rigidbody>("Part", effect.transform);
            // Gravity is off, so any velocity the parts have can only come from the effect.
            part.useGravity = false;
            part.position = p;
            return part;
        }).ToArray();

        Frames(5);

        Assert.All(parts, p => Assert.True(p.velocity.magnitude > 0.01f, p.velocity.ToString()));
    }

    [Fact]
    public void BuffBarsAreReusedHiddenFirstThenTheOneWithLeastTimeLeft()
    {
        Transform bars = new GameObject("Buffs").transform;
        GameObject template = new GameObject("Buff");
        template.transform.SetParent(bars, false);
        Add<Image>("Background", template.transform);
        Add<Image>("Fill", template.transform);
        Add<Image>("Icon", template.transform);
        Add<TextMeshProUGUI>("Amount", template.transform);
        Add<TextMeshProUGUI>("Name", template.transform);
        template.SetActive(false);
        BuffStackHandler stack = Make<BuffStackHandler>();
        stack.defaultBuff = template;
        // On start the handler copies the inactive template into a pool: 13 children, the template
        // and 12 bars.
        Frames(1);
        Assert.Equal(13, bars.childCount);

        BuffUIInstance speed = stack.AddBuff("SPEED", "+10%", 5f, 10f);
        GameObject speedBar = speed.currentUIObject;
        Assert.True(speedBar.activeSelf);
        Assert.Equal("SPEED", speed.buffNameText.text);
        Assert.Equal("+10%", speed.buffAmountText.text);
        // The fill is time left divided by duration: 5 / 10 = 0.5.
        Assert.Equal(0.5f, speed.fillImage.fillAmount);

        // Eleven more buffs with 21–31 s of 40 s left fill the pool, giving 12 active bars.
        BuffUIInstance[] more = Enumerable.Range(1, 11).Select(i => stack.AddBuff("B" + i, "", 20f + i, 40f)).ToArray();
        Assert.Equal(12, bars.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        // With no hidden bar left, the bar with the least time left is reused, which is SPEED's at
        // 5 s; it takes the new text.
        BuffUIInstance replacement = stack.AddBuff("RAGE", "x2", 30f, 30f);
        Assert.Same(speedBar, replacement.currentUIObject);
        Assert.Equal("RAGE", replacement.buffNameText.text);

        GameObject removedBar = more[4].currentUIObject;
        // Removing a buff hides its bar, and a hidden bar is reused before any active one.
        stack.RemoveBuff(more[4]);
        Assert.False(removedBar.activeSelf);
        BuffUIInstance reused = stack.AddBuff("HEAL", "", 1f, 1f);
        Assert.Same(removedBar, reused.currentUIObject);
        // The buff list stays at 12 entries: the reused bars replace their entries instead of
        // adding to them.
        Assert.Equal(12, stack.buffs.Count);
    }

    // Special rounds.

    [Fact]
    public void ASpecialRoundThatTheServersFlightNamesShowsItsTitleOnTheHudAndRestartsTheIntro()
    {
        // Online joins battle royale and returns the local client; this test needs only the joined
        // match.
        Online();
        Sprite icon = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        // The modifier is added to the private list of the already loaded loot preset database, so
        // no reload is needed.
        GetField<List<TABGLootPresetDatabase.MatchModifier>>(TABGLootPresetDatabase.Instance, "m_MatchModifiers").Add(
            new TABGLootPresetDatabase.MatchModifier { Index = 3, ModifierTitle = "LOW GRAVITY", ModifierDescription = "Jump higher", Icon = icon });

        ServerSends(EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.Flying);
            WriteV3(w, new Vector3(0f, 300f, 0f));
            WriteV3(w, new Vector3(0f, 300f, 500f));
            w.Write(12f);
            // The last byte, 3, selects the modifier whose Index is 3 and which was just added.
            w.Write((byte)3);
        });

        SpecialRoundUI ui = InventoryUI.instance.GetComponentInChildren<SpecialRoundUI>();
        // The first child of the round UI is its panel, switched on when the round is announced.
        Assert.True(ui.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("LOW GRAVITY", ui.titleText.text);
        Assert.Equal("Jump higher", ui.descriptionText.text);
        Assert.Same(icon, ui.spriteRend.sprite);
        // PlayedState reads the animator's first layer, so this checks that the intro state was
        // played when the round was named.
        Assert.Equal("RoundIntro", PlayedState(ui.GetComponentInChildren<Animator>()));
    }

    // Boss adds.

    [Fact]
    public void BossSpawnSequenceSpawnsSpacedAddsOnItsCircleOverTime()
    {
        // A fixed seed makes the positions on the circle repeatable.
        Random.InitState(3);
        GameObject add = new GameObject("Add");
        BossSpawnSequence sequence = Make<BossSpawnSequence>();
        sequence.objectToSpawn = add;
        sequence.numberOfSpawns = 3;
        sequence.timeBetween = 0.1f;
        sequence.circleRadius = 10f;
        sequence.occupationDistance = 5f;
        Vector3 centre = new Vector3(100f, 0f, 50f);
        sequence.transform.position = centre;

        sequence.Go();
        // Go spawns the first add at once; the other two follow timeBetween (0.1 s) apart, which
        // 12 frames cover.
        Assert.Single(Spawned());
        Frames(12);

        GameObject[] spawned = Spawned();
        Assert.Equal(3, spawned.Length);
        // Every add sits at height 0 and within the 10 m circle around the sequence's position.
        Assert.All(spawned, s => Assert.True(s.transform.position.y == 0f && (s.transform.position - centre).magnitude <= 10f));
        for (int i = 0; i < spawned.Length; i++)
        {
            for (int j = i + 1; j < spawned.Length; j++)
            {
                // Each pair of adds is at least occupationDistance (5 m) apart, so no spot is
                // taken twice.
                Assert.True(Vector3.Distance(spawned[i].transform.position, spawned[j].transform.position) >= 5f);
            }
        }
    }

    // The altar, blessings in play and spell drops.

    [Fact]
    public void AnEquippedStatBlessingChangesTheStatsShowsItsHaloAndItsTimedStatsRunOut()
    {
        Match();
        Player me = BuildPlayer("Player", true, root =>
        {
            GloriaHandler glorias = Child("Glorias", root, typeof(GloriaHandler)).GetComponent<GloriaHandler>();
            glorias.blessings = Enumerable.Range(0, 3).Select(i => new BlessingVisualizerInstance
            {
                root = Child("Halo", glorias.transform),
                discs = new[] { Child("Disc", glorias.transform, typeof(Shapes.Disc)).GetComponent<Shapes.Disc>() },
            }).ToArray();
            // Halo 1 starts hidden at radius 0.8; its later radius shows the appear animation
            // growing it back to 0.8.
            glorias.blessings[1].discs[0].Radius = 0.8f;
            glorias.blessings[1].root.SetActive(false);
        });
        InventoryUI.instance.BlessingColorLookup.Epic = Color.magenta;
        Pickup nothing = Item(20, "Blessing of Nothing", Pickup.WeaponType.Blessing, typeof(BlessingPickup));
        // A common blessing is picked up first so that Toughness goes into the second slot and
        // lights halo 1, not halo 0.
        nothing.GetComponent<BlessingPickup>().currentBlessing = Blessing<Curse>("Nothing", Curse.Rarity.Common);
        Pickup pickup = Item(21, "Blessing of Toughness", Pickup.WeaponType.Blessing, typeof(BlessingPickup));
        Blessing_CharacterStats tough = Blessing<Blessing_CharacterStats>("Toughness", Curse.Rarity.Epic);
        pickup.GetComponent<BlessingPickup>().currentBlessing = tough;
        tough.stats = new CharacterStatMods { healthMultiplier = 2f, movementSpeedAdd = 1f };
        // The timed stats sit on a child of the blessing prefab, so they come along when the
        // blessing is instantiated onto the player.
        Blessing_TemporaryStats rush = Child("Rush", tough.transform, typeof(Blessing_TemporaryStats)).GetComponent<Blessing_TemporaryStats>();
        rush.tmpStats = new CharacterStatMods { speedMultiplier = 1.5f, healthAdd = 1f };
        rush.duration = 0.5f;
        // Two frames let the match roots and the player start before the pickups arrive.
        Frames(2);

        me.m_inventory.PickupItem(Object.Instantiate(nothing));
        me.m_inventory.PickupItem(Object.Instantiate(pickup));
        Frames(1);
        // healthMultiplier 2 doubles the base health of 1, giving 2.
        Assert.Equal(2f, me.stats.Health());
        Assert.Equal(0.5f, me.stats.selfKnockbackMultiplier);
        BlessingVisualizerInstance halo = me.GetComponentInChildren<GloriaHandler>().blessings[1];
        Assert.True(halo.root.activeSelf);
        // The halo takes the colour that the UI's lookup assigns to the blessing's Epic rarity.
        Assert.Equal(Color.magenta, halo.discs[0].Color);
        Assert.True(halo.discs[0].Radius < 0.8f);
        Frames(30);
        Assert.Equal(0.8f, halo.discs[0].Radius);

        // Two AddStats calls inside one duration do not stack: speed is 1.5 and not 2.25, and
        // health is 2 × 1 + 1 = 3, with the add applied after the multiplier.
        me.GetComponentInChildren<Blessing_TemporaryStats>().AddStats();
        me.GetComponentInChildren<Blessing_TemporaryStats>().AddStats();
        Assert.Equal(1.5f, me.stats.speedMultiplier);
        Assert.Equal(3f, me.stats.Health());
        // The 0.5 s duration has passed after 30 frames, so only the permanent ×2 remains.
        Frames(30);
        Assert.Equal(1f, me.stats.speedMultiplier);
        Assert.Equal(2f, me.stats.Health());

        // Temporary stats are running when the blessing leaves its slot, so the check below shows
        // that both the permanent and the timed stats are removed.
        me.GetComponentInChildren<Blessing_TemporaryStats>().AddStats();
        me.m_inventory.BlessingSlots[1] = null;
        me.m_inventory.UpdateBlessings();
        Frames(1);
        // After UpdateBlessings the stats are back at the base of 1 health, speed 1 and no
        // movement add.
        Assert.Equal(1f, me.stats.Health());
        Assert.Equal(1f, me.stats.speedMultiplier);
        Assert.Equal(0f, me.stats.movementSpeedAdd);
    }

    [Fact]
    public void DamageDealtWithTheChaseBlessingAddsSpeedForAWhileWithItsBarAndChaseSound()
    {
        Match();
        Player me = BuildPlayer("Player", true, root =>
        {
            // The bar template has the same five parts as in the buff-bar test: three images, then
            // two texts, built inactive.
            GameObject bar = Child("Buff", Child("Buffs", root).transform);
            foreach (Type part in new[] { typeof(Image), typeof(Image), typeof(Image), typeof(TextMeshProUGUI), typeof(TextMeshProUGUI) })
            {
                Child(part.Name, bar.transform, part);
            }
            bar.SetActive(false);
            Child("Buff Stack", root, typeof(BuffStackHandler)).GetComponent<BuffStackHandler>().defaultBuff = bar;
        });
        Curse chase = Blessing<Curse>("Chase", Curse.Rarity.Legendary);
        Blessing_TemporaryStatsPerDMG perHit = chase.gameObject.AddComponent<Blessing_TemporaryStatsPerDMG>();
        perHit.movementSpeedPerDMG = 0.01f;
        perHit.duration = 0.5f;
        me.curseHandler.ApplyCurse(chase, false, false);
        // The sound log is cleared after setup so that only sounds from the hits are counted.
        FMODUnity.RuntimeManager.PlayedOneShots.Clear();
        Frames(2);

        // A hit of 20 at 0.01 per damage adds 0.2 speed; the second hit of 10 adds 0.1, for 0.3 in
        // total.
        me.m_player2dSFX.PlayHit(Vector3.forward, 20f, 1f, null);
        Frames(10);
        me.m_player2dSFX.PlayHit(Vector3.forward, 10f, 1f, null);
        Frames(1);
        Assert.Equal(0.3f, me.stats.movementSpeedAdd, 4);
        BuffStackHandler bars = me.GetComponentInChildren<BuffStackHandler>();
        // Each hit has its own bar, with its amount shown as a percentage (0.2 → "20%").
        Assert.Equal(new[] { "20%", "10%" }, bars.buffs.Where(b => b.currentUIObject.activeSelf).Select(b => b.buffAmountText.text).OrderByDescending(t => t));
        // The first event path is played once hits have added speed.
        Assert.Contains(FMODUnity.RuntimeManager.PlayedOneShots, o => o.Path == "{af2b4588-aafe-431b-83c0-49d9c61f2c87}");
        Frames(20);
        // About half a second after the first hit its 0.2 has run out and the later hit's 0.1
        // remains; the second event path has not played yet.
        Assert.Equal(0.1f, me.stats.movementSpeedAdd, 4);
        Assert.DoesNotContain(FMODUnity.RuntimeManager.PlayedOneShots, o => o.Path == "{1fe7caab-22db-412e-88ff-e46bdff3b72f}");
        Frames(8);
        Assert.Equal(0f, me.stats.movementSpeedAdd, 4);
        // When the last boost runs out, the speed add returns to 0, the second event path plays
        // and no bar is left active.
        Assert.Contains(FMODUnity.RuntimeManager.PlayedOneShots, o => o.Path == "{1fe7caab-22db-412e-88ff-e46bdff3b72f}");
        Assert.DoesNotContain(bars.buffs, b => b.currentUIObject.activeSelf);
    }

    [Fact]
    public void TriggeredBlessingsOfOneTypeShareOneCooldown()
    {
        Match();
        Engine.BeginBuild();
        // The marker handler exists with its component disabled, so the test places markers itself
        // through PlaceMarkerAction.
        new GameObject("Markers", typeof(MarkerHandler)).GetComponent<MarkerHandler>().enabled = false;
        Engine.EndBuild();
        Player me = BuildPlayer("Player", true, root => Child("Cooldowns", root, typeof(BlessingCooldownHandler)));
        List<string> fired = new List<string>();
        foreach (string name in new[] { "Eagle", "Hawk" })
        {
            PlayerPlaceMarkerEvent trigger = Blessing<Curse>(name, Curse.Rarity.Rare).gameObject.AddComponent<PlayerPlaceMarkerEvent>();
            trigger.moveObjectToMarker = Child("Strike", trigger.transform).transform;
            me.curseHandler.ApplyCurse(trigger.GetComponent<Curse>(), false, false);
            // The listener goes on the component copied onto the player (the last one found), not
            // on the prefab's.
            me.GetComponentsInChildren<PlayerPlaceMarkerEvent>().Last().placeMarkerEvent.AddListener(() => fired.Add(name));
        }
        Frames(2);

        // The second marker is still within the shared cooldown, so neither blessing fires for it,
        // Hawk included.
        MarkerHandler.Instance.PlaceMarkerAction(new Vector3(5f, 0f, 5f), Vector3.up);
        MarkerHandler.Instance.PlaceMarkerAction(new Vector3(6f, 0f, 5f), Vector3.up);
        Assert.Equal(new[] { "Eagle" }, fired);
        // The triggered blessing moves its strike object to the marker point.
        Assert.Equal(new Vector3(5f, 0f, 5f), me.GetComponentInChildren<PlayerPlaceMarkerEvent>().moveObjectToMarker.position);
        // After 16 frames the cooldown has passed and the first blessing fires again.
        Frames(16);
        MarkerHandler.Instance.PlaceMarkerAction(new Vector3(7f, 0f, 5f), Vector3.up);
        Assert.Equal(new[] { "Eagle", "Eagle" }, fired);
    }

    [Fact]
    public void BulletBlessingsRideOnTheHandsShotsAndSpawnWhereTheyHit()
    {
        Match();
        Player me = BuildPlayer("Player", true);
        Curse spark = Blessing<Curse>("Spark", Curse.Rarity.Epic);
        // Both blessing parts sit on the same curse, so one ApplyCurse gives the player both.
        spark.gameObject.AddComponent<Blessing_AddObjectToBullet>().objectToAdd = new GameObject("Glow");
        Blessing_AddObjectToBulletHit hit = spark.gameObject.AddComponent<Blessing_AddObjectToBulletHit>();
        hit.objectToAdd = new GameObject("Crater");
        hit.leftRightAllowed = LeftRight.Left;
        me.curseHandler.ApplyCurse(spark, false, false);
        Frames(2);
        ProjectileHit bullet = new GameObject("Bullet", typeof(ProjectileHit)).GetComponent<ProjectileHit>();
        bullet.transform.position = new Vector3(0f, 1f, 3f);
        Gun gun = Child("Gun", m_prefabs.transform, typeof(Gun)).GetComponent<Gun>();

        me.SpawnProjectileAction(bullet, gun);
        // The per-bullet object is made a child of the bullet at the bullet's position.
        Assert.Equal("Glow(Clone)", bullet.transform.GetChild(0).name);
        Assert.Equal(new Vector3(0f, 1f, 3f), bullet.transform.GetChild(0).position);
        // The hit blessing hooked hitAction, and calling it places its object at the hit point,
        // facing along the hit normal.
        bullet.hitAction(new RaycastHit { point = new Vector3(0f, 1f, 9f), normal = Vector3.back });
        GameObject crater = GameObject.Find("Crater(Clone)");
        Assert.Equal(new Vector3(0f, 1f, 9f), crater.transform.position);
        Assert.Equal(Vector3.back, crater.transform.forward);

        // With a different weapon in the left hand, the hit object (limited to Left) is no longer
        // attached to the shot: the second bullet gets only the glow and no hitAction.
        me.m_weaponHandler.leftWeapon = Child("Pistol", m_prefabs.transform, typeof(Weapon)).GetComponent<Weapon>();
        ProjectileHit second = new GameObject("Bullet", typeof(ProjectileHit)).GetComponent<ProjectileHit>();
        me.SpawnProjectileAction(second, gun);
        Assert.Equal(1, second.transform.childCount);
        Assert.Null(second.hitAction);
    }

    [Fact]
    public void CharacterNumbersTurnMissingHealthIntoSpeedHealthAndRegenerationAndFireOnThresholds()
    {
        Match();
        List<string> fired = new List<string>();
        Player me = BuildPlayer("Player", true, root =>
        {
            GameObject rage = Child("Rage", root, typeof(CharacterNumber), typeof(CharacterNumberMoveSpeed), typeof(CharacterNumberMaxHp), typeof(CharacterNumberEvent));
            // The number is the player's missing health times 0.01, and it feeds the speed add,
            // the max-health add and the threshold event on the same object.
            rage.GetComponent<CharacterNumber>().numberOperations = new[] { new CharacterNumberInstance { numberSource = CharacterNumberInstance.NumberSource.MissingHp, numberMultiplier = 0.01f } };
            CharacterNumberEvent low = rage.GetComponent<CharacterNumberEvent>();
            low.condition = CharacterNumberEvent.Condition.MoreThan;
            low.number = 0.3f;
            low.correctEvent.AddListener(() => fired.Add("low"));
            low.falseEvent.AddListener(() => fired.Add("fine"));
            GameObject regeneration = Child("Regeneration", root, typeof(CharacterNumber), typeof(CharacterNumberHealthReg));
            // A constant of 20 is the healing per tick, every 0.5 s.
            regeneration.GetComponent<CharacterNumber>().numberOperations = new[] { new CharacterNumberInstance { constant = 20f } };
            regeneration.GetComponent<CharacterNumberHealthReg>().interval = 0.5f;
        });
        Frames(2);

        me.m_playerDeath.TakeDamage(Vector3.up * 80f, Vector3.zero);
        Frames(2);
        // Both adds show the same number, read at two decimals after the hit.
        Assert.Equal(0.52f, me.stats.movementSpeedAdd, 2);
        Assert.Equal(0.52f, me.stats.healthAdd, 2);
        Frames(30);
        // The number is above 0.3 after the hit, so correctEvent fires once, not on every frame.
        Assert.Equal(new[] { "low" }, fired);
        // The expected value is the 48 left after the hit plus one tick of 20 scaled by 1 / 1.52,
        // to one decimal.
        Assert.Equal(48f + 20f / 1.52f, me.m_playerDeath.health, 1);
        Frames(100);
        // Healing brings the number back to 0.3 or below, which fires falseEvent once.
        Assert.Equal(new[] { "low", "fine" }, fired);
        // The speed add keeps following missing health × 0.01 as the health changes.
        Assert.Equal((100f - me.m_playerDeath.health) * 0.01f, me.stats.movementSpeedAdd, 3);
    }

    [Fact]
    public void ASpellDropShowsTheEffectOfItsRarity()
    {
        WorldDrop drop = Make<WorldDrop>();
        List<string> shown = new List<string>();
        drop.rareEvent.AddListener(() => shown.Add("rare"));
        drop.epicEvent.AddListener(() => shown.Add("epic"));
        drop.legendaryEvent.AddListener(() => shown.Add("legendary"));

        // Common has no event of its own, so only three of the four rarities show an effect.
        foreach (Curse.Rarity rarity in new[] { Curse.Rarity.Common, Curse.Rarity.Epic, Curse.Rarity.Legendary, Curse.Rarity.Rare })
        {
            drop.Init(rarity);
        }
        Assert.Equal(new[] { "epic", "legendary", "rare" }, shown);
    }

    // Bomb mode: plant, defuse, money and the buy menu.

    [Fact]
    public void ALocallySpawnedPlayerGetsTheModesStartingItems()
    {
        Match();
        Pickup ammo = Item(50, "Ammo", Pickup.WeaponType.Ammo);
        // The spawn relay and the item giver both exist before any player spawns.
        Make<GM_SpawnPlayerAction>();
        Make<GM_PlayerSpawnWithItems>().items = new[] { new Loot { loot = ammo.gameObject, quanitity = 40 } };
        Frames(1);

        // The teammate is not the local player, so it gets nothing; the count is read only for the
        // local one.
        BuildPlayer("Teammate", false);
        Player me = BuildPlayer("Player", true);
        Frames(2);

        // The starting items are counted by item index: 40 of the ammo registered under index 50.
        Assert.Equal(40, me.m_inventory.GetPickupTypeCountInInventory(50));
    }

    // The boss fight.

    [Fact]
    public void TheBossFightPutsThePlayerInTheArenaAgainstAScaledBossThatChasesAndDiesToItsEvent()
    {
        Match();
        Player fallen = BuildPlayer("Player", true);
        Frames(2);
        Engine.BeginBuild();
        TheRing ring = new GameObject("Ring", typeof(TheRing)).GetComponent<TheRing>();
        // Filled gives the ring's unassigned references placeholders, as the program start does
        // for scene objects.
        Filled(ring.transform);
        ring.currentWhiteRingPosition = new Vector3(300f, 0f, 200f);
        // The arena is built hidden, so it and its boss wake only when the boss is enabled.
        BossFightHandler fight = Arena();
        GameObject arena = fight.transform.parent.gameObject;
        BossController controller = Boss(fight.challengeObject);
        // The boss body is scaled ×2 and, through Boss, has ten times the health.
        controller.scaleMultiplier = 2f;
        controller.healthBar = Child("Health Bar", m_prefabs.transform, typeof(HealthBar)).GetComponent<HealthBar>();
        controller.healthBar.fill = Child("Fill", controller.healthBar.transform).transform;
        // The boss spawn point is 10 m in front of the arena's origin.
        Child("Spawn", fight.challengeObject.transform, typeof(BossControllerSpawn)).transform.position = new Vector3(0f, 0f, 10f);
        BossControllerActionPhase phase = Child("Phase", fight.challengeObject.transform, typeof(BossControllerActionPhase)).GetComponent<BossControllerActionPhase>();
        BossControllerAction_Combination chase = Child("Chase", phase.transform, typeof(BossControllerAction_Combination)).GetComponent<BossControllerAction_Combination>();
        chase.completionTime = 100f;
        // The only phase action is to go towards the player, with a completion time long enough
        // that it keeps running for the whole test.
        chase.actions = new[] { new BossControllerAction_CombinationInstance { actionType = BossControllerAction_CombinationInstance.ActionType.GoToPlayer } };
        Engine.EndBuild();
        Frames(1);

        // The match player is removed first, so the arena player becomes the local player.
        Object.Destroy(fallen.gameObject);
        arena.GetComponentInParent<BossParent>().EnableBoss();
        Frames(3);

        Assert.True(BossFightHandler.IN_BOSS_FIGHT);
        Assert.Equal("Arena Player(Clone)", Player.localPlayer.name);
        // The arena is moved to the ring's current white-ring position.
        Assert.Equal(new Vector3(300f, 0f, 200f), arena.transform.position);
        Assert.Equal(18, ring.gameObject.layer);
        Player brute = Object.FindObjectsOfType<Player>().Single(p => p.name == "Brute(Clone)");
        Assert.Equal(2f, brute.transform.localScale.x);
        // healthMultiplier 10 on a base of 1 gives 10.
        Assert.Equal(10f, brute.stats.Health());
        // The chase action steers the boss's input towards the player's torso, within 5 degrees.
        Assert.True(Vector3.Angle(brute.input.inputMovementDirection, Player.localPlayer.m_torso.transform.position - brute.m_torso.transform.position) < 5f);
        HealthBar bar = Object.FindObjectOfType<HealthBar>();
        // The bar sits above the boss's head by 3 times its own scale.
        Assert.Equal(brute.m_head.transform.position.y + 3f * bar.transform.localScale.x, bar.transform.position.y, 3);
        int bossDied = 0;
        Object.FindObjectsOfType<BossController>().Single(c => c.bossUnit).deathEvent.AddListener(() => bossDied++);

        brute.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(2);
        // Half the damage vanishes into the huge multiplier, and the bar shows the share of health
        // left.
        Assert.Equal(0.35f, bar.fill.localScale.x, 2);
        brute.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(3);
        // The second hit kills the boss: its death event fires once and the bar is hidden.
        Assert.Equal(1, bossDied);
        Assert.False(bar.gameObject.activeSelf);

        // The one-second death timer has long run out after 100 frames, and it shows its end text.
        Frames(100);
        Assert.Equal("TIMES UP", Object.FindObjectOfType<DeathTimer>().text.text);
        // The expected health of the arena player is 100 − 10 × 0.65, to three decimals.
        Assert.Equal(100f - 10f * 0.65f, Player.localPlayer.m_playerDeath.health, 3);
    }

    [Fact]
    public void ABossPhaseRepeatsItsActionsUntilTheBossHealthFallsToItsShareAndItsAddsStartAtTheirPoints()
    {
        Match();
        BuildPlayer("Player", true);
        BossController controller = Boss(new GameObject("Boss"));
        BossControllerActionPhase phase = Child("Phase", controller.transform, typeof(BossControllerActionPhase)).GetComponent<BossControllerActionPhase>();
        // The phase ends once the boss's health is at or below 50%; with Or, any one condition is
        // enough.
        phase.conditions = new[] { new PhaseCondition { conditionType = PhaseCondition.ConditionType.HealthAtOrBelow, healthPercentage = 0.5f } };
        phase.groupInteraction = BossControllerActionPhase.MultipleConditionInteraction.Or;
        BossControllerAction_Combination roar = Child("Roar", phase.transform, typeof(BossControllerAction_Combination)).GetComponent<BossControllerAction_Combination>();
        int roars = 0;
        roar.actions = new[] { new BossControllerAction_CombinationInstance { actionType = BossControllerAction_CombinationInstance.ActionType.UnityEvent, unityEvent = Event(() => roars++) } };
        // One frame lets the phase and its action start before the boss does.
        Frames(1);

        controller.StartBoss(new Vector3(0f, 0f, 10f), Vector3.back);
        Frames(10);
        // The roar action repeats while the phase runs; the range allows for how often it gets to
        // repeat in 10 frames.
        Assert.InRange(roars, 5, 10);
        controller.bossUnit.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(4);
        int afterHit = roars;
        Frames(10);
        // After the hit the health is under half, so the phase has stopped and no more roars are
        // counted.
        Assert.Equal(afterHit, roars);
        roar.completionType = BossControllerAction_Combination.CompletionType.Time;
        // With a time completion, the action is inactive two frames after the phase's actions are
        // started again.
        phase.StartCoroutine(phase.DoActions());
        Frames(2);
        Assert.False(roar.isActive);

        SpawnBossAds adds = Make<SpawnBossAds>();
        adds.bossController = controller;
        // Each ShootPosition child is a point where one add starts.
        Child("Left", adds.transform, typeof(ShootPosition)).transform.position = new Vector3(-5f, 0f, 0f);
        Child("Right", adds.transform, typeof(ShootPosition)).transform.position = new Vector3(5f, 0f, 0f);
        adds.Go();
        Frames(3);
        // The adds are new boss controllers, other than the main one, whose units stand at the two
        // points' x.
        Assert.Equal(new[] { -5f, 5f }, Object.FindObjectsOfType<BossController>().Where(c => c != controller).Select(c => c.bossUnit.transform.position.x).OrderBy(x => x));
    }

    // The training range.

    [Fact]
    public void TheRangeRespawnsItsDummyAfterEachKillAndItsCannonPlaysItsIntroThenLaunchesThreeDummiesAlongItsBarrel()
    {
        // Console output during entry is captured so that any logged exception fails the test.
        string log = Logged(() =>
        {
            EnterTrainingRange();
            Frames(3);
        });
        Player dummy = Dummies("player(Clone)").Single().GetComponent<Player>();
        // The dummy is spawned at height 100.
        Assert.Equal(100f, dummy.transform.position.y);
        dummy.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(2);
        Assert.Equal("YOU KILLED A TARGET DUMMY", InventoryUI.KillFeedback.youKilledText.text);
        // The spawner's kill count rises with each dummy killed.
        Assert.Equal(1, PlayerDummySpawner.CurrentKills);
        // After 150 frames the spawner has put a new dummy in, so two objects of that name exist.
        Frames(150);
        Assert.Equal(2, Dummies("player(Clone)").Length);

        // Fire is clicked twice, through the program's commands; the first click plays the
        // cannon's intro state.
        Program.Execute("click Fire");
        Program.Execute("click Fire");
        Assert.Equal("CannonBoop1", PlayedState(Object.FindObjectOfType<TargetLauncher>().GetComponentInChildren<Animator>()));
        // No dummy is launched during the intro; they then appear one at a time until there are
        // three.
        Frames(30);
        Assert.Empty(Dummies());
        Frames(10);
        Assert.Single(Dummies());
        Frames(80);
        Assert.Equal(3, Dummies().Length);
        // Each launched dummy's hip is past 1 on z, so it has moved out along the barrel.
        Assert.All(Dummies(), d => Assert.True(d.GetComponentInChildren<Hip>().transform.position.z > 1f));
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void TheTimeTrialTimesKillingEveryDummyCountsKillsAndKeepsTheBestTime()
    {
        Damagable[] targets = null;
        // Declared first, because a lambda that refers to its own variable needs that variable
        // assigned before it is written.
        UnityAction<Scene, LoadSceneMode> build = null;
        build = (scene, mode) =>
        {
            if (scene.name != "TrainingRange")
            {
                return;
            }
            // The handler removes itself, so later scene loads do not add targets again.
            SceneManager.sceneLoaded -= build;
            TimeTrail trial = Object.FindObjectOfType<TimeTrail>();
            // The targets are added under the trial's populate transform while the scene loads,
            // before the trial starts and reads them.
            targets = Enumerable.Range(0, 2).Select(i => Child("Target", trial.populateArrayFromTransform, typeof(Damagable)).GetComponent<Damagable>()).ToArray();
            foreach (Damagable target in targets)
            {
                target.health = 10f;
                target.outOfLiveEvent.AddListener(trial.GetComponent<ShowKill>().GetKill);
            }
        };
        SceneManager.sceneLoaded += build;
        EnterTrainingRange();
        TimeTrail trail = Object.FindObjectOfType<TimeTrail>();
        Frames(24);
        // With no saved time, the best shows its default.
        Assert.Equal("BEST: 999", trail.best.text);

        targets[0].TakeDamage(Vector3.up * 20f, Vector3.zero);
        // The second hit lands on an already dead target; the kill count below shows that it does
        // not count again.
        targets[0].TakeDamage(Vector3.up * 20f, Vector3.zero);
        Assert.Equal("YOU KILLED A TARGET DUMMY", InventoryUI.KillFeedback.youKilledText.text);
        Frames(25);
        targets[1].TakeDamage(Vector3.up * 20f, Vector3.zero);
        Frames(25);
        Assert.Equal(2, ShowKill.TotalKills);
        // Two kills give a total of 2 and a time of 1.00, which is saved as the best.
        Assert.Equal("1.00", trail.text.text);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Best"), 3);
    }

    // The modes' server paths in a running match that the start joins from the menu.

    [Fact]
    public void AnOnlineAltarSpendsSoulsOnRequestsToSummonABlessingCleanseACurseAndReviveATeammate()
    {
        Curse swift = null, old = null;
        TABGPlayerClient local = Online(setup: () =>
        {
            swift = Blessing<Curse>("Swiftness", Curse.Rarity.Rare);
            swift.statDescriptions = new[] { new CurseStatDescription { isPositive = true, amount = "+20%", value = "SPEED" } };
            old = Blessing<Curse>("Old", Curse.Rarity.Common);
            // The database holds two curses (Rot at 0, Old at 1) and one blessing, so every roll
            // can only give Swiftness.
            Database(new[] { Blessing<Curse>("Rot", Curse.Rarity.Common), old }, new[] { swift });
        });
        Player me = Player.localPlayer;
        BlessingsMenu menu = me.BlessingMenu;
        Pickup souls = Object.Instantiate(Item(0, "Soul", Pickup.WeaponType.Instant));
        souls.m_quanitity = 5;
        me.m_inventory.PickupItem(souls);
        // The local player carries Old, the curse that cleansing removes later.
        me.curseHandler.ApplyCurse(old, false, true);
        OtherPlayerJoins(6, local.GroupIndex, "Mate");
        // Reviving is requested while the teammate is still alive, and no souls are spent.
        me.GetComponent<NetworkPlayer>().RequestSummonFriendsBackToLife();
        Assert.Equal(5, me.m_inventory.GetCountOfSoulsInInventory());
        Dies(6);
        // The altar is placed 2 m in front of the camera, where the interaction check finds it.
        new GameObject("Altar", typeof(BoxCollider), typeof(Altar)).transform.position = me.GetComponentInChildren<Camera>().transform.TransformPoint(0f, 0f, 2f);
        Frames(2);
        Assert.Equal("PRESS [ E ] TO SUMMON BACK YOUR FRIENDS", me.m_interactionHandler.m_promptText);

        Press("E");
        Assert.True(BlessingsMenu.IsOpen);
        // Each of the three rolled slots comes from the only blessing in the database.
        Assert.Equal(new[] { swift, swift, swift }, menu.randomRolledBlessings);
        Program.Click("m_BlessButton");
        // Back returns from the blessing view to the altar's main menu, which stays open; Close
        // then shuts the whole menu.
        Program.Click("Back");
        Assert.True(menu.menuObject.activeSelf);
        Program.Click("Close");
        Assert.False(BlessingsMenu.IsOpen);
        Press("E");
        Program.Click("m_BlessButton");
        Frames(1);
        Transform cell = menu.gridObject.transform.GetChild(1);
        Assert.Equal("Rare", cell.Find("Rarity").GetComponent<TextMeshProUGUI>().text);
        ExecuteEvents.Execute(cell.gameObject, new PointerEventData(null), ExecuteEvents.pointerEnterHandler);
        Assert.Equal("Swiftness", menu.blessingStatsHover.blessingName.text);
        Program.Click("RolledCell1");
        Frames(1);
        // Choosing a rolled blessing opens the slot picker, and a slot click sends the request.
        Assert.True(menu.slotsObject.activeInHierarchy);
        Program.Click("SlotCell2");
        Assert.Equal(new byte[] { local.PlayerIndex, 2, 0 }, Sent(OperationCode.RpcSendMessageToOthers, (byte)RpcCode.RequestChangeBlessing));
        Press("E");
        Program.Click("m_CleanseButton");
        Program.Click("m_cell(Clone)");
        // Cleansing sends the player index and the curse index 1, which is Old. Souls drop from 5
        // to 1 over the blessing and the cleanse.
        Assert.Equal(new byte[] { local.PlayerIndex, 1 }, Sent(OperationCode.RpcSendMessageToOthers, (byte)RpcCode.RequestWithToSoulExchange));
        Assert.Equal(1, me.m_inventory.GetCountOfSoulsInInventory());
        Press("E");
        Program.Click("m_ReviveButton");
        // Only the dead teammate, Mate, is listed for revival.
        Assert.Equal("Mate", GameObject.Find("m_cell(Clone)").GetComponentInChildren<TextMeshProUGUI>().text);
        Program.Click("m_cell(Clone)");
        // The revive request ends with the teammate's index 6 and spends the last soul, and the
        // menu closes.
        Assert.Equal(new byte[] { 0, 0, 0, 0, 6 }, Sent(OperationCode.RpcSendMessageToOthers, (byte)RpcCode.RequestResurrection));
        Assert.Equal(0, me.m_inventory.GetCountOfSoulsInInventory());
        Assert.False(BlessingsMenu.IsOpen);
    }

    [Fact]
    public void TheServersSoulDropBlessingCleansingAndSpellDropReachTheMatch()
    {
        Curse old = null;
        TABGPlayerClient local = Online(setup: () =>
        {
            old = Blessing<Curse>("Old", Curse.Rarity.Common);
            Database(new[] { Blessing<Curse>("Rot", Curse.Rarity.Common), old }, new Curse[0]);
        });
        Player me = Player.localPlayer;
        Item(0, "Soul", Pickup.WeaponType.Instant);
        Item(21, "Blessing of Toughness", Pickup.WeaponType.Blessing, typeof(BlessingPickup)).GetComponent<BlessingPickup>().currentBlessing = Blessing<Curse>("Toughness", Curse.Rarity.Epic);
        Item(30, "Bandage", Pickup.WeaponType.Instant);

        ServerSends(EventCode.SOUL_DROP, w =>
        {
            w.Write((byte)6);
            WriteV3(w, new Vector3(4f, 1f, 4f));
            // The drop is created with network index 77 and becomes the item registered under
            // index 0, the Soul.
            w.Write(77);
        });
        Assert.Equal(0, Object.FindObjectsOfType<Pickup>().Single(p => p.NetworkIndex == 77).m_itemIndex);

        ServerSends(EventCode.BLESSING, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write(21);
            w.Write(-1);
            w.Write(-1);
        });
        // The blessing message fills the three slots in order, with -1 for an empty slot; slot 0
        // becomes Toughness.
        Assert.Equal(new[] { 21, -1, -1 }, local.GetBlessings());
        Assert.Equal("Toughness", me.curseHandler.currentBlessings[0].curseName);

        me.curseHandler.ApplyCurse(old, false, true);
        // The client also records curse index 1 (Old), so the cleanse can be checked on both the
        // client and the player.
        local.AddCurse(1);
        ServerSends(EventCode.CURSE_CLEANSED, w => w.Write(new byte[] { local.PlayerIndex, 1 }));
        Assert.Empty(local.GetCurses());
        Assert.Empty(me.curseHandler.currentCurses);

        Vector3 ahead = me.GetComponentInChildren<Camera>().transform.TransformPoint(0f, 0f, 2f);
        ServerSends(EventCode.SPELL_SPAWNED, w =>
        {
            w.Write(5);
            WriteV3(w, ahead);
            // The spell drop appears at the given point with the given rarity, under network index
            // 5.
            w.Write((byte)Curse.Rarity.Epic);
        });
        WorldDrop drop = Object.FindObjectsOfType<WorldDrop>().Single(d => d.NetworkIndex == 5);
        Assert.Equal(ahead, drop.transform.position);
        Frames(1);
        Press("E");
        // The interaction sends the player index followed by the drop's index 5 as a four-byte
        // int.
        Assert.Equal(new byte[] { local.PlayerIndex, 5, 0, 0, 0 }, Sent(OperationCode.RpcSendMessageToOthers, (byte)RpcCode.TrapMessage));
        int opened = 0;
        drop.openEvent.AddListener(() => opened++);
        ServerSends(EventCode.SPELL_PICKED, w =>
        {
            w.Write(5);
            w.Write((byte)1);
            w.Write(30);
            w.Write(88);
            // The pick message opens drop 5 and creates item 30 (Bandage) as network object 88,
            // quantity 2, at the drop's position.
            w.Write(2);
        });
        Assert.Equal(1, opened);
        Pickup bandage = Object.FindObjectsOfType<Pickup>(true).Single(p => p.NetworkIndex == 88);
        Assert.Equal(30, bandage.m_itemIndex);
        Assert.Equal(2, bandage.m_quanitity);
        Assert.Equal(ahead, bandage.transform.position);
    }

    [Fact]
    public void BombModeSendsThePlantDefuseAndItsStopAndPlaysOutTheServersPlantDefuseAndRoundEnd()
    {
        TABGPlayerClient local = Online("m_BombGameModeButton");
        Assert.Equal(GameMode.Bomb, PhotonServerHandler.instance.CurrentGameMode);
        Player me = Player.localPlayer;
        Transform eye = me.GetComponentInChildren<Camera>().transform;
        int lost = 0;
        GM_LoseRound.instance.unityEvent.AddListener(() => lost++);
        GameObject site = new GameObject("Site", typeof(BoxCollider), typeof(BombSiteInteractable));
        site.transform.position = eye.TransformPoint(0f, 0f, 2f);
        Frames(2);
        // Without a bomb in the inventory the site shows only a hint.
        Assert.Equal("Where is the bomb?", me.m_interactionHandler.m_promptText);
        me.m_inventory.PickupItem(Object.Instantiate(Item(0, "Bomb", Pickup.WeaponType.Instant)));
        Frames(1);
        Assert.Equal("PRESS [ E ] TO PLANT BOMB", me.m_interactionHandler.m_promptText);

        Press("E");
        byte[] plant = Sent(OperationCode.RouteToServer, (byte)TABG_SubOpCodes.PlantBomb);
        // The plant request carries the client's player position as three floats.
        Assert.Equal(new[] { local.PlayerPosition.x, local.PlayerPosition.y, local.PlayerPosition.z }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(plant, i * 4)));
        Object.Destroy(site);
        Vector3 spot = eye.TransformPoint(0f, 0f, 1.5f);
        ServerSends(EventCode.BOMB_PLANTED, w =>
        {
            w.Write(local.PlayerIndex);
            WriteV3(w, spot);
            w.Write(40f);
        });
        // The planted bomb appears at the server's position, and the timer takes the 40 s from the
        // message.
        GameObject bomb = GameObject.Find("m_BombPlantedDrop(Clone)");
        Assert.Equal(spot, bomb.transform.position);
        Assert.Equal("00:40", GM_Timer.instance.testsToUpdate[0].text);
        Press("E");
        // Sent takes the last request and fails if none exists, so this shows that a defuse start
        // was sent, with an empty payload.
        Assert.Empty(Sent(OperationCode.RouteToServer, (byte)TABG_SubOpCodes.StartDefuse));

        ServerSends(EventCode.BOMB_START_DEFUSE, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write(5f);
        });
        DefuseBombBehaviour defuse = me.GetComponent<DefuseBombBehaviour>();
        Assert.True(defuse.isDefusing);
        Frames(10);
        Assert.Equal("DEFUSING THE BOMB", me.GetComponentInChildren<ProgressBar>().text.text);
        // No stop request has been sent while the player stands still.
        Assert.DoesNotContain(PhotonServerStandIn.CustomOperations, o => o.Code == (byte)OperationCode.RouteToServer && (byte)o.Parameters[19] == (byte)TABG_SubOpCodes.StopDefuse);
        // Moving 10 m away ends the defuse from the client's side, and it sends a stop with an
        // empty payload.
        me.MovePlayer(Vector3.back * 10f, true);
        Assert.Empty(Sent(OperationCode.RouteToServer, (byte)TABG_SubOpCodes.StopDefuse));
        ServerSends(EventCode.BOMB_STOP_DEFUSE, w => w.Write(local.PlayerIndex));
        // Only the server's stop message clears isDefusing.
        Assert.False(defuse.isDefusing);

        // The other group wins by explosion: the bomb object is removed, an explosion appears
        // where it lay, the timer clears and the lose-round hook fires.
        ServerSends(EventCode.GAME_STATE_CHANGED, w => w.Write(new byte[] { (byte)GameState.RoundOver, (byte)(local.GroupIndex + 1), (byte)RoundOverCause.BombExploded }));
        Frames(1);
        Assert.True(bomb == null);
        Assert.Equal(spot, GameObject.Find("m_BombExplosion(Clone)").transform.position);
        Assert.Equal("00:00", GM_Timer.instance.testsToUpdate[0].text);
        Assert.Equal(1, lost);
    }

    [Fact]
    public void BombModeTakesItsMoneyAndScoresFromTheServerWhichSellsTheGunsOfTheShopThatBOpens()
    {
        TABGPlayerClient local = Online("m_BombGameModeButton");
        Pickup ammo = Item(51, "Ammo", Pickup.WeaponType.Ammo);
        Pickup rifle = Item(50, "Rifle", Pickup.WeaponType.Weapon, typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(Recoil), typeof(Gun), typeof(Weapon));
        rifle.GetComponent<Gun>().m_ammoType = ammo.gameObject;
        Child("Muzzle", rifle.transform, typeof(ShootPosition));
        Child("Grip", rifle.transform, typeof(RightHandPos));
        CA_ShopGunRow rows = Object.FindObjectOfType<CA_BuyMenu>().GetComponentInChildren<CA_ShopGunRow>(true);
        rows.shopItems = new[]
        {
            new CA_ShopItem { itemType = CA_ShopItem.ItemType.Category, categoryName = "RIFLES" },
            new CA_ShopItem { item = rifle.gameObject, cost = 300 },
        };
        TextMeshProUGUI money = Object.FindObjectOfType<GM_MoneyText>().GetComponent<TextMeshProUGUI>();
        // Money shows $0 before the server says otherwise.
        Assert.Equal("$0", money.text);

        ServerSends(EventCode.MONEY_CHANGED, w =>
        {
            w.Write((byte)2);
            w.Write((byte)(local.PlayerIndex + 1));
            w.Write(999);
            w.Write(local.PlayerIndex);
            // The message lists two players; only the local player's amount, 800, is shown.
            w.Write(800);
        });
        Assert.Equal("$800", money.text);
        Press("B");
        Assert.True(rows.gameObject.activeInHierarchy);
        Assert.Equal("RIFLES", rows.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
        Transform row = rows.transform.GetChild(1);
        // The row shows the item's name in capitals and its cost; the icon stays off, as the item
        // has no sprite.
        Assert.Equal("RIFLE", row.Find("Name").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("$300", row.Find("Cost").GetComponent<TextMeshProUGUI>().text);
        Assert.False(row.Find("Icon").GetComponent<Image>().enabled);
        Program.Click(row.name);
        byte[] buy = Sent(OperationCode.RouteToServer, (byte)TABG_SubOpCodes.BuyWeapon);
        // The buy request carries the cost as a float, then the item index 50, the ammo index 51
        // and two zeros as ints.
        Assert.Equal(new[] { 300f, 50f, 51f, 0f, 0f }, Enumerable.Range(0, 5).Select(i => i == 0 ? BitConverter.ToSingle(buy, 0) : BitConverter.ToInt32(buy, i * 4)));
        // Money changes only on the server's reply, not on the request.
        Assert.Equal("$800", money.text);
        Press("M");
        Assert.False(rows.gameObject.activeInHierarchy);

        ServerSends(EventCode.PLAYER_GUN_PURCHASE, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write(300f);
            // The purchase reply names the rifle, its ammo type and 60 rounds; the rifle goes into
            // the first weapon slot.
            w.Write(new[] { 50, 51, 60, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
        });
        Frames(2);
        Assert.Equal(50, Player.localPlayer.m_inventory.WeaponSlot01.Slot01.WeaponInSlot.m_itemIndex);
        Assert.Equal(60, Player.localPlayer.m_inventory.GetPickupTypeCountInInventory(51));

        ServerSends(EventCode.SCORES, w => w.Write(new byte[] { 2, 1, 1, 3, 1, 0, 1 }));
        Assert.Equal("1", GM_PointCounter.instance.bluePointCounterTexts[0].text);
        // The scores message sets blue to 1 and red to 2 on the point counter's texts.
        Assert.Equal("2", GM_PointCounter.instance.redPointCounterTexts[0].text);
    }

    [Fact]
    public void BrawlOpensOnlyTheLocalTeamsDoorsAndItsEndShowsTheWinnersOnThePodiumThenTheMenu()
    {
        TABGPlayerClient local = Online("m_BrawlGameModeButton");
        Assert.Equal("Brawl", SceneManager.GetActiveScene().name);
        OtherPlayerJoins(6, local.GroupIndex, "Mate");
        OtherPlayerJoins(7, (byte)(local.GroupIndex + 1), "Rival");
        Engine.BeginBuild();
        Transform[] doors = new[] { local.GroupIndex, local.GroupIndex + 1 }.Select(team =>
        {
            GameObject house = new GameObject("House", typeof(BrawlSpawnHouseTag));
            // m_TeamID is set by reflection, as a serialized field would be; the first house
            // belongs to the local team and the second to another team.
            SetField(house.GetComponent<BrawlSpawnHouseTag>(), "m_TeamID", team);
            CodeAnimationTABG door = Child("Door", house.transform, typeof(MapDoorTAG), typeof(CodeAnimationTABG)).GetComponent<CodeAnimationTABG>();
            door.playOnAwake = false;
            door.animationType = CodeAnimationTABG.AnimationType.Position;
            // A door rises from 0 to 3 over one second of its linear curve, along y only.
            door.curve = AnimationCurve.Linear(0f, 0f, 1f, 3f);
            door.useX = door.useZ = false;
            return door.transform;
        }).ToArray();
        BrawlLootSelector selector = Object.FindObjectOfType<BrawlLootSelector>();
        selector.lootPresets = new[] { new BrawlLootPreset { highLoots = Preset("Shotgun", "Sniper"), lowLoots = Preset("Pistol") } };
        // Each house (team and solo) gets one loot spot under a High parent and one under a Low
        // parent.
        LootTAG[][] tags = new[] { selector.teamLootParent, selector.soloLootParent }.Select(house => new[] { "High", "Low" }
            .Select(tier => Child("Spot", Child(tier, house).transform, typeof(LootTAG)).GetComponent<LootTAG>()).ToArray()).ToArray();
        Engine.EndBuild();
        BattleCameraTAG battleCamera = Object.FindObjectOfType<BattleCameraTAG>();
        Camera view = battleCamera.GetComponentInChildren<Camera>(true);
        Transform podiumView = GetField<Transform>(battleCamera, "m_PodiumPosition");
        podiumView.position = new Vector3(50f, 5f, 0f);
        ScorePodiumHandler podium = Object.FindObjectOfType<ScorePodiumHandler>();
        float scoreboard = 0f;
        PhotonServerHandler.instance.AddShowScoreBoardAction(seconds => scoreboard = seconds);

        ServerSends(EventCode.GAME_STATE_CHANGED, w => w.Write((byte)GameState.OpenDoors));
        Frames(60);
        // Only the local team's door opens to 3; the other team's stays at 0.
        Assert.Equal(new[] { 3f, 0f }, doors.Select(d => d.localPosition.y));
        Assert.Contains(tags[0][0].GetLoot()[0].loot.name, new[] { "Shotgun", "Sniper" });
        Assert.Equal(new[] { "Pistol" }, tags[0].Skip(1).Concat(tags[1].Skip(1)).Select(t => t.GetLoot()[0].loot.name).Distinct());
        // High spots draw from the high loot and low spots from the low loot, and both high spots
        // share the same loot result.
        Assert.Same(tags[0][0].GetLoot(), tags[1][0].GetLoot());
        Assert.Equal(GameState.Started, ClientGameHandler.CurrentGameState);
        TextMeshProUGUI lives = InventoryUI.instance.GetComponentsInChildren<TextMeshProUGUI>(true).Single(t => t.name == "m_LivesLeftText");
        OtherPlayerJoins(8, (byte)(local.GroupIndex + 2), "Late");
        // The late player is in another group and does not change the count; the teammate's death
        // lowers it to 0.
        Assert.Equal("Lives Left: 1", lives.text);
        Dies(6);
        Assert.Equal("Lives Left: 0", lives.text);

        ServerSends(EventCode.GAME_STATE_CHANGED, w => w.Write(new byte[] { (byte)GameState.Ended, local.GroupIndex }));
        Assert.True(PhotonServerHandler.instance.GameEnded);
        // Winning as the local group shows first place.
        Assert.Equal("# 1", InventoryUI.instance.GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.name == "PlacementText").text);
        Frames(500);
        Assert.False(view.gameObject.activeSelf);
        Frames(10);
        // After the end the local player is removed and the battle camera is switched back on.
        Assert.True(Player.localPlayer == null);
        Assert.True(view.gameObject.activeSelf);
        // The handler is asked to show the scoreboard for 5 seconds, and the podium shows the
        // winning group's two names.
        Assert.Equal(5f, scoreboard);
        Assert.Equal(new[] { local.PlayerName, "Mate" }, podium.GetComponentsInChildren<TextMeshPro>().Select(t => t.text));
        Frames(250);
        // The camera moves to the podium view, then the game loads build index 5 and after that
        // returns to the menu at index 0.
        Assert.Equal(podiumView.position, view.transform.position);
        Assert.Equal(5, SceneManager.GetActiveScene().buildIndex);
        Frames(250);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheServerSendsTheDeadLocalPlayerToTheBossFightWhoseResultGoesBackAndItsRespawnReturnsThePlayer()
    {
        TABGPlayerClient local = Online();
        BossFightHandler fight = Object.FindObjectOfType<BossParent>().GetComponentInChildren<BossFightHandler>(true);

        // The player dies to no one, with a spectate value one below byte.MaxValue; this is what
        // leads to the boss fight.
        Dies(local.PlayerIndex, byte.MaxValue - 1);
        Frames(280);
        // The switch comes only after a delay: nothing has happened by frame 280, and the fight is
        // on by frame 310.
        Assert.False(BossFightHandler.IN_BOSS_FIGHT);
        Frames(30);
        Assert.True(BossFightHandler.IN_BOSS_FIGHT);
        // In the fight the game leaves network-match mode and removes the network player object;
        // the boss-arena player is local.
        Assert.False(PhotonServerConnector.IsNetworkMatch);
        Assert.True(local.PlayerObject == null);
        Assert.Equal("m_BossPlayer(Clone)", Player.localPlayer.name);

        Player.localPlayer.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(60);
        Player.localPlayer.m_playerDeath.TakeDamage(Vector3.up * 1000f, Vector3.zero);
        Frames(300);
        Assert.True(PhotonServerConnector.IsNetworkMatch);
        // Two deaths in the arena end the fight; the result is sent back once the network match
        // resumes.
        Assert.Equal(new byte[] { 1, 0 }, Sent(OperationCode.RpcSendMessageToOthers, (byte)RpcCode.SendBossResult));

        ServerSends(EventCode.RESPAWN_FROM_BOSS, w =>
        {
            w.Write(new byte[] { 1, local.PlayerIndex, local.GroupIndex });
            w.Write(100f);
            WriteV3(w, new Vector3(1f, 2f, 3f));
            w.Write(0f);
            w.Write(byte.MaxValue);
        });
        // The respawn ends the fight and makes the network player object local again, at the
        // fight's current player position, not at the position in the message.
        Assert.False(BossFightHandler.IN_BOSS_FIGHT);
        Assert.Same(local.PlayerObject, Player.localPlayer.gameObject);
        Assert.Equal(fight.GetCurrentPlayerPosition(), local.PlayerObject.transform.position);
        Assert.False(local.IsDead);
        Frames(150);
        // After the respawn the player is put into skydiving.
        Assert.True(local.PlayerObject.GetComponent<Skydiving>().enabled);
    }

    private static GameObject[] Spawned()
    {
        // Adds are found by their clone name, so objects from other tests or prefabs never count.
        return Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Add(Clone)").ToArray();
    }

    private static GM_UI_TogglerObject MakeToggled(string name, GM_UI_TogglerObject.DisableType type, params string[] keys)
    {
        GM_UI_TogglerObject toggled = Make<GM_UI_TogglerObject>(name);
        toggled.disableType = type;
        toggled.keys = keys;
        // Every object gets its own event, so a Custom object's event can be replaced without
        // touching another's.
        toggled.turnOffEvent = new UnityEvent();
        return toggled;
    }

    private static UnityEvent Event(UnityAction action)
    {
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(action);
        return unityEvent;
    }

    /// <summary>An offline match: the match scene's offline roots, an empty loot database and an inactive holder of prefabs.</summary>
    private void Match()
    {
        // A new input actions object and the offline and no-fight flags are set so that the match
        // starts like a fresh one.
        TABGInput.PlayerActions.Instance = new TABGInput.PlayerActions();
        PhotonServerConnector.SetNetworkMatch(false);
        BossFightHandler.IN_BOSS_FIGHT = false;
        OfflineMatchRoots();
        // A new loot database is registered over m_loot, so items added later by Item are found by
        // index.
        LootDatabase loot = ScriptableObject.CreateInstance<LootDatabase>();
        SetField(loot, "m_items", m_loot);
        Resources.Register("LootDatabase", loot);
        // An empty equipable database is registered so that code loading it finds one.
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        m_prefabs = new GameObject("Prefabs");
        m_prefabs.SetActive(false);
    }

    /// <summary>
    /// Starts as a run does (ProgramTests.StartAndEnterMatch, Steam started for the party) and enters a match from the
    /// menu: battle royale from the start control, or the mode of a game-mode button. The loot database and the prefab
    /// holder are the test's, kept across the load; setup runs before the menu wakes (the test's curse database). The
    /// local player's parts keep their pose, as no ground holds them here, and the weapon strip gets its entry, as its
    /// prefab holds it. The run is left when the test ends.
    /// </summary>
    private TABGPlayerClient Online(string modeButton = null, Action setup = null)
    {
        m_online = true;
        // The online path needs Steam initialized; Online only checks this, it does not start
        // Steam.
        Assert.True(SteamManager.Initialized);
        PhotonServerConnector.GoOffline();
        Program.Start();
        m_prefabs = new GameObject("Prefabs");
        m_prefabs.SetActive(false);
        // The prefab holder must survive the menu-to-match scene load, or the items registered in
        // m_loot would be destroyed.
        Object.DontDestroyOnLoad(m_prefabs);
        LootDatabase loot = ScriptableObject.CreateInstance<LootDatabase>();
        SetField(loot, "m_items", m_loot);
        Resources.Register("LootDatabase", loot);
        // Setup runs after the databases are registered and before the frames in which the menu
        // wakes, so a curse database it registers is the one loaded.
        setup?.Invoke();
        Frames(10);
        // A ticket is requested before connecting; the frame after lets the request complete.
        PhotonServerConnector.Instance.RequestSteamTicket(ticket => { }, out uint handle);
        Frames(1);
        PhotonServerConnector.Instance.TryConnect("EU");
        Frames(10);
        Program.Click(modeButton ?? "Ready");
        // Up to 30 frames are spent waiting for the active scene to leave build index 0, the menu,
        // stopping as soon as the match loads.
        for (int i = 0; i < 30 && SceneManager.GetActiveScene().buildIndex == 0; i++)
        {
            Frames(1);
        }
        foreach (Rigidbody part in PhotonServerHandler.instance.PlayerObject.GetComponentsInChildren<Rigidbody>(true))
        {
            // With no ground in the test scene, kinematic parts keep the player's pose instead of
            // letting it fall.
            part.isKinematic = true;
        }
        Frames(30);
        WeaponHUD strip = InventoryUI.instance.GetComponentInChildren<WeaponHUD>(true);
        strip.weaponObjectPrefab = Child("Strip Entry", m_prefabs.transform, typeof(WeaponHUDObject));
        // The strip's entry prefab is made here because the strip's own prefab would hold it;
        // Filled fills its references.
        Filled(strip.weaponObjectPrefab.transform);
        return PhotonServerHandler.instance.LocalPlayer;
    }

    /// <summary>Presses and releases the key through the start's commands.</summary>
    private static void Press(string key)
    {
        // The key is sent through the program's command queue, with a frame's wait after down and
        // after up, so the game reads one press.
        Program.Execute("key " + key + " down");
        Program.Execute("wait 1");
        Program.Execute("key " + key + " up");
        Program.Execute("wait 1");
    }

    /// <summary>The payload of the client's last request of the operation and sub-operation, once the frames have sent it.</summary>
    private static byte[] Sent(OperationCode operation, byte sub)
    {
        Frames(2);
        // The sub-operation is read from parameter key 19. Last throws when no matching request
        // exists, so a missing request fails the test.
        var request = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)operation && (byte)o.Parameters[19] == sub);
        // Route-to-server requests keep their payload under key 17, the others under key 18.
        return (byte[])request.Parameters[operation == OperationCode.RouteToServer ? (byte)17 : (byte)18];
    }

    /// <summary>The player dies to no one, with no follow-up view for the local player unless spectate says one.</summary>
    private static void Dies(byte index, byte spectate = byte.MaxValue)
    {
        ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            // The killer is byte.MaxValue, meaning no killer; the spectate value is passed on
            // unchanged.
            w.Write(new byte[] { index, byte.MaxValue, spectate, 0 });
            w.Write(0);
            w.Write(false);
        });
    }

    /// <summary>A loot database item: a prefab with its Pickup, registered under its index.</summary>
    private Pickup Item(int index, string name, Pickup.WeaponType type, params Type[] components)
    {
        // The caller's components come first, then the collider, rigidbody and Pickup that every
        // item has.
        Pickup item = Child(name, m_prefabs.transform, components.Concat(new[] { typeof(BoxCollider), typeof(Rigidbody), typeof(Pickup) }).ToArray()).GetComponent<Pickup>();
        item.m_itemIndex = index;
        item.itemName = name;
        item.weaponType = type;
        // The index is the key, so registering a second item with the same index replaces the
        // first.
        m_loot[index] = new PickupDataEntry { prefab = item.gameObject, pickup = item };
        return item;
    }

    private T Blessing<T>(string name, Curse.Rarity rarity) where T : Curse
    {
        // Blessings and curses are made as prefabs under the holder, so applying one copies it
        // onto the player.
        T curse = Child(name, m_prefabs.transform, typeof(T)).GetComponent<T>();
        curse.curseName = name;
        curse.rarity = rarity;
        return curse;
    }

    private static void Database(Curse[] curses, Curse[] blessings)
    {
        CurseDatabase database = ScriptableObject.CreateInstance<CurseDatabase>();
        // The entries are set in the order given, and that order is the index that curse and
        // blessing messages use.
        SetField(database, "m_curses", curses.Select(c => new CurseDatabase.CurseDataEntry { curse = c }).ToArray());
        SetField(database, "m_blessings", blessings.Select(c => new CurseDatabase.CurseDataEntry { curse = c }).ToArray());
        Resources.Register("CurseDatabase", database);
    }

    private static LootPreset Preset(params string[] names)
    {
        LootPreset preset = ScriptableObject.CreateInstance<LootPreset>();
        // Each name becomes its own drop wrapper holding one item of quantity 1, a bare object
        // with that name.
        preset.loot = names.Select(n => new LootDropWrapper { m_loot = new[] { new Loot { loot = new GameObject(n), quanitity = 1 } } }).ToList();
        return preset;
    }

    /// <summary>The boss arena, hidden under its parent: the fight with the arena player's prefab, a one-second timer and a hidden challenge.</summary>
    private BossFightHandler Arena()
    {
        BossParent boss = new GameObject("Boss", typeof(BossParent)).GetComponent<BossParent>();
        GameObject arena = Child("Arena", boss.transform);
        arena.SetActive(false);
        BossFightHandler fight = Child("Fight", arena.transform, typeof(BossFightHandler)).GetComponent<BossFightHandler>();
        // The arena player is built as a prefab under the holder; the fight instantiates it when
        // the boss is enabled.
        SetField(fight, "m_BossPlayer", BuildPlayer("Arena Player", true, null, m_prefabs.transform).gameObject);
        fight.timerObj = Child("Timer", m_prefabs.transform, typeof(DeathTimer));
        Filled(fight.timerObj.transform);
        // The death timer is set to one second, so the timed-out text can be checked in few
        // frames.
        fight.timerObj.GetComponent<DeathTimer>().timer = 1f;
        fight.challengeObject = Child("Challenge", arena.transform);
        fight.challengeObject.SetActive(false);
        return fight;
    }

    /// <summary>A boss controller on the object, with a boss body prefab and ten times the health.</summary>
    private BossController Boss(GameObject holder)
    {
        BossController controller = holder.AddComponent<BossController>();
        // The boss body is a non-local player prefab; healthMultiplier 10 gives it ten times base
        // health.
        controller.playerPrefab = BuildPlayer("Brute", false, null, m_prefabs.transform);
        controller.stats = new CharacterStatMods { healthMultiplier = 10f };
        return controller;
    }

    private static GameObject[] Dummies(string name = "dummy(Clone)")
    {
        return Object.FindObjectsOfType<GameObject>().Where(g => g.name == name).ToArray();
    }

    /// <summary>Enters the training range, the menu's offline scene, as a run does, and lets its objects start.</summary>
    private static void EnterTrainingRange()
    {
        EditorToolTests.EnterOfflineScene();
        // One frame's wait lets the range's objects start before the test looks at them.
        Program.Execute("wait 1");
    }

    /// <summary>
    /// A player as its prefab carries it: body parts, the look rig with the camera, the handlers of a match and, for the
    /// local player, the inventory screen it brings; parts adds what a test's prefab holds besides. Built under a parent
    /// that is inactive, it is a prefab that Instantiate copies.
    /// </summary>
    private Player BuildPlayer(string name, bool local, Action<Transform> parts = null, Transform parent = null)
    {
        // The player is built between BeginBuild and EndBuild, the same pairing used for the other
        // hand-built scene objects in these tests.
        Engine.BeginBuild();
        GameObject root = Child(name, parent, typeof(HasControl));
        root.GetComponent<HasControl>().hasControl = local;
        Transform r = root.transform;
        Child("Hip", r, typeof(Hip), typeof(Rigidbody), typeof(BoxCollider)).transform.localPosition = new Vector3(0f, 1f, 0f);
        Child("Torso", r, typeof(Torso), typeof(Rigidbody), typeof(BoxCollider)).transform.localPosition = new Vector3(0f, 1.4f, 0f);
        GameObject head = Child("Head", r, typeof(Head), typeof(Rigidbody), typeof(SphereCollider));
        head.transform.localPosition = new Vector3(0f, 1.8f, 0f);
        // The eye mesh sits under Eyes under the head, where the player's code expects it.
        Child("Eye", Child("Eyes", head.transform, typeof(Eyes)).transform, typeof(MeshRenderer));
        Child("HandRight", r, typeof(HandRight), typeof(Rigidbody), typeof(PID), typeof(MeleeWeapon)).transform.localPosition = new Vector3(0.3f, 1.4f, 0.3f);
        Child("HandLeft", r, typeof(HandLeft), typeof(Rigidbody), typeof(PID), typeof(MeleeWeapon)).transform.localPosition = new Vector3(-0.3f, 1.4f, 0.3f);
        Child("TabsUnit", Child("Model", Child("Body", r).transform).transform, typeof(SkinnedMeshRenderer));
        GameObject yaw = Child("Yaw", r, typeof(TABG.RotateByMouseInput), typeof(HoldingBaseTransform), typeof(GrabbingBaseTransform), typeof(RotationTarget));
        yaw.transform.localPosition = new Vector3(0f, 1.8f, 0f);
        GameObject pitch = Child("Pitch", yaw.transform, typeof(TABG.MouseYLook), typeof(CameraMovement));
        Child("Camera", pitch.transform, typeof(Camera), typeof(PlayerCamera), typeof(FMODUnity.StudioListener), typeof(WobbleShake), typeof(IgnoreLocalAxis), typeof(UnityStandardAssets.ImageEffects.Blur));
        Child("UICamera", r, typeof(Camera), typeof(UICharacterCamera));
        Child("SFX", r, typeof(Player2dSFX), typeof(PlayerAltFireHandler), typeof(PlayerEffects));
        // These components go on the root in this order, after all children exist, so anything
        // they look up among the children is there.
        foreach (Type t in new[] { typeof(Player), typeof(CurseHandler), typeof(Sitting), typeof(Swimming), typeof(PlayerDeath), typeof(RagdollHandler), typeof(Strength),
            typeof(StandingDataHandler), typeof(AnimationHandler), typeof(MovementDataHandler), typeof(RigidbodyHolder), typeof(Holding), typeof(WeaponHandler),
            typeof(InteractionHandler), typeof(InputHandler), typeof(CharacterGearHandler), typeof(Healing), typeof(Resurection), typeof(ReachOutBehaviour),
            typeof(AltarReviveHandler), typeof(DefuseBombBehaviour), typeof(RigidbodyToggler), typeof(DamageEffects) })
        {
            root.AddComponent(t);
        }
        // Skydiving starts disabled; the match turns it on when needed.
        root.AddComponent<Skydiving>().enabled = false;
        // neverSwim keeps the player out of water handling in a scene with no water level.
        root.GetComponent<Swimming>().neverSwim = true;
        // The interaction handler's camera is set by reflection to the rig's camera, as the
        // inspector would.
        SetField(root.GetComponent<InteractionHandler>(), "m_Camera", root.GetComponentInChildren<Camera>(true));
        foreach (Rigidbody rig in root.GetComponentsInChildren<Rigidbody>(true))
        {
            // All parts start kinematic so that the player does not fall through the empty scene.
            rig.isKinematic = true;
        }
        // Extra parts are added after the base body and before the local UI, so they are part of
        // the same build.
        parts?.Invoke(r);
        if (local)
        {
            // The local player's inventory UI is built as a separate prefab under the holder and
            // set as the player's m_inventoryPrefab.
            GameObject ui = Child("Inventory UI", m_prefabs.transform, typeof(InventoryUI), typeof(GameUIHandler));
            Child("ProgressBar", ui.transform, typeof(ProgressBar));
            Child("KillFeedback", ui.transform, typeof(KillFeedback), typeof(OneShotSFX));
            SetField(ui.GetComponent<InventoryUI>(), "characterRT", Child("RT", ui.transform, typeof(RectTransform), typeof(RawImage), typeof(InvetoryCharacterRT)).GetComponent<InvetoryCharacterRT>());
            InventoryUIManager manager = Child("Manager", ui.transform, typeof(InventoryUIManager)).GetComponent<InventoryUIManager>();
            SetField(ui.GetComponent<InventoryUI>(), "inventoryUIManager", manager);
            // Three blessing slots match the three blessing slots of the inventory.
            manager.BlessingsSlots = Enumerable.Range(0, 3).Select(i => Child("Blessing", manager.transform, typeof(BlessingSlot)).GetComponent<BlessingSlot>()).ToArray();
            manager.DropSlot = Child("Drop", manager.transform, typeof(CanvasGroup), typeof(DropSlot)).GetComponent<DropSlot>();
            manager.ItemSlots = Child("Items", manager.transform, typeof(ItemSlots)).GetComponent<ItemSlots>();
            manager.ItemSlots.itemSlotPrefab = Child("Item", m_prefabs.transform, typeof(Landfall.TABG.UI.ItemSlot));
            manager.inventorySlotVisualizer = Child("Flash", manager.transform, typeof(InventorySlotVisualiser)).GetComponent<InventorySlotVisualiser>();
            // The slot visualizer gets 16 slot images and a pickup curve that goes from 0 to 1 in
            // 0.1 s.
            manager.inventorySlotVisualizer.slots = Enumerable.Range(0, 16).Select(i => Child("Slot", manager.inventorySlotVisualizer.transform, typeof(Image)).GetComponent<Image>()).ToArray();
            manager.inventorySlotVisualizer.pickupCurve = AnimationCurve.Linear(0f, 0f, 0.1f, 1f);
            // Filled fills the UI's and the item-slot prefab's unassigned references before the
            // player is copied.
            Filled(ui.transform);
            Filled(manager.ItemSlots.itemSlotPrefab.transform);
            SetField(root.GetComponent<Player>(), "m_inventoryPrefab", ui);
        }
        Engine.EndBuild();
        return root.GetComponent<Player>();
    }
}
