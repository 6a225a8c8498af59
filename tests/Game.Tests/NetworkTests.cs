using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using Landfall.Network;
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
}
