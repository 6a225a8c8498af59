using System.IO;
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
}
