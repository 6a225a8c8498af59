using System.IO;
using Landfall.Network;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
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

    /// <summary>
    /// Starts as a fresh run does and enters the match from the menu. What a run keeps for the whole process is made ready
    /// first: the party of an earlier run is left (with Steam started for it) and the Steam ticket is fetched (a connector
    /// of an earlier run may still take its answer). Then the region is connected as the party's region choice does (the
    /// region list comes once a process, with the title data), the menu's start control is clicked and the match entered.
    /// </summary>
    internal static void StartAndEnterMatch()
    {
        Assert.True(SteamManager.Initialized);
        PhotonServerConnector.GoOffline();
        Program.Start();
        Program.Execute("wait 10");
        PhotonServerConnector.Instance.RequestSteamTicket(ticket => { }, out uint handle);
        Program.Execute("wait 1");
        PhotonServerConnector.Instance.TryConnect("EU");
        Program.Execute("wait 10");
        Program.Execute("click m_StartButton");
        Program.Execute("wait 30");
    }

    /// <summary>Ends the run: the party lobby is left and the engine quits, which disconnects the client.</summary>
    internal static void LeaveRun()
    {
        PhotonServerConnector.GoOffline();
        Engine.Shutdown();
    }
}
