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
    /// room that the menu joined, and the boss arena, which the server opens.
    /// </summary>
    protected static void OfflineMatchRoots()
    {
        foreach (Type[] components in Program.Scenes[1].Value.Where(root => root[0] != typeof(Landfall.Network.PhotonServerHandler) && root[0] != typeof(BossParent)))
        {
            new GameObject(components[0].Name, components);
        }
    }

    protected static void Frames(int count)
    {
        Engine.RunFrames(count);
    }

    /// <summary>Holds a key for the frames, then releases it for one frame.</summary>
    protected static void Press(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected static GameObject Child(string name, Transform parent, params Type[] components)
    {
        return Child(name, parent, Vector3.zero, components);
    }

    protected static GameObject Child(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = localPosition;
        foreach (Type component in components)
        {
            child.AddComponent(component);
        }
        return child;
    }

    protected static T Add<T>(string name, Transform parent, Vector3 localPosition = default) where T : Component
    {
        return Child(name, parent, localPosition).AddComponent<T>();
    }

    /// <summary>A field at any access level, instance or static, declared by the type or one of its bases.</summary>
    private static FieldInfo FieldOf(Type type, string field)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            FieldInfo info = current.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info;
            }
        }
        throw new MissingFieldException(type.Name, field);
    }

    /// <summary>The field's value in the object, or, given a type, its static field's value.</summary>
    protected static T GetField<T>(object target, string field)
    {
        return (T)FieldOf(target as Type ?? target.GetType(), field).GetValue(target is Type ? null : target);
    }

    /// <summary>Sets a private serialized field (or, given a type, a static field), as the inspector does; a number given to an enum field becomes that enum.</summary>
    protected static void SetField(object target, string field, object value)
    {
        FieldInfo info = FieldOf(target as Type ?? target.GetType(), field);
        info.SetValue(target is Type ? null : target, info.FieldType.IsEnum ? Enum.ToObject(info.FieldType, value) : value);
    }

    /// <summary>Gives the unassigned references of the object's components placeholders, as the start does for a scene's objects.</summary>
    protected static T Filled<T>(T component) where T : Component
    {
        FieldInfo roots = typeof(Program).GetField("s_sceneRoots", BindingFlags.NonPublic | BindingFlags.Static);
        roots.SetValue(null, new System.Collections.Generic.List<Component>());
        MethodInfo fill = typeof(Program).GetMethod("FillSerializedFields", BindingFlags.NonPublic | BindingFlags.Static);
        foreach (Component part in component.GetComponentsInChildren<Component>(true))
        {
            fill.Invoke(null, new object[] { part, part.transform, 3 });
        }
        roots.SetValue(null, null);
        return component;
    }

    /// <summary>The state that the animator last played on its first layer.</summary>
    protected static string PlayedState(Animator animator)
    {
        string state;
        return GetField<System.Collections.Generic.Dictionary<int, string>>(animator, "m_playedStates").TryGetValue(0, out state) ? state : null;
    }

    /// <summary>A value that a material (or, given a type, the global shader state) holds in the store, read as the engine's GetFloat/GetFloatArray/GetVectorArray would.</summary>
    protected static T ShaderValue<T>(object holder, string store, string property, string kind)
    {
        object properties = GetField<object>(holder, store);
        object entry = properties.GetType().GetMethod("Find").Invoke(properties, new object[] { property });
        Assert.NotNull(entry);
        return (T)entry.GetType().GetField(kind).GetValue(entry);
    }

    /// <summary>The width of a PNG file, from its header.</summary>
    protected static int PngWidth(string file)
    {
        byte[] bytes = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, bytes.Take(4));
        return (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
    }

    /// <summary>Runs the action and returns what the engine logged meanwhile.</summary>
    protected static string Logged(Action action)
    {
        TextWriter original = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }
        return writer.ToString();
    }
}
