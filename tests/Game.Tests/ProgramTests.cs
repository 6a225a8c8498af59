using System.IO;
using Landfall.Network;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using ExitGames.Client.Photon.StandIn;
using TABGPhoton.Common;
using Xunit;

public class ProgramTests : EngineTest
{
    [Fact]
    public void StartLoadsSceneZeroRunsFramesAndQuits()
    {
        Program.Start();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<ManagedUpdateHandler>());
        int frame = Time.frameCount;

        Program.Run(new StringReader("wait 10\nquit\nwait 5\n"));

        Assert.Equal(frame + 10, Time.frameCount);
        Assert.Null(Object.FindObjectOfType<ManagedUpdateHandler>());
    }

    [Fact]
    public void KeyCommandHoldsTheKeyForTheFollowingFrames()
    {
        Program.Start();
        StringWriter error = new StringWriter();
        TextWriter standardError = System.Console.Error;
        System.Console.SetError(error);
        try
        {
            Program.Execute("key Foo down");
        }
        finally
        {
            System.Console.SetError(standardError);
        }
        Assert.Equal("Bad argument: key Foo down", error.ToString().Trim());
        Program.Execute("key W down");
        Frames(1);
        Assert.True(Input.GetKey(KeyCode.W));
        Assert.True(Input.GetAxis("Vertical") > 0f);
        Program.Execute("key W up");
        Frames(1);
        Assert.False(Input.GetKey(KeyCode.W));
    }

    [Fact]
    public void ClickingStartFindsAMatchLoadsTheMatchAndSpawnsTheLocalPlayer()
    {
        StartAndEnterMatch();

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        TABGPlayerClient local = PhotonServerHandler.instance.LocalPlayer;
        Assert.Equal(PhotonServerConnector.PlayerIndex, local.PlayerIndex);
        Assert.Same(Player.localPlayer.gameObject, local.PlayerObject);
        Assert.Equal(100f, local.Health);
        Assert.Equal(GameState.WaitingForPlayers, ClientGameHandler.CurrentGameState);
        LeaveRun();
    }

    [Fact]
    public void TheMatchsKeysOpenTheInventoryTheEscapePageTheMapAndTheScoreboard()
    {
        StartAndEnterMatch();
        Assert.Equal(MenuState.TABGMenuState.Game, MenuState.CurrentMenuState);

        Press("Tab");
        Assert.True(InventoryUI.instance.inventoryObject.activeSelf);
        Press("Tab");
        Assert.False(InventoryUI.instance.inventoryObject.activeSelf);
        Press("Escape");
        Assert.Equal(MenuState.TABGMenuState.Escape, MenuState.CurrentMenuState);
        Press("Escape");
        Assert.Equal(MenuState.TABGMenuState.Game, MenuState.CurrentMenuState);

        Press("M");
        Assert.True(MapHandler.isMiniMap);
        Press("M");

        Transform scoreboard = PhotonServerHandler.instance.transform;
        Program.Execute("key Q down");
        Program.Execute("wait 2");
        Assert.True(scoreboard.Find("m_ScoreBoardObject").gameObject.activeSelf);
        Assert.Equal(1, scoreboard.Find("m_BoxGridObject").childCount);
        Program.Execute("key Q up");
        Program.Execute("wait 1");
        Assert.False(scoreboard.Find("m_ScoreBoardObject").gameObject.activeSelf);
        LeaveRun();
    }

    [Fact]
    public void ModesMatchesRunOnTheirScenesRootsFromBombRoundsToTheBrawlCeremony()
    {
        StartAndEnterMatchOfMode("m_DeceptionGameModeButton");
        Assert.Equal("Deception_Network", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PhotonServerHandler.instance.GetPlayersAlive());
        LeaveRun();

        StartAndEnterMatchOfMode("m_BombGameModeButton");
        Assert.Equal("TABG_CS", SceneManager.GetActiveScene().name);
        GameStateChanges(GameState.Started, 90, 0, 0, 0);
        Assert.Equal("01:30", GM_Timer.instance.displayTime);
        GameStateChanges(GameState.RoundOver, 0, 0);
        Assert.Equal("00:00", GM_Timer.instance.displayTime);
        LeaveRun();

        StartAndEnterMatchOfMode("m_BrawlGameModeButton");
        Assert.Equal("Brawl", SceneManager.GetActiveScene().name);
        GameStateChanges(GameState.Ended, PhotonServerHandler.instance.LocalPlayer.GroupIndex);
        Program.Execute("wait 510");
        Assert.True(Player.localPlayer == null);
        Assert.True(Object.FindObjectOfType<BattleCameraTAG>().GetComponentInChildren<Camera>().gameObject.activeSelf);
        Assert.True(PhotonServerHandler.instance.transform.Find("m_ScoreBoardObject").gameObject.activeSelf);
        Program.Execute("wait 520");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        LeaveRun();
    }

    private static void GameStateChanges(GameState state, params byte[] data)
    {
        PhotonServerStandIn.SendEvent((byte)EventCode.GAME_STATE_CHANGED, new System.Collections.Generic.Dictionary<byte, object> { { 17, new[] { (byte)state }.Concat(data).ToArray() } });
        Program.Execute("wait 2");
    }

    private static void Press(string key)
    {
        Program.Execute("key " + key + " down");
        Program.Execute("wait 1");
        Program.Execute("key " + key + " up");
        Program.Execute("wait 1");
    }

    /// <summary>
    /// Starts as a fresh run does and enters the match from the menu. What a run keeps for the whole process is made ready
    /// first: the party of an earlier run is left (with Steam started for it) and the Steam ticket is fetched (a connector
    /// of an earlier run may still take its answer). Then the region is connected as the party's region choice does (the
    /// region list comes once a process, with the title data), the menu's start control is clicked and the match entered.
    /// </summary>
    internal static void StartAndEnterMatch()
    {
        StartAndEnterMatch(() => Program.Execute("click Ready"));
    }

    private static void StartAndEnterMatch(System.Action start)
    {
        MenuConnected();
        start();
        Program.Execute("wait 30");
    }

    /// <summary>The menu as StartAndEnterMatch readies it: the Steam ticket fetched and the region connected.</summary>
    internal static void MenuConnected()
    {
        Assert.True(SteamManager.Initialized);
        PhotonServerConnector.GoOffline();
        Program.Start();
        Program.Execute("wait 10");
        PhotonServerConnector.Instance.RequestSteamTicket(ticket => { }, out uint handle);
        Program.Execute("wait 1");
        PhotonServerConnector.Instance.TryConnect("EU");
        Program.Execute("wait 10");
    }

    /// <summary>Enters the match of the mode that the menu's mode control picks, as the connector's StartGame searches for it.</summary>
    private static void StartAndEnterMatchOfMode(string modeControl)
    {
        StartAndEnterMatch(() =>
        {
            Program.Click(modeControl);
            PhotonServerConnector.Instance.StartGame();
        });
    }

    /// <summary>Ends the run: the party lobby is left and the engine quits, which disconnects the client.</summary>
    internal static void LeaveRun()
    {
        PhotonServerConnector.GoOffline();
        Engine.Shutdown();
    }
}
