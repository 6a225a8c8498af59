using UnityEngine;
using Xunit;

public class EngineCoreTests : EngineTest
{
    [Fact]
    public void ManagedUpdateHandlerDrivesRegisteredObjectsEachFrame()
    {
        Make<ManagedUpdateHandler>();
        Frames(1);
        PhysicsScaler scaler = Make<PhysicsScaler>();
        scaler.targetScale = 2f;
        scaler.spring = 50f;
        scaler.drag = 0.9f;

        Frames(100);

        Assert.InRange(scaler.transform.localScale.x, 1.9f, 2.1f);
    }

    [Fact]
    public void SingletonKeepsItsFirstInstanceAndDestroysLaterCopies()
    {
        CursorRefocuser first = Make<CursorRefocuser>();
        CursorRefocuser second = Make<CursorRefocuser>();
        Frames(1);

        Assert.Same(first, Singleton<CursorRefocuser>.Instance);
        Assert.True(first != null);
        Assert.True(second == null);
    }
}
