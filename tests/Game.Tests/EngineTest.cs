using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the tests: each starts from an empty world, with its own persistent data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Engine.Reset();
        ResetGameStatics();
    }

    /// <summary>
    /// Puts back the game's statics that a fresh start has and that Engine.Reset cannot know of: no scene table until the
    /// start sets one, no network match until the menu's connector wakes, no chat, map, interface, boss fight or lockout
    /// screen open, the menu in its main state and its clock at 0, the grenade wheel's full look speed, and no global instance told yet
    /// that the application quits.
    /// </summary>
    private static void ResetGameStatics()
    {
        UnityEngine.SceneManagement.SceneManager.SetBuildScenes(new string[0], null);
        Landfall.Network.PhotonServerConnector.SetNetworkMatch(false);
        TABGChat.inChat = false;
        Landfall.Network.MapHandler.isMiniMap = false;
        Player.usingInterface = false;
        BossFightHandler.IN_BOSS_FIGHT = false;
        Landfall.Network.UILockedOutScreen.IS_ACTIVE = false;
        MenuState.CurrentMenuState = MenuState.TABGMenuState.Main;
        GrenadeWheel.sensitivityMultiplier = 1f;
        MenuClock.CurrentTime = 0f;
        foreach (Type type in typeof(Player).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(GlobalInstance<>)))
        {
            type.BaseType.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    protected static T Make<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// The roots of the start's match scene that an offline match has: all but the server handler, which takes over the
    /// room that the menu joined.
    /// </summary>
    protected static void OfflineMatchRoots()
    {
        foreach (Type[] components in Program.Scenes[1].Value.Where(root => root[0] != typeof(Landfall.Network.PhotonServerHandler)))
        {
            new GameObject(components[0].Name, components);
        }
    }

    protected static void Frames(int count)
    {
        Engine.RunFrames(count);
    }
}
