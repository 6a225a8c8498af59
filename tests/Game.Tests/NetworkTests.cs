/*
 * Drives the game client's networking end to end in xUnit tests. Each test writes binary payloads
 * with BinaryWriter, field by field in the order the client reads them, and hands them to
 * PhotonServerStandIn as server events. It then advances frames so the client handles them, and
 * checks the resulting game objects and the operations the client sent back, read from
 * PhotonServerStandIn.CustomOperations. Helpers such as ServerSends, PlayerMovesTo, PlayerDies,
 * WriteCar and LastInitRequest keep each wire layout in one place, so a format change means
 * editing the matching helper. The timing assertions rely on one frame advancing game time by 20
 * ms, and tests that enter a match finish through ProgramTests.LeaveRun.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.StandIn;
using Landfall.Network;
using TABGPhoton.Common;
using UnityEngine;
using welverio;
using Xunit;

public class NetworkTests : EngineTest
{
    [Fact]
    public void PingReplyLogsTheRoundTripTimeOnceAndAnUnknownReplyIsAnError()
    {
        Frames(1);
        PingHandler.AddPingMessage(7001);
        // Five frames pass between registering ping 7001 and receiving its reply, and the
        // assertion below expects 100 ms, so each frame must advance game time by 20 ms (5 × 20 =
        // 100).
        Frames(5);

        // The first reply consumes the entry for 7001, so the identical second reply finds nothing
        // and logs an error line instead of a time.
        string first = Logged(() => PingHandler.PingMessageRecieved(7001));
        string second = Logged(() => PingHandler.PingMessageRecieved(7001));

        Assert.StartsWith("Ping: ", first);
        Assert.EndsWith(" ms", first.Trim());
        // Substring(6) skips the six characters of "Ping: " and the unit is stripped, so "Ping:
        // 100 ms" parses to 100; the ±0.1 band only absorbs float rounding of the frame times.
        Assert.InRange(float.Parse(first.Trim().Substring(6).Replace(" ms", "")), 99.9f, 100.1f);
        Assert.Equal("[Error] Cannot find ping message with ID: 7001", second.Trim());
    }

    [Fact]
    public void UpdateQueueHandlesEventsInArrivalOrderAndDropsTheBacklogAtFive()
    {
        List<byte> handled = new List<byte>();
        ClientUpdateQueueHandler queue = new ClientUpdateQueueHandler(e => handled.Add(e.Code));

        for (byte code = 1; code <= 4; code++)
        {
            queue.Enque(new EventData { Code = code });
        }
        // With four events queued, two Run calls hand all four to the handler in arrival order;
        // the test does not check how they are split between the two calls.
        queue.Run();
        queue.Run();
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, handled);

        handled.Clear();
        // Six events are queued before a single Run, more than the backlog of five. That Run hands
        // only the newest, code 6, to the handler, and codes 1 to 5 are never delivered by it.
        for (byte code = 1; code <= 6; code++)
        {
            queue.Enque(new EventData { Code = code });
        }
        queue.Run();
        Assert.Equal(new byte[] { 6 }, handled);
    }

    [Fact]
    public void BattlepassXpLevelsUpOnlyPastEachCostAndAtMostTenLevelsPerCall()
    {
        BattlepassInstanceStats stats = new BattlepassInstanceStats("BATTLE_PASS_SEASON01");

        // 4800 XP leaves the level at 0, and one more point levels up with 1 XP left. So the
        // level-0 cost is 4800 after rounding up, and a level needs strictly more XP than its
        // cost: 4801 − 4800 = 1.
        stats.AddXP(4800);
        Assert.Equal(0u, stats.level);
        Assert.Equal(4800u, stats.xp);

        stats.AddXP(1);
        Assert.Equal(1u, stats.level);
        Assert.Equal(1u, stats.xp);

        BattlepassInstanceStats rich = new BattlepassInstanceStats("BATTLE_PASS_SEASON01");
        // One million XP would pay for more than ten levels, but a single AddXP call stops at
        // level 10 and keeps the rest as XP.
        rich.AddXP(1000000);
        Assert.Equal(10u, rich.level);
        uint spent = 0;
        for (uint level = 0; level < 10; level++)
        {
            // The leftover equals one million minus the costs of levels 0 to 9, each rounded up
            // with Mathf.CeilToInt, the same rounding the 4800 case above exposed.
            spent += (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(level, "BATTLE_PASS_SEASON01"));
        }
        Assert.Equal(1000000u - spent, rich.xp);
    }

    [Fact]
    public void BattlepassStatsKeepOnePerPassAndHandOutAnUnstoredFallback()
    {
        // Built with one pass id, the stats report that pass and no other.
        BattlepassStats stats = new BattlepassStats("SEASON01");
        Assert.True(stats.HasPass("SEASON01"));
        Assert.False(stats.HasPass("SEASON02"));

        // GetPass for an unknown id returns a new instance without storing it. XP added to it
        // leaves HasPass false, and the next GetPass returns a fresh level-0 instance instead of
        // the one that got the XP.
        BattlepassInstanceStats fallback = stats.GetPass("SEASON02");
        fallback.AddXP(5000);
        Assert.False(stats.HasPass("SEASON02"));
        Assert.Equal(0u, stats.GetPass("SEASON02").level);

        // Storing the same instance twice keeps a single entry, so the array holds SEASON01 and
        // SEASON02, two in all, and GetPass now returns that exact object.
        stats.SetStatInstance(fallback);
        stats.SetStatInstance(fallback);
        Assert.Same(fallback, stats.GetPass("SEASON02"));
        Assert.Equal(2, stats.IntanceStats.Length);

        // AddPass registers an id directly, with no instance taken from GetPass first.
        stats.AddPass("SEASON03");
        Assert.True(stats.HasPass("SEASON03"));
    }

    [Fact]
    public void NativeLoaderPlatformChecksMatchTheRunningSystem()
    {
        // dll_helper's platform checks are compared against the runtime's OperatingSystem answers
        // on whatever system runs the test, so the assertion holds on either platform.
        Assert.Equal(OperatingSystem.IsWindows(), dll_helper.is_windows());
        Assert.Equal(OperatingSystem.IsLinux(), dll_helper.is_linux());
    }

    /// <summary>Hands the client a server event whose payload the writer fills, then runs two frames.</summary>
    internal static void ServerSends(EventCode code, Action<BinaryWriter> write, params (byte Key, object Value)[] parameters)
    {
        // The writer is disposed before ToArray, which flushes its buffer into the stream;
        // MemoryStream still allows ToArray after it has been closed.
        MemoryStream payload = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(payload))
        {
            write(writer);
        }
        // Caller parameters go in first, and the payload is then stored under ParameterCode.Data,
        // replacing any caller entry with that key. Two caller parameters with the same key make
        // ToDictionary throw.
        Dictionary<byte, object> eventParameters = parameters.ToDictionary(p => p.Key, p => p.Value);
        eventParameters[(byte)ParameterCode.Data] = payload.ToArray();
        PhotonServerStandIn.SendEvent((byte)code, eventParameters);
        // The two frames let the client receive the event and act on it before the caller asserts,
        // so callers can check results right after ServerSends returns.
        Frames(2);
    }

    private static void WriteText(BinaryWriter writer, string text)
    {
        // The text is written as UTF-16 little-endian bytes prefixed by their count in one byte;
        // "gg" becomes 4 followed by four bytes. This differs from BinaryWriter.Write(string),
        // which uses UTF-8 with a 7-bit encoded length, and the (byte) cast keeps only the low 8
        // bits of the count.
        byte[] bytes = Encoding.Unicode.GetBytes(text);
        writer.Write((byte)bytes.Length);
        writer.Write(bytes);
    }

    internal static void WriteV3(BinaryWriter writer, Vector3 v)
    {
        // Twelve bytes: x, y and z as little-endian 32-bit floats in that order, the vector layout
        // every payload in these tests uses.
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(v.z);
    }

    /// <summary>Another player joins the match: index, team, name, game id, no blessings, not skydiving.</summary>
    internal static TABGPlayerClient OtherPlayerJoins(byte index, byte team, string name)
    {
        // The fields are index, team byte, then name and game id through
        // BinaryWriter.Write(string), then an Int32 zero for the blessing count and false for
        // skydiving.
        ServerSends(EventCode.PLAYER_JOIN, w =>
        {
            w.Write(index);
            w.Write(team);
            w.Write(name);
            w.Write("user-" + name);
            w.Write(0);
            w.Write(false);
        });
        // The lookup runs after the two frames of ServerSends, and GetPlayer returns null for a
        // join the client ignored, as the stale-event test shows.
        return PhotonServerHandler.instance.GetPlayer(index);
    }

    /// <summary>A PLAYER_UPDATE for one player on foot: position, look (15, 90), aiming down sights, standing.</summary>
    internal static void PlayerMovesTo(byte index, Vector3 position, float timestamp = -1f)
    {
        MemoryStream update = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(update))
        {
            // A single player entry follows the leading 1: the index, the flags byte and the
            // driving state.
            w.Write((byte)1);
            w.Write(index);
            // The three flags announce position, rotation and direction. The position, the look
            // angles 15 and 90, the ADS flag, the bytes {128, 128, 255} and two zero bytes follow,
            // and the assertions read only the first three of these.
            w.Write((byte)(PacketContainerFlags.PlayerPosition | PacketContainerFlags.PlayerRotation | PacketContainerFlags.PlayerDirection));
            w.Write((byte)DrivingState.None);
            WriteV3(w, position);
            w.Write(15f);
            w.Write(90f);
            w.Write(true);
            w.Write(new byte[] { 128, 128, 255 });
            w.Write((byte)0);
            w.Write((byte)0);
        }
        // Key 17 carries the update and key 255 its timestamp. The default negative timestamp
        // sends the current Time.time, so only an explicit stamp can be older than the client's
        // last one; the stale-update test sends 10 and then 9.
        PhotonServerStandIn.SendEvent((byte)EventCode.PLAYER_UPDATE, new Dictionary<byte, object> { { 17, update.ToArray() }, { 255, timestamp < 0f ? Time.time : timestamp } });
        Frames(2);
    }

    [Fact]
    public void PlayersJoinGetTheirAccountIdsAndLeaveTheMatch()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        // Right after entering, only the local team is alive.
        Assert.Equal(1, handler.GetTeamsAlive());

        // Team 3 differs from the local team, so both the player count and the team count rise to
        // 2.
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        Assert.Equal("Rival", rival.PlayerName);
        Assert.Equal(2, handler.GetPlayersAlive());
        Assert.Equal(2, handler.GetTeamsAlive());

        ServerSends(EventCode.PLAYER_ACCOUNT_ID, w =>
        {
            // After a leading 1 come player index 5 and the 64-bit id, which the client shows as
            // the decimal string asserted below, then the second id written with WriteText.
            w.Write((byte)1);
            w.Write((byte)5);
            w.Write(76561198000000005UL);
            WriteText(w, "PF-RIVAL");
        });
        Assert.Equal("76561198000000005", rival.SteamID);
        Assert.Equal("PF-RIVAL", rival.PlayFabID);

        ServerSends(EventCode.PLAYER_LEAVE, w =>
        {
            // Index 5 with true removes the player record, and the team count drops back to 1
            // because its only member left.
            w.Write((byte)5);
            w.Write(true);
        });
        Assert.Null(handler.GetPlayer(5));
        Assert.Equal(1, handler.GetTeamsAlive());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MatchModeIsKeptForTheNextMenuAndAGameModeButtonFindsAMatchInItsMode()
    {
        ProgramTests.MenuConnected();
        PhotonServerConnector connector = PhotonServerConnector.Instance;
        TMPro.TMP_Dropdown matchModes = GameObject.Find("m_MatchModeDropdown").GetComponent<TMPro.TMP_Dropdown>();
        // The dropdown lists the modes as SOLO, SQUAD, DUO; the clicks below pick options by their
        // text.
        Assert.Equal(new[] { "SOLO", "SQUAD", "DUO" }, matchModes.options.Select(o => o.text));

        Program.Execute("click m_MatchModeDropdown");
        Program.Execute("click DUO");
        // With DUO chosen, the Bomb button finds a match. After the wait the client is in the
        // TABG_CS scene, the room's game-mode property holds Bomb as a byte, and DUO is saved in
        // PlayerPrefs.
        Program.Click("m_BombGameModeButton");
        Program.Execute("wait 30");
        Assert.Equal(MatchMode.DUO, connector.CurrentMatchMode);
        Assert.Equal(GameMode.Bomb, connector.CurrentGameMode);
        Assert.Equal("DUO", PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY));
        Assert.Equal((byte)GameMode.Bomb, PhotonServerConnector.Client.CurrentRoom.CustomProperties[TABGKeys.GAMEMODE_KEY]);
        Assert.Equal("TABG_CS", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        // Back in the menu scene, the match mode still reads DUO while the game mode reads
        // BattleRoyale again, so only the match mode carries over.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Frames(2);
        Assert.Equal(MatchMode.DUO, PhotonServerConnector.Instance.CurrentMatchMode);
        Assert.Equal(GameMode.BattleRoyale, PhotonServerConnector.Instance.CurrentGameMode);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void OtherPlayersAppearMoveTakeHealthAndLeaveTheChunk()
    {
        ProgramTests.StartAndEnterMatch();
        // The local index is needed for the chunk-leave payload below.
        byte local = PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        // A joined player has no body until a position update arrives for it.
        Assert.Null(rival.PlayerObject);

        PlayerMovesTo(5, new Vector3(10f, 2f, 30f));
        Assert.NotNull(rival.PlayerObject);
        // The body spawned for another player is not under local control, and the update's
        // position, look angles and ADS flag are copied onto the player record.
        Assert.False(rival.PlayerObject.GetComponent<HasControl>().hasControl);
        Assert.Equal(new Vector3(10f, 2f, 30f), rival.PlayerPosition);
        Assert.Equal(new Vector2(15f, 90f), rival.PlayerRotation);
        Assert.True(rival.IsADS);

        ServerSends(EventCode.HEALTH_CHANGE, w =>
        {
            w.Write((byte)5);
            w.Write(40f);
        });
        Assert.Equal(40f, rival.Health);

        // The payload bytes are player 5, a 1 and the local index. Afterwards the body is
        // destroyed but the record stays registered, so the player leaves the view, not the match.
        ServerSends(EventCode.PLAYER_LEFT_CHUNK, w => w.Write(new byte[] { 5, 1, local }));
        // Unity's == treats a destroyed object as null while the C# reference is still set, so
        // Assert.Null would fail here; the check must go through Unity's operator.
        Assert.True(rival.PlayerObject == null);
        Assert.Same(rival, PhotonServerHandler.instance.GetPlayer(5));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ThePlaneFliesTheJumpIsAskedForAndThePlayersDropAndLand()
    {
        // The test starts armed so it can check the weapon is still held after the drop and
        // landing.
        Player me = WeaponTests.Armed(WeaponTests.GunPrefab(1, WeaponTests.Bullet()));
        WeaponTests.Run("mouse 900 0");
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");

        // A Flying state with two positions at height 200, a 0.5 and a 0 byte; the assertions read
        // none of these values directly.
        ServerSends(EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.Flying);
            WriteV3(w, new Vector3(-100f, 200f, 0f));
            WriteV3(w, new Vector3(100f, 200f, 0f));
            w.Write(0.5f);
            w.Write((byte)0);
        });
        // After the event the client's state reads Started, and the local body sits in the
        // Dropper's player seat, marked as on the truck.
        Assert.Equal(GameState.Started, ClientGameHandler.CurrentGameState);
        Assert.Same(Dropper.Instance.PlayerSeat, local.PlayerObject.GetComponent<Sitting>().currentSeat);
        Assert.True(local.PlayerObject.GetComponent<Skydiving>().isOnTruck);

        // Holding E for two frames is the jump request: a RouteToServer operation with
        // sub-operation RequestPlaneDrop whose data starts with the local index.
        Input.SetKey(KeyCode.E, true);
        Frames(2);
        Input.SetKey(KeyCode.E, false);
        var drop = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RouteToServer);
        Assert.Equal((byte)TABG_SubOpCodes.RequestPlaneDrop, drop.Parameters[(byte)ParameterCode.SubOperation]);
        Assert.Equal(local.PlayerIndex, ((byte[])drop.Parameters[(byte)ParameterCode.Data])[0]);

        ServerSends(EventCode.AIRPLANE_DROP, w =>
        {
            w.Write(local.PlayerIndex);
            WriteV3(w, new Vector3(0f, 195f, 0f));
            WriteV3(w, Vector3.forward);
        });
        // W is held from here through the fall so the local player moves during the descent, and
        // it is released only after landing.
        Input.SetKey(KeyCode.W, true);
        Assert.True(local.HasDropped);
        Assert.True(local.PlayerObject.GetComponent<Skydiving>().enabled);
        Assert.False(local.PlayerObject.GetComponent<Skydiving>().isOnTruck);

        ServerSends(EventCode.AIRPLANE_DROP, w =>
        {
            w.Write((byte)5);
            WriteV3(w, new Vector3(10f, 190f, 0f));
            WriteV3(w, Vector3.forward);
        });
        // Player 5's own drop enables skydiving on its body, and its PLAYER_LAND event disables it
        // again.
        Skydiving rivalSkydiving = rival.PlayerObject.GetComponent<Skydiving>();
        Assert.True(rivalSkydiving.enabled);
        ServerSends(EventCode.PLAYER_LAND, w =>
        {
            w.Write((byte)5);
            WriteV3(w, new Vector3(12f, 3f, 4f));
        });
        Assert.False(rivalSkydiving.enabled);

        // The loop runs at most 60 rounds of 10 frames (12 s at 20 ms) and stops early once the
        // local skydive ends; if it never ends, the assertions below fail.
        for (int i = 0; i < 60 && me.GetComponent<Skydiving>().enabled; i++)
        {
            Frames(10);
        }
        Input.SetKey(KeyCode.W, false);
        Assert.NotNull(me.m_weaponHandler.rightWeapon);
        // The RequestSkydiveLand data holds the index byte and then floats, so offset 5 is the
        // second float after the index. The reported landing height must be exactly 151.
        Assert.Equal(151f, BitConverter.ToSingle(WeaponTests.Sent((byte)TABG_SubOpCodes.RequestSkydiveLand, (byte)ParameterCode.Data), 5), 0);
        // The server's landing confirmation at height 151. After 30 frames both hands must lie
        // within 1.5 units of the hip while the weapon is still held.
        ServerSends(EventCode.PLAYER_LAND, w =>
        {
            w.Write(local.PlayerIndex);
            WriteV3(w, new Vector3(60f, 151f, 0f));
        });
        Frames(30);
        Assert.All(new Component[] { me.m_rightHand, me.GetComponentInChildren<HandLeft>() }, hand => Assert.True(Vector3.Distance(me.m_hip.transform.position, hand.transform.position) < 1.5f));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheRingTakesTheServersTargetMovesWhenToldAndReportsTheLocalPlayerOutside()
    {
        ProgramTests.StartAndEnterMatch();
        TheRing ring = TheRing.Instance;
        Assert.NotNull(ring);

        // The leading 1 sets a new white ring with id 2, centre (300, 0, 400) and size 50, and
        // leaves the blue ring at zero.
        ServerSends(EventCode.RING_UPDATE, w =>
        {
            w.Write((byte)1);
            w.Write((byte)2);
            WriteV3(w, new Vector3(300f, 0f, 400f));
            w.Write(50f);
        });
        Assert.Equal(new Vector3(300f, 0f, 400f), ring.currentWhiteRingPosition);
        Assert.Equal(50f, ring.currentWhiteSize);
        Assert.Equal(2, ring.currentRingID);
        Assert.Equal(Vector3.zero, ring.currentBluePosition);

        // A lone 2 copies the white ring's centre and size into the blue ring.
        ServerSends(EventCode.RING_UPDATE, w => w.Write((byte)2));
        Assert.Equal(new Vector3(300f, 0f, 400f), ring.currentBluePosition);
        Assert.Equal(50f, ring.currentBlueSize);

        // KillPlayersOutside reports the local player as outside: the next frame sends operation
        // 212 with 180 under key 19 and an array holding only the local index under key 18.
        ring.KillPlayersOutside();
        Frames(1);
        var report = PhotonServerStandIn.CustomOperations.Last(o => o.Code == 212);
        Assert.Equal((byte)180, report.Parameters[19]);
        Assert.Equal(new[] { PhotonServerHandler.instance.LocalPlayer.PlayerIndex }, report.Parameters[18]);
        ProgramTests.LeaveRun();
    }

    private static void PlayerDies(byte index, byte killer, string name, byte spectate = byte.MaxValue)
    {
        // The fields are index, killer, spectate target, name through WriteText, an Int32 7 and
        // false. Callers leave the target at byte.MaxValue unless the dead player should watch
        // someone; the assertions read neither the 7 nor the flag.
        ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            w.Write(index);
            w.Write(killer);
            w.Write(spectate);
            WriteText(w, name);
            w.Write(7);
            w.Write(false);
        });
    }

    [Fact]
    public void KillsEliminateTeamsTheDeadSpectateATeammateAndTheLocalTeamGetsItsPlacementAndLeavesToTheMenu()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        // The mate shares the local group index, so it counts toward the local team.
        TABGPlayerClient mate = OtherPlayerJoins(6, local.GroupIndex, "Mate");
        // The mate needs a body so the local player can spectate it after dying.
        PlayerMovesTo(6, new Vector3(2f, 150f, 0f));

        // Because the local player is the killer, its kill count becomes 1 and the kill feedback
        // names the victim.
        PlayerDies(5, local.PlayerIndex, "Rival");
        Assert.True(rival.IsDead);
        Assert.Equal(1, local.NumberOfKills);
        // Two remain alive, the local player and the mate; the dead rival is not counted.
        Assert.Equal(2, handler.GetPlayersAlive());
        Assert.Equal("YOU KILLED Rival", InventoryUI.instance.GetComponentInChildren<KillFeedback>().youKilledText.text);

        // Team 3 is gone, leaving one team, but the game has not ended because the local team
        // still has members alive.
        ServerSends(EventCode.TEAM_DEAD, w => w.Write(new byte[] { 3, 2, 0 }));
        Assert.Equal(1, handler.GetTeamsAlive());
        Assert.False(handler.GameEnded);

        // The local player dies with 6 as its spectate target, and 210 frames (4.2 s) later the
        // camera follows the mate's body.
        PlayerDies(local.PlayerIndex, 5, local.PlayerName, 6);
        Frames(210);
        Assert.Same(mate.PlayerObject.GetComponent<Player>(), Player.spectatingPlayer);
        PlayerDies(6, 5, "Mate");
        // When the local team dies, the match ends for this client. It marks itself as having left
        // and shows the locked-out screen, and it keeps the room until roughly 110 frames later.
        ServerSends(EventCode.TEAM_DEAD, w => w.Write(new byte[] { local.GroupIndex, 2, 0 }));
        Assert.True(handler.GameEnded);
        Assert.True(handler.DidSelfLeave);
        Assert.True(UILockedOutScreen.IS_ACTIVE);
        Assert.NotNull(PhotonServerConnector.Client.CurrentRoom);
        Frames(110);
        Assert.Null(PhotonServerConnector.Client.CurrentRoom);
        // Escape opens the menu and Quit returns to build index 0.
        PlayerTests.Key("Escape");
        Program.Execute("click Quit");
        Program.Execute("wait 30");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ServerRestartBringsTheDeadBackAtTheStartWithNoKills()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        // A kill is scored before the restart so the reset of the kill counter shows.
        PlayerDies(5, local.PlayerIndex, "Rival");
        GameObject before = local.PlayerObject;

        // START_COUNTDOWN carries an empty payload and resets the match. The dead rival returns at
        // 100 health at (212, 150, −45), the kill count returns to zero, the old local body is
        // replaced by one that is Player.localPlayer, and the ring is removed.
        ServerSends(EventCode.START_COUNTDOWN, w => { });
        Assert.Equal(2, handler.GetPlayersAlive());
        Assert.Equal(0, local.NumberOfKills);
        Assert.Equal(100f, rival.Health);
        Assert.False(rival.IsDead);
        Assert.Equal(new Vector3(212f, 150f, -45f), rival.PlayerObject.transform.position);
        // Unity's null check is needed again, because the old body is destroyed while the
        // reference remains.
        Assert.True(before == null);
        Assert.Same(local.PlayerObject, Player.localPlayer.gameObject);
        Assert.True(TheRing.Instance == null);
        // Health changes apply again after the restart, so the rival is no longer handled as dead.
        ServerSends(EventCode.HEALTH_CHANGE, w =>
        {
            w.Write((byte)5);
            w.Write(40f);
        });
        Assert.Equal(40f, rival.Health);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AMapClickAndAPingOverTheGroundMarkWhileTeammatesMarkersStayTheirPingsFadeAndOtherTeamsAreIgnored()
    {
        PlayerTests.EnterMatchAt(new Vector3(0f, 150f, 0f));
        PhotonServerHandler handler = PhotonServerHandler.instance;
        MarkerHandler markers = MarkerHandler.Instance;
        // M opens the map, the cursor moves to 50, 20, a left click places the local marker, and M
        // closes the map. The world marker sits at (50, 150, 20), and the map ball takes the x and
        // z as its x and y.
        PlayerTests.Key("M");
        PlayerTests.Run("mouse 50 20");
        PlayerTests.Key("Mouse0");
        PlayerTests.Key("M");
        Assert.Equal(new Vector3(50f, 150f, 20f), markers.GetLocalMarker().markerObject.position);
        Assert.Equal(new Vector3(50f, 20f, 0f), InventoryUI.instance.GetComponentInChildren<MapHandler>(true).markerBalls[0].localPosition);
        // With the view pitched down, a middle click pings the ground in front of the player. The
        // ping's height is checked to three decimals at 150.05.
        PlayerTests.Run("mouse 50 -500", "wait 1");
        PlayerTests.Key("Mouse2");
        // Ping and marker arrays are indexed by PlayerTeamIndex, one slot per team member.
        Assert.Equal(150.05f, markers.m_PingMarkers[handler.LocalPlayer.PlayerTeamIndex].position.y, 3);
        TABGPlayerClient mate = OtherPlayerJoins(6, handler.LocalPlayer.GroupIndex, "Mate");
        OtherPlayerJoins(5, 3, "Rival");
        // The marker event fields are player, action byte, position, Vector3.up and type byte.
        void Sends(byte player, MarkerActionType action, MarkerType type, Vector3 position) => ServerSends(EventCode.MARKER_RECIEVED, w =>
        {
            w.Write(player);
            w.Write((byte)action);
            WriteV3(w, position);
            WriteV3(w, Vector3.up);
            w.Write((byte)type);
        });

        // A marker from player 5, who is on another team, changes nothing: the local marker stays
        // the only active one.
        Sends(5, MarkerActionType.Add, MarkerType.Marker, new Vector3(9f, 0f, 9f));
        Assert.Single(markers.markers, m => m.active);
        Sends(6, MarkerActionType.Add, MarkerType.Marker, new Vector3(4f, 0f, 8f));
        Sends(6, MarkerActionType.Add, MarkerType.Ping, new Vector3(2f, 1f, 3f));
        // The mate's marker lands in its own slot at the sent position, labelled with its name,
        // and its ping is active beside it.
        Marker placed = markers.markers[mate.PlayerTeamIndex];
        Assert.True(placed.active);
        Assert.Equal(new Vector3(4f, 0f, 8f), placed.markerObject.position);
        Assert.Equal("Mate", placed.markerObject.GetComponentInChildren<TMPro.TextMeshPro>().text);
        Assert.True(markers.m_PingMarkers[mate.PlayerTeamIndex].active);

        // After 260 frames (5.2 s) the ping has faded while the marker stays until an explicit
        // Remove, which needs no position.
        Frames(260);
        Assert.False(markers.m_PingMarkers[mate.PlayerTeamIndex].active);
        Assert.True(markers.markers[mate.PlayerTeamIndex].active);
        Sends(6, MarkerActionType.Remove, MarkerType.Marker, Vector3.zero);
        Assert.False(markers.markers[mate.PlayerTeamIndex].active);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ChatGoesOutThroughTheServerAndTeammatesMessagesShowOverTheirHeads()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient mate = OtherPlayerJoins(6, handler.LocalPlayer.GroupIndex, "Mate");
        // The mate needs a body, because incoming chat text is shown on the TextMeshPro over its
        // head.
        PlayerMovesTo(6, new Vector3(3f, 0f, 3f));

        PlayerTests.Key("Return");
        Program.Execute("type hello");
        PlayerTests.Key("Return");
        // The outgoing chat is an RpcSendMessageToOthers with sub-operation SendChatMessage. Its
        // data holds the local index, the byte count and the UTF-16 text, so "hello" gives a count
        // of 10.
        var sent = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers
            && (byte)o.Parameters[(byte)ServerParameter.SubOperationCode] == (byte)RpcCode.SendChatMessage);
        byte[] data = (byte[])sent.Parameters[(byte)ServerParameter.Data];
        Assert.Equal(handler.LocalPlayer.PlayerIndex, data[0]);
        Assert.Equal("hello", Encoding.Unicode.GetString(data, 2, data[1]));

        string heard = null;
        // The callback registered here receives the sender's record and the text, and the
        // assertion builds "Mate: gg" from them.
        handler.AddOnChatMessagerecievedAction((player, text) => heard = player.PlayerName + ": " + text);
        ServerSends(EventCode.SEND_CHAT_MESSAGE, w =>
        {
            w.Write((byte)6);
            WriteText(w, "gg");
        });
        Assert.Equal("Mate: gg", heard);
        Assert.Equal("gg", mate.PlayerObject.GetComponentInChildren<TMPro.TextMeshPro>().text);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AntiCheatDataIsRelayedBothWaysAndAKickShowsItsReasonInsteadOfTheDisconnectError()
    {
        ProgramTests.StartAndEnterMatch();

        // A UInt16 length of 3 is followed by three bytes. The client logs them as a C# array
        // literal with a trailing comma and relays a DataRequest to the server.
        string log = Logged(() => ServerSends(EventCode.PLAYER_AC, w =>
        {
            w.Write((ushort)3);
            w.Write(new byte[] { 9, 8, 7 });
        }));
        Assert.Contains("new byte[] { 9, 8, 7, }", log);
        var relayed = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RouteToServer);
        Assert.Equal((byte)TABG_SubOpCodes.DataRequest, relayed.Parameters[(byte)ParameterCode.SubOperation]);
        // The relayed data is a little-endian Int32 32, the byte size of a SHA-256 digest,
        // followed by the SHA-256 digest of the three received bytes.
        byte[] answer = System.Security.Cryptography.SHA256.HashData(new byte[] { 9, 8, 7 });
        Assert.Equal(new byte[] { 32, 0, 0, 0 }.Concat(answer), (byte[])relayed.Parameters[(byte)ParameterCode.Data]);

        // Key 9 carries the reason byte Kick_Ban and key 12 a zero, and the message box shows the
        // KICK_BAN text.
        PhotonServerStandIn.SendEvent((byte)EventCode.THROW_KICK, new Dictionary<byte, object> { { 9, (byte)KickMessage.Kick_Ban }, { 12, (byte)0 } });
        Frames(2);
        UIMessageBox box = GlobalCanvasSingleton.Instance.UIMessageBox;
        Assert.Equal(ErrorMessages.KICK_BAN, box.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);

        // The disconnect that follows the kick returns to build index 0, and closing the box
        // deactivates its m_Holder.
        PhotonServerConnector.Client.Disconnect();
        Frames(3);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        box.Close();
        Assert.False(box.transform.Find("m_Holder").gameObject.activeSelf);
        // Leaving the run logs the anti-cheat client's deinitialization.
        Assert.Contains("[ACClient] Deinitialized.", Logged(ProgramTests.LeaveRun));
    }

    [Fact]
    public void StaleUpdatesEventsForOthersAndChangesToTheDeadOrTheLocalPlayerAreIgnored()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");

        // The update stamped 9 arrives after the one stamped 10, so the client ignores it and
        // keeps the position (1, 0, 1).
        PlayerMovesTo(5, new Vector3(1f, 0f, 1f), 10f);
        PlayerMovesTo(5, new Vector3(9f, 0f, 9f), 9f);
        Assert.Equal(new Vector3(1f, 0f, 1f), rival.PlayerPosition);

        // Key 14 names a user id other than this client's, so the join is ignored and no record
        // exists for index 7.
        ServerSends(EventCode.PLAYER_JOIN, w =>
        {
            w.Write((byte)7);
            w.Write((byte)4);
            w.Write("Ghost");
            w.Write("user-Ghost");
            w.Write(0);
            w.Write(false);
        }, (14, "someone-else"));
        Assert.Null(handler.GetPlayer(7));

        // A leave event for the local index is ignored, and the local record stays registered.
        ServerSends(EventCode.PLAYER_LEAVE, w =>
        {
            w.Write(handler.LocalPlayer.PlayerIndex);
            w.Write(true);
        });
        Assert.Same(handler.LocalPlayer, handler.GetPlayer(handler.LocalPlayer.PlayerIndex));

        // A byte.MaxValue killer is not the local player, so no kill is counted. The health change
        // sent after the death is ignored for the dead player.
        PlayerDies(5, byte.MaxValue, "Rival");
        ServerSends(EventCode.HEALTH_CHANGE, w =>
        {
            w.Write((byte)5);
            w.Write(80f);
        });
        Assert.True(rival.IsDead);
        Assert.NotEqual(80f, rival.Health);
        Assert.Equal(0, handler.LocalPlayer.NumberOfKills);
        ProgramTests.LeaveRun();
    }

    private static int InitRequests()
    {
        // Init requests are counted by comparing each operation's code with the value of
        // EventCode.Init; every retry adds one.
        return PhotonServerStandIn.CustomOperations.Count(o => o.Code == (byte)EventCode.Init);
    }

    /// <summary>Runs frames until the client sends its next init request, at most the given number.</summary>
    private static void UntilNextInitRequest(int frames)
    {
        // The loop stops when the count changes or the frames run out. It does not fail when no
        // request arrives, so callers check counts or room names afterwards.
        int sent = InitRequests();
        for (int i = 0; i < frames && InitRequests() == sent; i++)
        {
            Frames(1);
        }
    }

    /// <summary>The rejoin flag and the squad fill of the last init request, read past the fields before them.</summary>
    private static (bool Rejoining, bool FillSquad) LastInitRequest()
    {
        // The init payload is read in order. Fields before the flags are skipped: three strings, a
        // UInt64, a bool, a byte, a counted int list, and a string. Any change to that layout
        // shifts the offsets and makes the flags read wrong bytes.
        byte[] data = (byte[])PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)EventCode.Init).Parameters[(byte)ParameterKey.Data];
        using (BinaryReader r = new BinaryReader(new MemoryStream(data)))
        {
            r.ReadString();
            r.ReadString();
            r.ReadString();
            r.ReadUInt64();
            r.ReadBoolean();
            r.ReadByte();
            // The Int32 count is followed by that many 4-byte ints, which are skipped as raw
            // bytes; a count of 3 skips 12 bytes.
            r.ReadBytes(r.ReadInt32() * sizeof(int));
            r.ReadString();
            // The rejoin flag comes next, followed by a string, an Int32, and finally the
            // squad-fill flag.
            bool rejoining = r.ReadBoolean();
            r.ReadString();
            r.ReadInt32();
            return (rejoining, r.ReadBoolean());
        }
    }

    private static string MessageBoxText()
    {
        // Passing true includes inactive children, so the text can be read even while the box's
        // holder is hidden.
        return GlobalCanvasSingleton.Instance.UIMessageBox.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text;
    }

    [Fact]
    public void AnUnansweredOrRejectedInitRequestIsRetriedInANewRoomUntilTheTenthTryGivesUp()
    {
        // With answers off, the init request gets no reply, which drives the client's
        // timeout-and-retry path.
        PhotonServerStandIn.AnswersInitRequests = false;
        try
        {
            ProgramTests.MenuConnected();
            PhotonServerConnector connector = PhotonServerConnector.Instance;
            int before = InitRequests();
            Program.Click("Ready");
            // Ready must produce the first request within 20 frames.
            UntilNextInitRequest(20);
            string firstRoom = PhotonServerConnector.Client.CurrentRoom.Name;

            // 35 × 50 − 5 = 1745 frames, 34.9 s at 20 ms. The room must not change before 35 s,
            // and the next 100 frames must bring a retry in a different room.
            UntilNextInitRequest(35 * 50 - 5);
            Assert.Equal(firstRoom, PhotonServerConnector.Client.CurrentRoom.Name);
            UntilNextInitRequest(100);
            Assert.NotEqual(firstRoom, PhotonServerConnector.Client.CurrentRoom.Name);

            // Counting from before: request 1 follows Ready and request 2 the timeout. Each
            // rejection for tries 2 to 9 brings one more, reaching 10. The rejection at tries 10
            // brings none, and the client shows MATCHMAKING_FAILED.
            for (int tries = 2; tries <= 10; tries++)
            {
                // The rejection is addressed by the client's UserId; its data is Rejected,
                // SquadDontFit and three further bytes.
                PhotonServerStandIn.SendEvent((byte)EventCode.HANDSHAKE_INIT, new Dictionary<byte, object>
                {
                    { (byte)ParameterKey.UserID, PhotonServerConnector.Client.UserId },
                    { (byte)ParameterKey.Data, new byte[] { (byte)ServerResponse.Rejected, (byte)ServerResponse.SquadDontFit, 40, 4, 2 } }
                });
                UntilNextInitRequest(200);
            }
            Assert.Equal(10, InitRequests() - before);
            Assert.Equal(ErrorMessages.MATCHMAKING_FAILED, MessageBoxText());

            // Closing the failure box leaves a different connector instance than the one captured
            // before Ready.
            Program.Click("m_CloseButton");
            Frames(2);
            Assert.NotSame(connector, PhotonServerConnector.Instance);
        }
        finally
        {
            // The finally restores answering even when an assertion above fails, so later tests
            // still get answered init requests.
            PhotonServerStandIn.AnswersInitRequests = true;
        }
        ProgramTests.LeaveRun();
    }

    /// <summary>Runs frames while another player's client, which the frame loop does not know, is serviced after each.</summary>
    private static void Frames(int count, ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient other)
    {
        for (int i = 0; i < count; i++)
        {
            // The frame loop does not drive the second client, so its Service runs after each
            // frame to move its traffic forward in step.
            Frames(1);
            other.Service();
        }
    }

    [Fact]
    public void AfterADisconnectTheMenuRejoinsTheLastRoomAndSaysSoWhenTheRoomIsGone()
    {
        ProgramTests.StartAndEnterMatch();
        string room = PhotonServerConnector.Client.CurrentRoom.Name;
        // A second client joins the same room, so the room still has a member when the local
        // client drops.
        var other = new ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient(ConnectionProtocol.Udp);
        other.Connect(PhotonServerConnector.Client.MasterServerAddress, "app", "version", null);
        Frames(5, other);
        other.OpJoinRoom(room);
        Frames(8, other);

        // After the disconnect the client is back in the menu, and the message box names the room
        // it left.
        PhotonServerConnector.Client.Disconnect();
        Frames(3, other);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Contains(room, MessageBoxText());
        // Closing the box rejoins the room: the match scene loads, the last init request is
        // flagged as a rejoin, and a body is spawned.
        Program.Click("m_CloseButton");
        Frames(40, other);
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(room, PhotonServerConnector.Client.CurrentRoom.Name);
        Assert.True(LastInitRequest().Rejoining);
        Assert.NotNull(PhotonServerHandler.instance.LocalPlayer.PlayerObject);

        // Both clients disconnect, which leaves the room without members. The menu shows
        // DISCONNECTED_BY_SERVER, and closing it tries the rejoin, which fails with REJOIN_FAILED.
        other.Disconnect();
        PhotonServerConnector.Client.Disconnect();
        Frames(43, other);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.StartsWith(ErrorMessages.DISCONNECTED_BY_SERVER, MessageBoxText());
        Program.Click("m_CloseButton");
        Assert.Equal(ErrorMessages.REJOIN_FAILED, MessageBoxText());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheSavedRegionIsConnectedWhenTheListArrivesAPickedOneIsSavedAndTheSquadFillGoesWithTheInitRequest()
    {
        // First launch (no region chosen yet): a region picked as soon as the list arrives is connected and saved.
        PhotonServerConnector.GoOffline();
        Program.Start();
        Frames(3);
        Program.Execute("click m_RegionDropdown");
        Program.Execute("click EU");
        Assert.Equal("EU", PlayerPrefs.GetString(TABGKeys.REGION_KEY));
        Assert.Equal("EU", PhotonServerConnector.Instance.CurrentRegion);
        ProgramTests.LeaveRun();

        // A saved AS with auto region set to 1 makes the client connect to AS once the list
        // arrives. AS is option index 3 in the five-entry list.
        PlayerPrefs.SetString(TABGKeys.REGION_KEY, "AS");
        PlayerPrefs.SetInt(TABGKeys.AUTO_REGION_KEY, 1);
        PhotonServerConnector.GoOffline();
        Program.Start();
        Frames(20);
        TMPro.TMP_Dropdown regions = GameObject.Find("m_RegionDropdown").GetComponent<TMPro.TMP_Dropdown>();
        PhotonServerConnector connector = PhotonServerConnector.Instance;
        Assert.Equal(new[] { "US_WEST", "US_EAST", "EU", "AS", "Test" }, regions.options.Select(o => o.text));
        Assert.Equal(3, regions.value);
        Assert.Equal("AS", connector.CurrentRegion);
        Assert.Equal("CONNECTED TO REGION", GameObject.Find("m_NumberOfPlayersOnRegionText").GetComponent<TMPro.TextMeshProUGUI>().text);

        PhotonLoadBalancingClient before = PhotonServerConnector.Client;
        // Clicking Ready while the dropdown is open closes it, so the following EU click picks
        // nothing and the region stays AS.
        Program.Execute("click m_RegionDropdown");
        Program.Execute("click Ready");
        Program.Execute("click EU");
        Assert.Equal("AS", connector.CurrentRegion);
        // A real pick switches to EU, saves it in PlayerPrefs and replaces the load-balancing
        // client object.
        Program.Execute("click m_RegionDropdown");
        Program.Execute("click EU");
        Assert.Equal("EU", connector.CurrentRegion);
        Assert.Equal("EU", PlayerPrefs.GetString(TABGKeys.REGION_KEY));
        Assert.NotSame(before, PhotonServerConnector.Client);
        Frames(10);

        // The squad-fill toggle set before Ready travels in the init request, and a fresh start is
        // not flagged as a rejoin.
        GameObject.Find("m_FillUpSquadToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        Program.Click("Ready");
        Frames(5);
        Assert.True(LastInitRequest().FillSquad);
        Assert.False(LastInitRequest().Rejoining);
        ProgramTests.LeaveRun();
    }

    /// <summary>
    /// Finds a match as StartAndEnterMatch does, but the test answers for the server: it accepts the init request (index 0,
    /// group 0), lets the match scene load, readies what the scene's assets hold, then hands over the world state, with the
    /// local player standing at the spawn and the cars that the writer lists.
    /// </summary>
    internal static void EnterMatchAnswering(Vector3 spawn, Action ready, Action<BinaryWriter> cars)
    {
        // Answering is off only until the request is sent. The finally turns it back on, and the
        // test itself answers the pending request below.
        PhotonServerStandIn.AnswersInitRequests = false;
        try
        {
            ProgramTests.MenuConnected();
            Program.Click("Ready");
            UntilNextInitRequest(20);
        }
        finally
        {
            PhotonServerStandIn.AnswersInitRequests = true;
        }
        string user = PhotonServerConnector.Client.UserId;
        // The answer is Accepted with index 0 and group 0, followed by the user id twice. Key 14
        // addresses the event to this client's user id, which the stale-event test shows the
        // client checks.
        ServerSends(EventCode.HANDSHAKE_INIT, w =>
        {
            w.Write((byte)ServerResponse.Accepted);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(user);
            w.Write(user);
        }, (14, user));
        // Three frames let the match scene load before ready runs.
        Frames(3);
        // ready runs after the scene load but before the world state, so database changes made
        // there are in place when the world state spawns cars.
        ready();
        // The local join carries the whole world state, and only the spawn and the car list vary
        // between callers. The fields end with game state WaitingForPlayers.
        ServerSends(EventCode.PLAYER_JOIN, w =>
        {
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(PhotonServerConnector.PlayerName);
            w.Write(user);
            w.Write(false);
            WriteV3(w, spawn);
            w.Write(0f);
            w.Write(false);
            w.Write(false);
            w.Write(100f);
            w.Write(false);
            w.Write((byte)0);
            w.Write(0);
            // cars writes the car count and the cars themselves: an Int32 0 for none, or WriteCar
            // for one.
            cars(w);
            w.Write(0.5f);
            w.Write(0f);
            w.Write(0f);
            w.Write((byte)0);
            w.Write(1);
            w.Write((ushort)0);
            w.Write((byte)GameState.WaitingForPlayers);
        }, (14, user));
    }

    /// <summary>
    /// A car asset as the car database lists it: a body with its damage part (kept up, with no ground under it), a driver
    /// seat and a passenger seat. It is left active, as the game reads the seats off the asset with GetComponentsInChildren,
    /// which passes over inactive objects.
    /// </summary>
    private static GameObject CarPrefab()
    {
        GameObject car = new GameObject("Car", typeof(GenericInputHandler));
        // The car is built inactive. Unity defers Awake for components added to an inactive object
        // until activation, so the components wake at SetActive(true) with mainRig, the seats and
        // the input handler already set.
        car.SetActive(false);
        GameObject body = Child("Body", car.transform, typeof(Rigidbody), typeof(BoxCollider), typeof(Damagable));
        // Gravity is off so the body does not fall, since the test scene has no ground under it.
        body.GetComponent<Rigidbody>().useGravity = false;
        car.AddComponent<Car>().mainRig = body.GetComponent<Rigidbody>();
        foreach (string seatName in new[] { "DriverSeat", "PassengerSeat" })
        {
            Seat seat = Child(seatName, body.transform, typeof(BoxCollider), typeof(Seat)).GetComponent<Seat>();
            seat.exit = Child("Exit", seat.transform, typeof(SeatExit)).GetComponent<SeatExit>();
            // Only the driver seat gets the input handler; the passenger seat's stays null.
            seat.inputHandler = seatName == "DriverSeat" ? car.GetComponent<GenericInputHandler>() : null;
        }
        car.SetActive(true);
        return car;
    }

    /// <summary>One car in the world state: type 0, the index, the network indices of its two seats and its body part at full health.</summary>
    private static void WriteCar(BinaryWriter w, int index)
    {
        // The leading 1 is the car count, written where callers without cars write 0. Then come
        // type 0, the index, 2 seats with indices 0 and 1, a part count of 1, a 0 byte, health 100
        // and the part name "Body", which matches the child name in CarPrefab.
        w.Write(1);
        w.Write(0);
        w.Write(index);
        w.Write(2);
        w.Write(0);
        w.Write(1);
        w.Write((byte)1);
        w.Write((byte)0);
        w.Write(100f);
        w.Write("Body");
    }

    private static int Updates(RpcCode code)
    {
        // Outgoing RPCs are counted by sub-operation, and callers compare the count before and
        // after a span of frames.
        return PhotonServerStandIn.CustomOperations.Count(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers
            && (byte)o.Parameters[(byte)ServerParameter.SubOperationCode] == (byte)code);
    }

    [Fact]
    public void ChunkEntryBringsPlayersAndCarsThatTakeDamageSeatDriversAndLeaveTheCarsPoseToItsLastDriver()
    {
        // The car database is replaced in ready, before the world state arrives, and the world
        // state lists one car with index 7.
        EnterMatchAnswering(new Vector3(0f, 150f, 0f),
            () => SetField(CarDatabase.Instance, "m_Cars", new List<GameObject> { CarPrefab() }),
            w => WriteCar(w, 7));
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient mate = OtherPlayerJoins(5, local.GroupIndex, "Mate");

        // The chunk entry brings mate 5 with health 60 and car 7 at (20, 150, 0). The car is
        // frozen while no one drives it.
        ServerSends(EventCode.CHUNK_ENTRY, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write((byte)1);
            w.Write((ushort)0);
            w.Write((ushort)1);
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(int.MaxValue);
            w.Write(60f);
            w.Write(false);
            w.Write(false);
            w.Write(0);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(7);
            w.Write(100f);
            WriteV3(w, new Vector3(20f, 150f, 0f));
            w.Write((byte)7);
            w.Write(new byte[] { byte.MaxValue, byte.MaxValue });
        });
        Assert.NotNull(mate.PlayerObject);
        Assert.Equal(60f, mate.Health);
        Car car = UnityEngine.Object.FindObjectsOfType<Car>().Single(c => c.name == "Car(Clone)");
        Assert.Equal(new Vector3(20f, 150f, 0f), car.mainRig.position);
        Assert.True(car.isFrozen);

        // The damage event targets car 7 and sets its Damagable to 40.
        ServerSends(EventCode.CAR_DAMAGE, w =>
        {
            w.Write((byte)0);
            w.Write(7);
            w.Write(40f);
        });
        Assert.Equal(40f, car.GetComponentInChildren<Damagable>().CurrentHealth);

        // An accepted GetIn seats the local player as driver, unfreezes the car and makes its
        // rigidbody non-kinematic.
        ServerSends(EventCode.SEAT_ACCEPTED, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write(7);
            w.Write(0);
            w.Write((byte)SeatAction.GetIn);
            WriteV3(w, new Vector3(20f, 150f, 0f));
            w.Write((byte)7);
        });
        Assert.True(local.IsDriving);
        Assert.False(car.isFrozen);
        Assert.False(car.mainRig.isKinematic);
        Assert.True(local.PlayerObject.GetComponent<Sitting>().isSeated);
        // While driving, 50 frames (1 s) produce 8 to 10 RequestPassiveUpdate RPCs, about one
        // every five frames.
        int looks = Updates(RpcCode.RequestPassiveUpdate);
        Frames(50);
        Assert.InRange(Updates(RpcCode.RequestPassiveUpdate) - looks, 8, 10);

        // After GetOut the local player is out of the car. As its last driver it keeps sending
        // ReceiveCarUpdateTemp at 8 to 10 per 50 frames, stops within the next 200 frames, and the
        // car's rigidbody then turns kinematic.
        ServerSends(EventCode.SEAT_ACCEPTED, w =>
        {
            w.Write(local.PlayerIndex);
            w.Write(7);
            w.Write(0);
            w.Write((byte)SeatAction.GetOut);
        });
        Assert.Null(local.CurrentCar);
        Assert.False(local.PlayerObject.GetComponent<Sitting>().isSeated);
        int sent = Updates(RpcCode.ReceiveCarUpdateTemp);
        Frames(50);
        Assert.InRange(Updates(RpcCode.ReceiveCarUpdateTemp) - sent, 8, 10);
        Frames(200);
        sent = Updates(RpcCode.ReceiveCarUpdateTemp);
        Frames(50);
        Assert.Equal(sent, Updates(RpcCode.ReceiveCarUpdateTemp));
        Assert.True(car.mainRig.isKinematic);

        // Player 6 enters the chunk driving car 7, and the bytes {6, 5} seat it and the mate in
        // the same car, with the mate in PassengerSeat.
        TABGPlayerClient driver = OtherPlayerJoins(6, local.GroupIndex, "Driver");
        ServerSends(EventCode.PLAYER_ENTERED_CHUNK, w =>
        {
            w.Write((byte)6);
            w.Write((byte)0);
            w.Write(int.MaxValue);
            w.Write(90f);
            w.Write(false);
            w.Write(false);
            w.Write(0);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(-1);
            w.Write(-1);
            w.Write(-1);
            w.Write((byte)DrivingState.Driving);
            w.Write(7);
            w.Write(new byte[] { 6, 5 });
        });
        Assert.Equal(90f, driver.Health);
        Assert.True(driver.IsDriving);
        Assert.Equal(7, driver.CurrentCar.CarIndex);
        Assert.False(mate.IsDriving);
        Assert.Same(driver.CurrentCar, mate.CurrentCar);
        Assert.Equal("PassengerSeat", mate.PlayerObject.GetComponent<Sitting>().currentSeat.name);
        ProgramTests.LeaveRun();
    }

    /// <summary>A rifle and its bullet as the loot database lists them, under item index 1.</summary>
    private static void RifleInLootDatabase()
    {
        // The prefabs sit under an inactive holder so neither the rifle nor the bullet runs in the
        // scene; spawned copies are named "Rifle(Clone)" and "Bullet(Clone)".
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject bullet = Child("Bullet", prefabs.transform, typeof(MoveTransform), typeof(RaycastTrail), typeof(ProjectileHit), typeof(SpawnerHolder));
        // Zero gravity keeps the bullet on a straight line, so its x stays at the sent target's 1.
        bullet.GetComponent<MoveTransform>().gravity = 0f;
        GameObject rifle = Child("Rifle", prefabs.transform, typeof(Pickup), typeof(Rigidbody), typeof(BoxCollider), typeof(DragHandler), typeof(HoldableObject), typeof(PID), typeof(Recoil), typeof(Gun), typeof(GunSFX), typeof(Weapon));
        rifle.GetComponent<GunSFX>().shootSound = "event:/Guns/Rifle";
        Child("Muzzle", rifle.transform, typeof(ShootPosition));
        Child("Grip", rifle.transform, typeof(RightHandPos));
        rifle.GetComponent<Gun>().projectile = bullet;
        // The item table is set through reflection under index 1, and Init makes the database use
        // it.
        SetField(LootDatabase.Instance, "m_items", new Dictionary<int, PickupDataEntry> { { 1, new PickupDataEntry { prefab = rifle } } });
        LootDatabase.Instance.Init();
    }

    [Fact]
    public void AnotherPlayersWeaponShotHitsAndEffectsFromTheServerPlayOnTheirBody()
    {
        ProgramTests.StartAndEnterMatch();
        RifleInLootDatabase();
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        TABGPlayerClient mate = OtherPlayerJoins(5, local.GroupIndex, "Mate");
        PlayerMovesTo(5, new Vector3(0f, 150f, 10f));

        // The mate equips item 1 in WeaponSlot01, and the Rifle clone appears in its right hand;
        // the eight zero bytes, the 0 and the −1 are not read by the assertions.
        ServerSends(EventCode.PLAYER_CHANGED_WEAPON, w =>
        {
            w.Write((byte)5);
            w.Write((byte)Pickup.EquipSlots.WeaponSlot01);
            w.Write((short)1);
            w.Write(new byte[8]);
            w.Write((byte)0);
            w.Write((short)-1);
        });
        Assert.Equal("Rifle(Clone)", mate.PlayerObject.GetComponent<WeaponHandler>().rightWeapon.name);
        Frames(5);
        // A semi shot with a direction toward (1, 151, 12) spawns a bullet that keeps x at 1 and
        // has passed z 12. It also starts the gun's shoot sound, whose event instance is read
        // through reflection.
        ServerSends(EventCode.START_FIRE, w =>
        {
            w.Write((byte)5);
            w.Write((byte)(FiringMode.Semi | FiringMode.ContainsDirection));
            w.Write(0);
            WriteV3(w, new Vector3(1f, 151f, 12f));
            w.Write((byte)7);
        });
        Transform bullet = GameObject.Find("Bullet(Clone)").transform;
        Assert.True(GetField<FMOD.Studio.EventInstance>(mate.PlayerObject.GetComponent<WeaponHandler>().rightWeapon.GetComponent<GunSFX>(), "shootEventInstance").isValid());
        Assert.Equal(1f, bullet.position.x, 3);
        Assert.True(bullet.position.z > 12f);

        PlayerDeath body = mate.PlayerObject.GetComponent<PlayerDeath>();
        // The float is the new health, not an amount: 55, then 30, then 0, which downs the player.
        ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write((byte)5);
            w.Write(local.PlayerIndex);
            w.Write(55f);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        });
        Assert.Equal(55f, mate.Health);
        Assert.Equal(55f, body.health);
        // With key 15 set to this client's user id, only the player record changes to 30, and the
        // body's PlayerDeath keeps 55.
        ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write((byte)5);
            w.Write(local.PlayerIndex);
            w.Write(30f);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        }, (15, PhotonServerConnector.Client.UserId));
        Assert.Equal(30f, mate.Health);
        Assert.Equal(55f, body.health);
        // Health 0 downs the mate, and the kill feedback reads YOU DOWNED instead of YOU KILLED.
        ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write((byte)5);
            w.Write(local.PlayerIndex);
            w.Write(0f);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        });
        Assert.True(mate.IsDowned);
        Assert.Equal("YOU DOWNED Mate", InventoryUI.instance.GetComponentInChildren<KillFeedback>().youKilledText.text);

        Skydiving skydiving = mate.PlayerObject.GetComponent<Skydiving>();
        Assert.False(skydiving.enabled);
        // The server's Skydiving effect with a 0 float turns on skydiving for the mate's body.
        ServerSends(EventCode.APPLY_EFFECT, w =>
        {
            w.Write((byte)5);
            w.Write((byte)WeaponEffect.Skydiving);
            w.Write(0f);
        });
        Assert.True(skydiving.enabled);
        ProgramTests.LeaveRun();
    }

    private static CatchPhraseVoice Voice(string itemId)
    {
        // Builds a voice with the given item id and one clip per word, named after the word, so
        // the playback checks can read clip names.
        CatchPhraseVoice voice = ScriptableObject.CreateInstance<CatchPhraseVoice>();
        voice.ItemID = itemId;
        foreach (string word in new[] { "I", "AM", "ALIVE" })
        {
            voice.AllWords[word] = new AudioClip { name = word };
        }
        return voice;
    }

    [Fact]
    public void ThrownMessagesCatchphrasesAndPingRepliesGoThroughTheServer()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient mate = OtherPlayerJoins(5, handler.LocalPlayer.GroupIndex, "Mate");
        PlayerMovesTo(5, new Vector3(3f, 150f, 3f));

        // Return opens the chat, the text is typed, and a left click throws it. The data is the
        // local index, the byte count 4 and "hi" in UTF-16 little-endian.
        PlayerTests.Key("Return");
        Program.Execute("type hi");
        PlayerTests.Key("Mouse0");
        var thrown = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RouteToServer);
        Assert.Equal((byte)TABG_SubOpCodes.RequestThrowTalkingRock, thrown.Parameters[(byte)ParameterCode.SubOperation]);
        Assert.Equal(new byte[] { handler.LocalPlayer.PlayerIndex, 4, (byte)'h', 0, (byte)'i', 0 }, thrown.Parameters[(byte)ParameterCode.Data]);

        // The throw event carries the player, the position, two floats and the text. Ten frames
        // later the rock carries a Parrot child, and after 260 more frames its popup shows the
        // text.
        ServerSends(EventCode.THROW_CHAT_MESSAGE, w =>
        {
            w.Write((byte)5);
            WriteV3(w, new Vector3(3f, 151f, 3f));
            w.Write(0f);
            w.Write(90f);
            WriteText(w, "hi");
        });
        Frames(10);
        GameObject rock = GameObject.Find("m_rock(Clone)");
        Assert.NotNull(rock.transform.Find("Parrot(Clone)"));
        Frames(260);
        Assert.Equal("hi", rock.GetComponent<TalkingRock>().m_chatPopup.GetComponentInChildren<TMPro.TextMeshPro>().text);

        // The local voice and the mate's are both registered. C sends a SendMessageToOthers RPC,
        // and a CATCH_PHRASE from player 5 plays "I", then "AM" 30 frames (0.6 s) later.
        CatchPhraseBank.Instance.voices = new[] { Voice(CatchPhraseBank.currentVoiceID), Voice(mate.catchphraseVoice) };
        PlayerTests.Key("C");
        var said = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers);
        Assert.Equal((byte)RpcCode.SendMessageToOthers, said.Parameters[(byte)ServerParameter.SubOperationCode]);
        ServerSends(EventCode.CATCH_PHRASE, w => w.Write((byte)5));
        AudioSource mouth = mate.PlayerObject.GetComponentInChildren<PlayCatchphrase>().GetComponent<AudioSource>();
        Assert.Equal("I", mouth.clip.name);
        Frames(30);
        Assert.Equal("AM", mouth.clip.name);

        // The reply to ping 77 comes three frames after registration and is handled in the first
        // of the next two frames. Four frames at 20 ms give the 80 ms the assertion expects.
        PingHandler.AddPingMessage(77);
        Frames(3);
        string log = Logged(() =>
        {
            // Key 18 carries the ping id as a little-endian Int32.
            PhotonServerStandIn.SendEvent((byte)EventCode.PING_RECIEVED, new Dictionary<byte, object> { { 18, BitConverter.GetBytes(77) } });
            Frames(2);
        });
        string reply = log.Split('\n').First(line => line.StartsWith("Ping: "));
        Assert.InRange(float.Parse(reply.Substring(6, reply.Length - 9)), 79.9f, 80.1f);
        ProgramTests.LeaveRun();
    }

    private static void PlayerDowned(byte index)
    {
        // A damage event from attacker 9 that sets health to 0, which downs the player.
        ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write(index);
            w.Write((byte)9);
            w.Write(0f);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        });
    }

    private static byte[] LastReviveState()
    {
        // Returns the data of the most recent SendRevivingState RPC, so each check sees only the
        // state sent last.
        return (byte[])PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers
            && (byte)o.Parameters[(byte)ServerParameter.SubOperationCode] == (byte)RpcCode.SendRevivingState).Parameters[(byte)ServerParameter.Data];
    }

    [Fact]
    public void TheLocalPlayerRevivesADownedTeammateAndIsRevivedThroughTheServer()
    {
        EnterMatchAnswering(new Vector3(0f, 150f, 0f), () => { }, w => w.Write(0));
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        TABGPlayerClient mate = OtherPlayerJoins(5, local.GroupIndex, "Mate");
        PlayerMovesTo(5, new Vector3(0f, 150f, 2f));
        PlayerDowned(5);
        Assert.True(mate.IsDowned);
        PlayerDeath mateBody = mate.PlayerObject.GetComponent<PlayerDeath>();
        Assert.True(mateBody.isDown);

        // Pressing E near the downed mate, 2 units away, sends Start with the reviver index, the
        // reviver's group index and target 5.
        Press(KeyCode.E);
        Assert.Equal(new byte[] { (byte)ReviveState.Start, local.PlayerIndex, local.GroupIndex, 5 }, LastReviveState());
        // The server's Start lists the target, then the reviver and a 90, and the local progress
        // bar then reads HELPING FRIEND UP.
        ServerSends(EventCode.REVIVE_START, w => w.Write(new byte[] { (byte)ReviveState.Start, 5, local.PlayerIndex, 90 }));
        Assert.Equal("HELPING FRIEND UP", local.PlayerObject.GetComponentInChildren<ProgressBar>().text.text);
        // Thirty frames later the client sends Finished, and the server's Finished stands the mate
        // up.
        Frames(30);
        Assert.Equal(new byte[] { (byte)ReviveState.Finished, local.PlayerIndex, local.GroupIndex, 5 }, LastReviveState());
        ServerSends(EventCode.REVIVE_START, w => w.Write(new byte[] { (byte)ReviveState.Finished, 5, local.PlayerIndex }));
        Assert.False(mate.IsDowned);
        Assert.False(mateBody.isDown);

        PlayerDowned(local.PlayerIndex);
        PlayerDeath body = local.PlayerObject.GetComponent<PlayerDeath>();
        Assert.True(body.isDown);
        // With player 5 reviving the downed local player and a 20 in the payload, the local body's
        // health reads between 23 and 27 after 10 frames.
        ServerSends(EventCode.REVIVE_START, w => w.Write(new byte[] { (byte)ReviveState.Start, local.PlayerIndex, 5, 20 }));
        Frames(10);
        Assert.InRange(body.health, 23f, 27f);
        ServerSends(EventCode.REVIVE_START, w => w.Write(new byte[] { (byte)ReviveState.Finished, local.PlayerIndex, 5 }));
        Assert.False(body.isDown);
        Assert.False(local.IsDowned);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheLocalPlayerTakesTheEffectsThatTheServerRelaysAndReportsItsLanding()
    {
        EnterMatchAnswering(new Vector3(0f, 150f, 0f), () => { }, w => w.Write(0));
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        Player body = local.PlayerObject.GetComponent<Player>();

        AddPlayerEffect slow = Make<AddPlayerEffect>("Slowing Spell");
        slow.effectType = PlayerEffectType.MovementSlow;
        slow.amount = 0.5f;
        slow.duration = 1f;
        // Applying the slow locally leaves the speed multiplier at 1 after a frame. The effect
        // only goes out as a ProcEffect RPC.
        slow.DoEffect(body.transform, 1f);
        Frames(1);
        Assert.Equal(1f, body.stats.speedMultiplier);
        var sent = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers);
        Assert.Equal((byte)RpcCode.ProcEffect, sent.Parameters[(byte)ServerParameter.SubOperationCode]);
        // Sending that RPC's data back as APPLY_EFFECT under key 17 applies the effect: the
        // multiplier reads 0.4, and 55 frames (1.1 s) later, past the 1 s duration, it is back at
        // 1.
        PhotonServerStandIn.SendEvent((byte)EventCode.APPLY_EFFECT, new Dictionary<byte, object> { { 17, sent.Parameters[(byte)ServerParameter.Data] } });
        Frames(2);
        Assert.Equal(0.4f, body.stats.speedMultiplier, 3);
        Frames(55);
        Assert.Equal(1f, body.stats.speedMultiplier);

        // The plane flies at height 115 and drops the local player there. The skydive ends within
        // 150 frames, and the landing report carries the index at byte 0 and a height between 100
        // and 110 at byte 5.
        ServerSends(EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.Flying);
            WriteV3(w, new Vector3(-100f, 115f, 0f));
            WriteV3(w, new Vector3(100f, 115f, 0f));
            w.Write(0.5f);
            w.Write((byte)0);
        });
        ServerSends(EventCode.AIRPLANE_DROP, w =>
        {
            w.Write(local.PlayerIndex);
            WriteV3(w, new Vector3(0f, 115f, 0f));
            WriteV3(w, Vector3.forward);
        });
        Skydiving skydiving = body.GetComponent<Skydiving>();
        Assert.True(skydiving.enabled);
        Frames(150);
        Assert.False(skydiving.enabled);
        var landed = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RouteToServer);
        Assert.Equal((byte)TABG_SubOpCodes.RequestSkydiveLand, landed.Parameters[(byte)ParameterCode.SubOperation]);
        byte[] at = (byte[])landed.Parameters[(byte)ParameterCode.Data];
        Assert.Equal(local.PlayerIndex, at[0]);
        Assert.InRange(BitConverter.ToSingle(at, 5), 100f, 110f);
        ProgramTests.LeaveRun();
    }
}
