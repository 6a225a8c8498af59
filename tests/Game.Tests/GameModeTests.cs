using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>Game-mode score, timer and hooks, brawl scenes, blessing effects and their HUD bars, special rounds and boss adds.</summary>
public class GameModeTests : EngineTest
{
    // Team score, rounds and timer (notes-1 job 10).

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
        counter.pointsChangedAction += (blue, red) => told.Add(blue.Length * 10 + red.Length);

        GM_PointCounter.instance.AddBlue();
        GM_PointCounter.instance.AddRed();
        GM_PointCounter.instance.AddRed();

        Assert.Equal(2, counter.GetBluePoints());
        Assert.Equal("2", counter.bluePointCounterTexts[0].text);
        Assert.Equal(new[] { "2", "2" }, counter.redPointCounterTexts.Select(t => t.text));
        Assert.Equal(new[] { 30, 31, 32 }, told);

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
        slot.transform.GetChild(0).gameObject.SetActive(false);
        slot.transform.GetChild(1).gameObject.SetActive(false);
        CA_ScoreboardRoundCounter rounds = Make<CA_ScoreboardRoundCounter>("Rounds");
        rounds.playerItem = slot;
        rounds.totalPoints = 3;
        Frames(1);

        counter.AddRed();
        counter.AddBlue();

        Assert.Equal(3, rounds.transform.childCount);
        bool[][] marks = Enumerable.Range(0, 3).Select(i => new[]
        {
            rounds.transform.GetChild(i).Find("Red").gameObject.activeSelf,
            rounds.transform.GetChild(i).Find("Blue").gameObject.activeSelf,
        }).ToArray();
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

        GM_Timer.instance.SetTimer(65.3f, "RoundTime");
        Frames(1);
        Assert.Equal("01:06", top.text);
        Assert.Equal("01:06", side.text);

        GM_Timer.instance.SetTimer(60f, "RoundTime");
        Frames(1);
        Assert.Equal("01:00", top.text);

        GM_Timer.instance.SetTimer(0.1f, "BombPlant");
        Frames(10);
        Assert.Equal("00:00", top.text);
        Assert.Equal(0f, timer.currentTimer);
    }

    // Game-mode hooks (notes-1 job 11).

    [Fact]
    public void RoundAndWinHooksFireTheirSceneEventsWhileTheyExist()
    {
        List<string> fired = new List<string>();
        GM_RoundStart roundStart = Make<GM_RoundStart>();
        GM_WinRound winRound = Make<GM_WinRound>();
        GM_WinGame winGame = Make<GM_WinGame>();
        roundStart.unityEvent = Event(() => fired.Add("start"));
        winRound.unityEvent = Event(() => fired.Add("round"));
        winGame.unityEvent = Event(() => fired.Add("game"));

        GM_RoundStart.instance?.DoRoundStart(string.Empty);
        GM_WinRound.instance?.DoWinRound(string.Empty);
        GM_WinGame.instance?.DoWinGame(string.Empty);
        Assert.Equal(new[] { "start", "round", "game" }, fired);

        Object.Destroy(roundStart.gameObject);
        Object.Destroy(winRound.gameObject);
        Object.Destroy(winGame.gameObject);
        Frames(1);
        Assert.Null(GM_RoundStart.instance);
        Assert.Null(GM_WinRound.instance);
        Assert.Null(GM_WinGame.instance);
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
        GM_UI_TogglerObject money = MakeToggled("MoneyText", GM_UI_TogglerObject.DisableType.DisableObject, "Shop", "Money");
        GM_UI_TogglerObject timer = MakeToggled("TimerText", GM_UI_TogglerObject.DisableType.DisableObject, "Timer");
        GM_UI_TogglerObject custom = MakeToggled("Scoreboard", GM_UI_TogglerObject.DisableType.Custom, "Rounds");
        int customOff = 0;
        custom.turnOffEvent = Event(() => customOff++);

        Frames(1);

        Assert.False(money.gameObject.activeSelf);
        Assert.True(timer.gameObject.activeSelf);
        Assert.True(custom.gameObject.activeSelf);
        Assert.Equal(1, customOff);

        Object.Destroy(toggler.gameObject);
        Frames(1);
        GM_UI_TogglerObject later = MakeToggled("LateMoney", GM_UI_TogglerObject.DisableType.DisableObject, "Money");
        Frames(1);
        Assert.True(later.gameObject.activeSelf);
    }

    // Brawl arenas (notes-1 job 12).

    [Fact]
    public void BrawlSceneDatabasePicksArenasByIndexOrAtRandom()
    {
        BrawlSceneDatabase database = ScriptableObject.CreateInstance<BrawlSceneDatabase>();
        database.SetScenes(new List<string> { "Arena_Farm", "Arena_Castle", "Arena_Docks" });
        Resources.Register("BrawlSceneDatabase", database);

        Assert.Equal(3, BrawlSceneDatabase.Instance.ItemCount);
        Assert.Equal("Arena_Castle", BrawlSceneDatabase.Instance.GetSceneFromIndex(1));
        Assert.Equal("Arena_Farm", BrawlSceneDatabase.Instance.GetSceneFromIndex(3));

        Random.InitState(7);
        byte[] picks = Enumerable.Range(0, 60).Select(i => BrawlSceneDatabase.Instance.GetRandomScene()).ToArray();
        Assert.Equal(new byte[] { 0, 1, 2 }, picks.Distinct().OrderBy(b => b).ToArray());
    }

    // Blessing effects and their HUD bars (notes-1 job 5).

    [Fact]
    public void ChargeUpFiresEachEventAboveItsMinimumOncePerEarnedCall()
    {
        ChargeUpEvent charge = Make<ChargeUpEvent>();
        List<string> fired = new List<string>();
        charge.startChargeEvent = Event(() => fired.Add("start"));
        charge.stopChargeEvent = Event(() => fired.Add("stop"));
        charge.fullyChargedEvent = Event(() => fired.Add("full"));
        charge.events = new[]
        {
            new ChargeUpEventInstance { eventToCall = Event(() => fired.Add("shot")), minCharge = 0f, callsPerCharge = 4f, baseCalls = 1, interval = 0.1f },
            new ChargeUpEventInstance { eventToCall = Event(() => fired.Add("big")), minCharge = 0.8f, baseCalls = 1 },
        };

        charge.Release();
        Assert.Equal(new[] { "stop" }, fired);
        fired.Clear();

        charge.StartCharge();
        Frames(30);
        charge.Release();
        Assert.Equal(0f, charge.currentCharge);
        Assert.Equal(new[] { "start", "stop", "shot" }, fired);
        Frames(15);
        Assert.Equal(3, fired.Count(f => f == "shot"));
        fired.Clear();

        charge.StartCharge();
        Frames(80);
        charge.Release();
        Frames(30);
        Assert.Equal(1, fired.Count(f => f == "full"));
        Assert.Equal(1, fired.Count(f => f == "big"));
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
        Frames(1);
        Assert.Equal(13, bars.childCount);

        BuffUIInstance speed = stack.AddBuff("SPEED", "+10%", 5f, 10f);
        GameObject speedBar = speed.currentUIObject;
        Assert.True(speedBar.activeSelf);
        Assert.Equal("SPEED", speed.buffNameText.text);
        Assert.Equal("+10%", speed.buffAmountText.text);
        Assert.Equal(0.5f, speed.fillImage.fillAmount);

        BuffUIInstance[] more = Enumerable.Range(1, 11).Select(i => stack.AddBuff("B" + i, "", 20f + i, 40f)).ToArray();
        Assert.Equal(12, bars.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        BuffUIInstance replacement = stack.AddBuff("RAGE", "x2", 30f, 30f);
        Assert.Same(speedBar, replacement.currentUIObject);
        Assert.Equal("RAGE", replacement.buffNameText.text);

        GameObject removedBar = more[4].currentUIObject;
        stack.RemoveBuff(more[4]);
        Assert.False(removedBar.activeSelf);
        BuffUIInstance reused = stack.AddBuff("HEAL", "", 1f, 1f);
        Assert.Same(removedBar, reused.currentUIObject);
        Assert.Equal(12, stack.buffs.Count);
    }

    // Special rounds (notes-5 job 30).

    [Fact]
    public void SpecialRoundShowsItsTitleAndRestartsTheIntro()
    {
        SpecialRoundUI ui = Make<SpecialRoundUI>("SpecialRound");
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(ui.transform, false);
        Animator intro = Add<Animator>("Intro", panel.transform);
        ui.titleText = Add<TextMeshProUGUI>("Title", panel.transform);
        ui.descriptionText = Add<TextMeshProUGUI>("Description", panel.transform);
        ui.spriteRend = Add<Image>("Icon", panel.transform);
        panel.SetActive(false);
        Sprite icon = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));

        ui.PlaySpecialRound("LOW GRAVITY", "Jump higher", icon);

        Assert.True(panel.activeSelf);
        Assert.Equal("LOW GRAVITY", ui.titleText.text);
        Assert.Equal("Jump higher", ui.descriptionText.text);
        Assert.Same(icon, ui.spriteRend.sprite);
        Assert.Equal("RoundIntro", PlayedState(intro));
    }

    // Boss adds (notes-1 job 7).

    [Fact]
    public void BossSpawnSequenceSpawnsSpacedAddsOnItsCircleOverTime()
    {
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
        Assert.Single(Spawned());
        Frames(12);

        GameObject[] spawned = Spawned();
        Assert.Equal(3, spawned.Length);
        Assert.All(spawned, s => Assert.True(s.transform.position.y == 0f && (s.transform.position - centre).magnitude <= 10f));
        for (int i = 0; i < spawned.Length; i++)
        {
            for (int j = i + 1; j < spawned.Length; j++)
            {
                Assert.True(Vector3.Distance(spawned[i].transform.position, spawned[j].transform.position) >= 5f);
            }
        }
    }

    private static GameObject[] Spawned()
    {
        return Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Add(Clone)").ToArray();
    }

    private static GM_UI_TogglerObject MakeToggled(string name, GM_UI_TogglerObject.DisableType type, params string[] keys)
    {
        GM_UI_TogglerObject toggled = Make<GM_UI_TogglerObject>(name);
        toggled.disableType = type;
        toggled.keys = keys;
        toggled.turnOffEvent = new UnityEvent();
        return toggled;
    }

    private static UnityEvent Event(UnityAction action)
    {
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(action);
        return unityEvent;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            child.transform.SetParent(parent, false);
        }
        return child.AddComponent<T>();
    }

    private static string PlayedState(Animator animator)
    {
        Dictionary<int, string> played = (Dictionary<int, string>)typeof(Animator).GetField("m_playedStates", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animator);
        string state;
        return played.TryGetValue(0, out state) ? state : null;
    }
}
