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
    private static string CaptureLog(Action action)
    {
        TextWriter previous = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(previous);
        }
        return writer.ToString();
    }

    [Fact]
    public void PingReplyLogsTheRoundTripTimeOnceAndAnUnknownReplyIsAnError()
    {
        Frames(1);
        PingHandler.AddPingMessage(7001);
        Frames(5);

        string first = CaptureLog(() => PingHandler.PingMessageRecieved(7001));
        string second = CaptureLog(() => PingHandler.PingMessageRecieved(7001));

        Assert.StartsWith("Ping: ", first);
        Assert.EndsWith(" ms", first.Trim());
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
        queue.Run();
        queue.Run();
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, handled);

        handled.Clear();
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

        stats.AddXP(4800);
        Assert.Equal(0u, stats.level);
        Assert.Equal(4800u, stats.xp);

        stats.AddXP(1);
        Assert.Equal(1u, stats.level);
        Assert.Equal(1u, stats.xp);

        BattlepassInstanceStats rich = new BattlepassInstanceStats("BATTLE_PASS_SEASON01");
        rich.AddXP(1000000);
        Assert.Equal(10u, rich.level);
        uint spent = 0;
        for (uint level = 0; level < 10; level++)
        {
            spent += (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(level, "BATTLE_PASS_SEASON01"));
        }
        Assert.Equal(1000000u - spent, rich.xp);
    }

    [Fact]
    public void BattlepassStatsKeepOnePerPassAndHandOutAnUnstoredFallback()
    {
        BattlepassStats stats = new BattlepassStats("SEASON01");
        Assert.True(stats.HasPass("SEASON01"));
        Assert.False(stats.HasPass("SEASON02"));

        BattlepassInstanceStats fallback = stats.GetPass("SEASON02");
        fallback.AddXP(5000);
        Assert.False(stats.HasPass("SEASON02"));
        Assert.Equal(0u, stats.GetPass("SEASON02").level);

        stats.SetStatInstance(fallback);
        stats.SetStatInstance(fallback);
        Assert.Same(fallback, stats.GetPass("SEASON02"));
        Assert.Equal(2, stats.IntanceStats.Length);

        stats.AddPass("SEASON03");
        Assert.True(stats.HasPass("SEASON03"));
    }

    [Fact]
    public void NativeLoaderPlatformChecksMatchTheRunningSystem()
    {
        Assert.Equal(OperatingSystem.IsWindows(), dll_helper.is_windows());
        Assert.Equal(OperatingSystem.IsLinux(), dll_helper.is_linux());
    }

    /// <summary>Hands the client a server event whose payload the writer fills, then runs two frames.</summary>
    private static void ServerSends(EventCode code, Action<BinaryWriter> write, params (byte Key, object Value)[] parameters)
    {
        MemoryStream payload = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(payload))
        {
            write(writer);
        }
        Dictionary<byte, object> eventParameters = parameters.ToDictionary(p => p.Key, p => p.Value);
        eventParameters[(byte)ParameterCode.Data] = payload.ToArray();
        PhotonServerStandIn.SendEvent((byte)code, eventParameters);
        Frames(2);
    }

    private static void WriteText(BinaryWriter writer, string text)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(text);
        writer.Write((byte)bytes.Length);
        writer.Write(bytes);
    }

    private static void WriteV3(BinaryWriter writer, Vector3 v)
    {
        writer.Write(v.x);
        writer.Write(v.y);
        writer.Write(v.z);
    }

    /// <summary>Another player joins the match: index, team, name, game id, no blessings, not skydiving.</summary>
    private static TABGPlayerClient OtherPlayerJoins(byte index, byte team, string name)
    {
        ServerSends(EventCode.PLAYER_JOIN, w =>
        {
            w.Write(index);
            w.Write(team);
            w.Write(name);
            w.Write("user-" + name);
            w.Write(0);
            w.Write(false);
        });
        return PhotonServerHandler.instance.GetPlayer(index);
    }

    /// <summary>A PLAYER_UPDATE for one player on foot: position, look (15, 90), aiming down sights, standing.</summary>
    private static void PlayerMovesTo(byte index, Vector3 position, float timestamp = -1f)
    {
        MemoryStream update = new MemoryStream();
        using (BinaryWriter w = new BinaryWriter(update))
        {
            w.Write((byte)1);
            w.Write(index);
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
        PhotonServerStandIn.SendEvent((byte)EventCode.PLAYER_UPDATE, new Dictionary<byte, object> { { 17, update.ToArray() }, { 255, timestamp < 0f ? Time.time : timestamp } });
        Frames(2);
    }

    [Fact]
    public void PlayersJoinGetTheirAccountIdsAndLeaveTheMatch()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        Assert.Equal(1, handler.GetTeamsAlive());

        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        Assert.Equal("Rival", rival.PlayerName);
        Assert.Equal(2, handler.GetPlayersAlive());
        Assert.Equal(2, handler.GetTeamsAlive());

        ServerSends(EventCode.PLAYER_ACCOUNT_ID, w =>
        {
            w.Write((byte)1);
            w.Write((byte)5);
            w.Write(76561198000000005UL);
            WriteText(w, "PF-RIVAL");
        });
        Assert.Equal("76561198000000005", rival.SteamID);
        Assert.Equal("PF-RIVAL", rival.PlayFabID);

        ServerSends(EventCode.PLAYER_LEAVE, w =>
        {
            w.Write((byte)5);
            w.Write(true);
        });
        Assert.Null(handler.GetPlayer(5));
        Assert.Equal(1, handler.GetTeamsAlive());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MatchModeIsKeptForTheNextMenuAndGameModeButtonsPickTheMode()
    {
        Program.Start();
        Frames(10);
        PhotonServerConnector connector = PhotonServerConnector.Instance;
        TMPro.TMP_Dropdown matchModes = GameObject.Find("m_MatchModeDropdown").GetComponent<TMPro.TMP_Dropdown>();
        Assert.Equal(new[] { "SOLO", "SQUAD", "DUO" }, matchModes.options.Select(o => o.text));

        matchModes.value = 2;
        Program.Click("m_BombGameModeButton");
        Assert.Equal(MatchMode.DUO, connector.CurrentMatchMode);
        Assert.Equal(GameMode.Bomb, connector.CurrentGameMode);
        Assert.Equal("DUO", PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY));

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
        byte local = PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        Assert.Null(rival.PlayerObject);

        PlayerMovesTo(5, new Vector3(10f, 2f, 30f));
        Assert.NotNull(rival.PlayerObject);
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

        ServerSends(EventCode.PLAYER_LEFT_CHUNK, w => w.Write(new byte[] { 5, 1, local }));
        Assert.True(rival.PlayerObject == null);
        Assert.Same(rival, PhotonServerHandler.instance.GetPlayer(5));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ThePlaneFliesTheJumpIsAskedForAndThePlayersDropAndLand()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");

        ServerSends(EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.Flying);
            WriteV3(w, new Vector3(-100f, 200f, 0f));
            WriteV3(w, new Vector3(100f, 200f, 0f));
            w.Write(0.5f);
            w.Write((byte)0);
        });
        Assert.Equal(GameState.Started, ClientGameHandler.CurrentGameState);
        Assert.Same(Dropper.Instance.PlayerSeat, local.PlayerObject.GetComponent<Sitting>().currentSeat);
        Assert.True(local.PlayerObject.GetComponent<Skydiving>().isOnTruck);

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
        Assert.True(local.HasDropped);
        Assert.True(local.PlayerObject.GetComponent<Skydiving>().enabled);
        Assert.False(local.PlayerObject.GetComponent<Skydiving>().isOnTruck);

        ServerSends(EventCode.AIRPLANE_DROP, w =>
        {
            w.Write((byte)5);
            WriteV3(w, new Vector3(10f, 190f, 0f));
            WriteV3(w, Vector3.forward);
        });
        Skydiving rivalSkydiving = rival.PlayerObject.GetComponent<Skydiving>();
        Assert.True(rivalSkydiving.enabled);
        ServerSends(EventCode.PLAYER_LAND, w =>
        {
            w.Write((byte)5);
            WriteV3(w, new Vector3(12f, 3f, 4f));
        });
        Assert.False(rivalSkydiving.enabled);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheRingTakesTheServersTargetMovesWhenToldAndReportsTheLocalPlayerOutside()
    {
        ProgramTests.StartAndEnterMatch();
        TheRing ring = TheRing.Instance;
        Assert.NotNull(ring);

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

        ServerSends(EventCode.RING_UPDATE, w => w.Write((byte)2));
        Assert.Equal(new Vector3(300f, 0f, 400f), ring.currentBluePosition);
        Assert.Equal(50f, ring.currentBlueSize);

        ring.KillPlayersOutside();
        Frames(1);
        var report = PhotonServerStandIn.CustomOperations.Last(o => o.Code == 212);
        Assert.Equal((byte)180, report.Parameters[19]);
        Assert.Equal(new[] { PhotonServerHandler.instance.LocalPlayer.PlayerIndex }, report.Parameters[18]);
        ProgramTests.LeaveRun();
    }

    private static void PlayerDies(byte index, byte killer, string name)
    {
        ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            w.Write(index);
            w.Write(killer);
            w.Write(byte.MaxValue);
            WriteText(w, name);
            w.Write(7);
            w.Write(false);
        });
    }

    [Fact]
    public void KillsEliminateTeamsAndTheLocalTeamGetsItsPlacementAndLeaves()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");

        PlayerDies(5, local.PlayerIndex, "Rival");
        Assert.True(rival.IsDead);
        Assert.Equal(1, local.NumberOfKills);
        Assert.Equal(1, handler.GetPlayersAlive());
        Assert.Equal("YOU KILLED Rival", InventoryUI.instance.GetComponentInChildren<KillFeedback>().youKilledText.text);

        ServerSends(EventCode.TEAM_DEAD, w => w.Write(new byte[] { 3, 2, 0 }));
        Assert.Equal(1, handler.GetTeamsAlive());
        Assert.False(handler.GameEnded);

        ServerSends(EventCode.TEAM_DEAD, w => w.Write(new byte[] { local.GroupIndex, 2, 0 }));
        Assert.True(handler.GameEnded);
        Assert.True(handler.DidSelfLeave);
        Assert.True(UILockedOutScreen.IS_ACTIVE);
        Assert.NotNull(PhotonServerConnector.Client.CurrentRoom);
        Frames(110);
        Assert.Null(PhotonServerConnector.Client.CurrentRoom);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ServerRestartBringsTheDeadBackAtTheStartWithNoKills()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient local = handler.LocalPlayer;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");
        PlayerDies(5, local.PlayerIndex, "Rival");
        GameObject before = local.PlayerObject;

        ServerSends(EventCode.START_COUNTDOWN, w => { });
        Assert.Equal(2, handler.GetPlayersAlive());
        Assert.Equal(0, local.NumberOfKills);
        Assert.Equal(100f, rival.Health);
        Assert.Equal(new Vector3(212f, 150f, -45f), rival.PlayerObject.transform.position);
        Assert.True(before == null);
        Assert.Same(local.PlayerObject, Player.localPlayer.gameObject);
        Assert.True(TheRing.Instance == null);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ChatGoesOutThroughTheServerAndTeammatesMessagesShowOverTheirHeads()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient mate = OtherPlayerJoins(6, handler.LocalPlayer.GroupIndex, "Mate");
        PlayerMovesTo(6, new Vector3(3f, 0f, 3f));

        Input.SetKey(KeyCode.Return, true);
        Frames(1);
        Input.SetKey(KeyCode.Return, false);
        Frames(1);
        InventoryUI.instance.GetComponentInChildren<TMPro.TMP_InputField>().text = "hello";
        Input.SetKey(KeyCode.Return, true);
        Frames(1);
        Input.SetKey(KeyCode.Return, false);
        Frames(1);
        var sent = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RpcSendMessageToOthers
            && (byte)o.Parameters[(byte)ServerParameter.SubOperationCode] == (byte)RpcCode.SendChatMessage);
        byte[] data = (byte[])sent.Parameters[(byte)ServerParameter.Data];
        Assert.Equal(handler.LocalPlayer.PlayerIndex, data[0]);
        Assert.Equal("hello", Encoding.Unicode.GetString(data, 2, data[1]));

        string heard = null;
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
        PhotonServerHandler handler = PhotonServerHandler.instance;

        string log = CaptureLog(() => ServerSends(EventCode.PLAYER_AC, w =>
        {
            w.Write((ushort)3);
            w.Write(new byte[] { 9, 8, 7 });
        }));
        Assert.Contains("new byte[] { 9, 8, 7, }", log);

        handler.ClientSendACDataChannelRequest(new byte[] { 1, 2 });
        Frames(1);
        var relayed = PhotonServerStandIn.CustomOperations.Last(o => o.Code == (byte)OperationCode.RouteToServer);
        Assert.Equal((byte)TABG_SubOpCodes.DataRequest, relayed.Parameters[(byte)ParameterCode.SubOperation]);
        Assert.Equal(new byte[] { 2, 0, 0, 0, 1, 2 }, relayed.Parameters[(byte)ParameterCode.Data]);

        PhotonServerStandIn.SendEvent((byte)EventCode.THROW_KICK, new Dictionary<byte, object> { { 9, (byte)KickMessage.Kick_Ban }, { 12, (byte)0 } });
        Frames(2);
        UIMessageBox box = GlobalCanvasSingleton.Instance.UIMessageBox;
        Assert.Equal(ErrorMessages.KICK_BAN, box.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);

        PhotonServerConnector.Client.Disconnect();
        Frames(3);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        box.Close();
        Assert.False(box.transform.Find("m_Holder").gameObject.activeSelf);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void StaleUpdatesEventsForOthersAndChangesToTheDeadOrTheLocalPlayerAreIgnored()
    {
        ProgramTests.StartAndEnterMatch();
        PhotonServerHandler handler = PhotonServerHandler.instance;
        TABGPlayerClient rival = OtherPlayerJoins(5, 3, "Rival");

        PlayerMovesTo(5, new Vector3(1f, 0f, 1f), 10f);
        PlayerMovesTo(5, new Vector3(9f, 0f, 9f), 9f);
        Assert.Equal(new Vector3(1f, 0f, 1f), rival.PlayerPosition);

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

        ServerSends(EventCode.PLAYER_LEAVE, w =>
        {
            w.Write(handler.LocalPlayer.PlayerIndex);
            w.Write(true);
        });
        Assert.Same(handler.LocalPlayer, handler.GetPlayer(handler.LocalPlayer.PlayerIndex));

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
}
