/*
 * Checks with xUnit how the game's engine-core components behave once placed in a running scene:
 * managed update loops and singletons, timed and collision events, springs and followers, scene
 * helpers and debug tools. Tests build their objects in code and set the fields a scene would
 * hold. They then either advance the simulation with Frames or call a component's method directly,
 * and assert on transforms, bodies, logs or counts. The abstract base class adds placement,
 * event-counting, body and tolerance helpers on top of EngineTest, and every test class inherits
 * them. Tests that read global state, such as the random seed, Time.timeScale or the list of
 * played one-shot sounds, set or reset it themselves before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>Shared setup of the engine-core tests: objects placed as a scene holds them.</summary>
public abstract class EngineCoreTest : EngineTest
{
    /// <summary>Adds T to an inactive object, lets the caller fill its fields as the inspector does, then wakes it.</summary>
    protected static T Placed<T>(Action<T> setup, Transform parent = null, string name = null) where T : Component
    {
        // The object starts inactive so that Awake and OnEnable of T do not run until setup has
        // filled its fields. SetActive(true) at the end then wakes it with those values, as a
        // scene load would. The CodeAnimationTABG and PhysicsLerp tests rely on this to see what
        // wake-up already did.
        GameObject gameObject = new GameObject(name ?? typeof(T).Name);
        gameObject.SetActive(false);
        if (parent != null)
        {
            // Passing false keeps the new object's local position, rotation and scale as they are
            // instead of preserving its world pose, so setup code and later offsets read in the
            // parent's space.
            gameObject.transform.SetParent(parent, false);
        }
        T component = gameObject.AddComponent<T>();
        // Setup may add components, move the transform or create children, and all of it happens
        // while the object is still inactive.
        setup(component);
        gameObject.SetActive(true);
        return component;
    }

    /// <summary>
    /// Returns a fresh UnityEvent that appends entry to log on every invoke, so tests count firings
    /// by the number and order of entries. Several events can share one log to show which of them
    /// fired.
    /// </summary>
    protected static UnityEvent Counting(List<string> log, string entry)
    {
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(() => log.Add(entry));
        return unityEvent;
    }

    /// <summary>
    /// Gives the object a box collider of boxSize and a Rigidbody with gravity off, so the body
    /// stays where a test puts it unless the test turns gravity back on or a component pushes it.
    /// The body is returned for further setup.
    /// </summary>
    protected static Rigidbody Body(GameObject gameObject, Vector3 boxSize)
    {
        gameObject.AddComponent<BoxCollider>().size = boxSize;
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        return body;
    }

    /// <summary>
    /// Compares by the length of the difference vector, so the tolerance bounds the whole distance
    /// rather than each axis. For example, (2,3,0) against (2.0006,3.0006,0) differs by about
    /// 0.00085 and passes at the default 0.001. F4 prints four decimals in the failure message.
    /// </summary>
    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected.ToString("F4") + " but was " + actual.ToString("F4"));
    }

    /// <summary>
    /// Colours are cast to Vector4, so the tolerance bounds the distance over red, green, blue and
    /// alpha together.
    /// </summary>
    protected static void Near(Color expected, Color actual, float tolerance = 1e-3f)
    {
        Assert.True(((Vector4)expected - (Vector4)actual).magnitude <= tolerance, "expected " + expected + " but was " + actual);
    }

    /// <summary>
    /// Assert.InRange is inclusive at both ends, so a value exactly tolerance away still passes.
    /// </summary>
    protected static void Near(float expected, float actual, float tolerance = 1e-3f)
    {
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }
}

/// <summary>Central update loops, singletons and the hierarchy extensions.</summary>
public class EngineCoreTests : EngineCoreTest
{
    /// <summary>
    /// Adds its object's name to the shared log on each managed update, so the order of entries
    /// shows the order in which the handler calls registered objects.
    /// </summary>
    private sealed class UpdateProbe : ManagedUpdateObject
    {
        public List<string> log;

        public override void ManagedUpdate()
        {
            log.Add(name);
        }
    }

    /// <summary>
    /// Fixed-update counterpart of UpdateProbe. Tests give its objects a "fixed " prefix so the two
    /// kinds can be told apart in one log.
    /// </summary>
    private sealed class FixedUpdateProbe : ManagedFixedUpdateObject
    {
        public List<string> log;

        public override void ManagedFixedUpdate()
        {
            log.Add(name);
        }
    }

    /// <summary>
    /// GlobalInstance&lt;LazyService&gt; and GlobalInstance&lt;QuitService&gt; are distinct closed
    /// generic types, so any static state of GlobalInstance is held separately for each, and the
    /// two tests do not share an instance.
    /// </summary>
    private sealed class LazyService : GlobalInstance<LazyService>
    {
    }

    /// <summary>
    /// Kept apart from LazyService so that shutting the application down in the quit test works on
    /// its own closed generic type.
    /// </summary>
    private sealed class QuitService : GlobalInstance<QuitService>
    {
    }

    [Fact]
    public void ManagedUpdateHandlerDrivesRegisteredObjectsEachFrame()
    {
        // A frame passes with only the handler present before any managed object is made. The
        // other managed tests repeat this order.
        Make<ManagedUpdateHandler>();
        Frames(1);
        // PhysicsScaler is the registered object under test. Its spring and drag send it toward a
        // scale of 2 only if the handler calls it each frame.
        PhysicsScaler scaler = Make<PhysicsScaler>();
        scaler.targetScale = 2f;
        scaler.spring = 50f;
        scaler.drag = 0.9f;

        // After 60 frames only x is checked, within 0.01. After 40 more the whole scale must lie
        // within 0.02 of (2,2,2), measured by vector distance.
        Frames(60);
        Near(2f, scaler.transform.localScale.x, 0.01f);
        Frames(40);
        Near(Vector3.one * 2f, scaler.transform.localScale, 0.02f);
    }

    [Fact]
    public void PhysicsScalerSleepsAtItsTargetUntilAForceWakesIt()
    {
        Make<ManagedUpdateHandler>();
        Frames(1);
        PhysicsScaler scaler = Make<PhysicsScaler>();
        scaler.targetScale = 1f;
        scaler.spring = 50f;
        scaler.drag = 0.9f;
        // With target 1 and an object already at unit scale there is nothing to spring toward.
        // After five frames the scaler must report sleeping and leave the scale exactly at one.
        Frames(5);
        Assert.True(scaler.IsSleeping);
        Assert.Equal(Vector3.one, scaler.transform.localScale);

        // AddForce must wake the scaler within one frame and push the scale above 1.01. After 100
        // more frames it must be asleep again and within 0.011 of 1.
        scaler.AddForce(2f);
        Frames(1);
        Assert.False(scaler.IsSleeping);
        Assert.True(scaler.transform.localScale.x > 1.01f);
        Frames(100);
        Assert.True(scaler.IsSleeping);
        Near(1f, scaler.transform.localScale.x, 0.011f);
    }

    [Fact]
    public void ManagedFixedUpdateHandlerSpringsAShakenTransformBackToItsParent()
    {
        Make<ManagedFixedUpdateHandler>();
        Frames(1);
        // The camera sits on the player at the origin and the head 2 units up. The shake is placed
        // under the head, so its rest position is the head's world position (0,2,0).
        GameObject player = new GameObject("Player");
        Child("Camera", player.transform).AddComponent<Camera>();
        GameObject head = Child("Head", player.transform, new Vector3(0f, 2f, 0f));
        PositionShake shake = Child("Shake", head.transform).AddComponent<PositionShake>();
        Frames(1);

        // A unit push along x with friction 0.9, coming from the camera's own position, must move
        // the shake more than 0.05 on x within one frame.
        shake.AddShakeWorld(new Vector3(1f, 0f, 0f), 0.9f, Vector3.zero);
        Frames(1);
        Assert.True(shake.transform.position.x > 0.05f);

        // After 100 frames the shake must be back on its parent's position, and its friction is
        // expected to have eased from 0.9 to about 0.7.
        Frames(100);
        Near(head.transform.position, shake.transform.position);
        Near(0.7f, shake.friction, 0.05f);
    }

    [Fact]
    public void PositionShakeFadesWithCameraDistanceKeepsTheStrongestFrictionAndNeedsACamera()
    {
        Make<ManagedFixedUpdateHandler>();
        Frames(1);
        GameObject player = new GameObject("Player");
        // The player's camera is at the origin. The second shake sits under a Prop that has no
        // camera in its hierarchy and serves as the camera-less case.
        Child("Camera", player.transform).AddComponent<Camera>();
        PositionShake shake = Child("Shake", player.transform).AddComponent<PositionShake>();
        PositionShake camless = Child("Shake", new GameObject("Prop").transform).AddComponent<PositionShake>();
        Frames(1);
        // Velocity is cleared after the first frame, so each AddShakeWorld below is measured from
        // zero.
        shake.velocity = Vector3.zero;

        // A unit push from 7.5 units away must arrive at half strength, 0.5 on x. A push from 40
        // units adds only 0.1, giving 0.6. Friction stays 0.95 because the later call's 0.8 is
        // weaker and the strongest value is kept.
        shake.AddShakeWorld(Vector3.right, 0.95f, new Vector3(0f, 0f, 7.5f));
        Near(new Vector3(0.5f, 0f, 0f), shake.velocity);
        shake.AddShakeWorld(Vector3.right, 0.8f, new Vector3(0f, 0f, 40f));
        Near(new Vector3(0.6f, 0f, 0f), shake.velocity);
        Assert.Equal(0.95f, shake.friction);

        // The shake without a camera ignores even a full-strength push at zero distance, so its
        // velocity stays exactly zero.
        camless.AddShakeWorld(Vector3.right, 0.95f, Vector3.zero);
        Assert.Equal(Vector3.zero, camless.velocity);
    }

    [Fact]
    public void ManagedHandlersRunObjectsInRegistrationOrderAndDropDestroyedOnes()
    {
        // Both handlers exist, so update and fixed-update probes can log into one list during the
        // same frame.
        Make<ManagedUpdateHandler>();
        Make<ManagedFixedUpdateHandler>();
        Frames(1);
        List<string> log = new List<string>();
        foreach (string name in new[] { "a", "b", "c" })
        {
            // Each pass registers one update probe and one fixed probe, in the order a, b, c.
            new GameObject(name).AddComponent<UpdateProbe>().log = log;
            new GameObject("fixed " + name).AddComponent<FixedUpdateProbe>().log = log;
        }
        // The first frame after creation is dropped from the log, so only a steady frame is
        // compared.
        Frames(1);
        log.Clear();

        Frames(1);
        // Fixed probes must come before update probes, matching Unity running FixedUpdate before
        // Update in a frame, and each group must follow creation order.
        Assert.Equal(new[] { "fixed a", "fixed b", "fixed c", "a", "b", "c" }, log);

        // Object.Destroy takes effect at the end of the frame. One frame passes and is discarded
        // before the survivors' order is checked.
        Object.Destroy(GameObject.Find("b"));
        Object.Destroy(GameObject.Find("fixed b"));
        Frames(1);
        log.Clear();
        Frames(1);
        Assert.Equal(new[] { "fixed a", "fixed c", "a", "c" }, log);
    }

    [Fact]
    public void ManagedObjectsOfAnUnloadedSceneLetTheNextScenesHandlerDriveNewOnes()
    {
        // Program.Start brings up the game's first scene, and the scaler made here belongs to that
        // scene.
        Program.Start();
        Frames(1);
        Make<PhysicsScaler>("Menu scaler");
        Frames(1);

        // Logged captures the log output while scene 1 loads and settles. Nothing in it may
        // mention ManagedUpdateObject, so unloading the first scene's managed object must not
        // produce such messages.
        string log = Logged(() =>
        {
            SceneManager.LoadScene(1);
            Frames(2);
        });
        // This scaler is made after the load. To reach a scale near 3 within 150 frames it must be
        // driven by the new scene's handler.
        PhysicsScaler scaler = Make<PhysicsScaler>();
        scaler.targetScale = 3f;
        scaler.spring = 50f;
        scaler.drag = 0.9f;
        Frames(150);

        Assert.DoesNotContain("ManagedUpdateObject", log);
        Assert.Null(GameObject.Find("Menu scaler"));
        Assert.InRange(scaler.transform.localScale.x, 2.9f, 3.1f);
    }

    [Fact]
    public void SingletonKeepsItsFirstInstanceAcrossSceneLoadsAndDestroysLaterCopies()
    {
        Program.Start();
        Frames(1);
        // Program.Start is expected to have created the CursorRefocuser singleton.
        CursorRefocuser first = Singleton<CursorRefocuser>.Instance;
        Assert.NotNull(first);

        // After scene 0 is loaded again, the first instance must still be alive (Unity's
        // overloaded != treats destroyed objects as null). It must also still be what Instance
        // returns and be the only CursorRefocuser in the scene.
        SceneManager.LoadScene(0);
        Frames(2);

        Assert.True(first != null);
        Assert.Same(first, Singleton<CursorRefocuser>.Instance);
        Assert.Single(Object.FindObjectsOfType<CursorRefocuser>());
    }

    [Fact]
    public void GlobalInstanceCreatesItsObjectOnFirstUseAndFindsAPlacedOne()
    {
        // No LazyService exists yet, so the first read of Instance must create an object. Its name
        // is the prefix "(singleton) " followed by the type's ToString text, which string
        // concatenation of a Type produces.
        LazyService created = GlobalInstance<LazyService>.Instance;

        Assert.Equal("(singleton) " + typeof(LazyService), created.name);
        Assert.Same(created, GlobalInstance<LazyService>.Instance);
        Assert.True(GlobalInstance<LazyService>.HasInstance);

        // The destroy is only seen after a frame. Then HasInstance must be false, and a
        // LazyService placed in the scene must be found by Instance instead of a new one being
        // created, leaving exactly one.
        Object.Destroy(created.gameObject);
        Frames(1);
        Assert.False(GlobalInstance<LazyService>.HasInstance);
        LazyService placed = Make<LazyService>();

        Assert.Same(placed, GlobalInstance<LazyService>.Instance);
        Assert.Single(Object.FindObjectsOfType<LazyService>());
    }

    [Fact]
    public void GlobalInstanceAnswersNullOnceTheApplicationQuits()
    {
        Assert.NotNull(GlobalInstance<QuitService>.Instance);

        // After shutdown, Instance must return null instead of creating an object, and the earlier
        // instance must be gone from the scene.
        Engine.Shutdown();

        Assert.Null(GlobalInstance<QuitService>.Instance);
        Assert.False(GlobalInstance<QuitService>.HasInstance);
        Assert.Empty(Object.FindObjectsOfType<QuitService>());
    }

    [Fact]
    public void SetLayerRecursivelySkipsTheIgnoredLayerAndObjectsWithoutColliders()
    {
        GameObject root = new GameObject("Root");
        GameObject arm = Child("Arm", root.transform);
        arm.AddComponent<BoxCollider>();
        GameObject hand = Child("Hand", arm.transform);
        hand.AddComponent<BoxCollider>();
        hand.layer = 2;
        GameObject cloth = Child("Cloth", root.transform);

        // Arm and Hand carry colliders and Root and Cloth do not. Hand starts on layer 2. With 2
        // as the layer to ignore, every object moves to 8 except Hand, which keeps layer 2.
        root.SetLayerRecursively(8, 2);
        Assert.Equal(new[] { 8, 8, 2, 8 }, new[] { root.layer, arm.layer, hand.layer, cloth.layer });

        // The third argument changes the rule. With no ignored layer (-1), only Arm and Hand, the
        // objects with colliders, move to 9, while Root and Cloth keep 8.
        root.SetLayerRecursively(9, -1, true);
        Assert.Equal(new[] { 8, 9, 9, 8 }, new[] { root.layer, arm.layer, hand.layer, cloth.layer });
    }

    [Fact]
    public void ComponentCopyAndFetchHelpersReuseOrCopyComponents()
    {
        Transform target = new GameObject("Target").transform;
        PhysicsFollow template = Make<PhysicsFollow>();
        template.spring = 3f;
        template.drag = 2f;
        template.target = target;
        GameObject other = new GameObject("Other");

        // AddComponent(template) is the extension under test, not Unity's generic AddComponent. It
        // must copy the template's spring, drag and target reference onto a new PhysicsFollow on
        // another object.
        PhysicsFollow copy = other.AddComponent(template);
        Assert.Equal(new[] { 3f, 2f }, new[] { copy.spring, copy.drag });
        Assert.Same(target, copy.target);
        // Asking the copy to take the values of the object's Transform, a component of another
        // type, must yield null.
        Assert.Null(copy.GetCopyOf<Component>(other.transform));

        // FetchComponent and GetOrAddComponent must return an existing component of the type when
        // one is present. The Rigidbody fetched first is the same one that GetOrAddComponent hands
        // back later through another component, so no second body is added.
        Assert.Same(copy, other.FetchComponent<PhysicsFollow>());
        Assert.Same(copy, copy.GetOrAddComponent<PhysicsFollow>());
        Assert.NotNull(other.FetchComponent<Rigidbody>());
        Assert.Same(other.GetComponent<Rigidbody>(), copy.GetOrAddComponent<Rigidbody>());
    }

    [Fact]
    public void TransformSearchesFindNestedChildrenInTheirOwnOrderAndClearRemovesChildren()
    {
        Transform root = new GameObject("Root").transform;
        Transform arm = Child("Arm", root).transform;
        Transform deep = Child("Target", arm).transform;
        Transform direct = Child("Target", root).transform;

        // Arm is created before the direct Target, which separates the searches.
        // FindChildRecursively must reach the Target under Arm first, FindChildRecursive must
        // return the direct child first, and FindChildrenRecursive must list the direct match
        // before the nested one. A missing name gives null.
        Assert.Same(deep, root.FindChildRecursively("Target"));
        Assert.Same(direct, root.FindChildRecursive("Target"));
        Assert.Equal(new[] { direct, deep }, root.FindChildrenRecursive("Target"));
        Assert.Null(root.FindChildRecursive("Missing"));

        // Removal by Clear is deferred. The count is still 2 right after the call and drops to 0
        // after a frame, by which time the nested object is gone too.
        root.Clear();
        Assert.Equal(2, root.childCount);
        Frames(1);
        Assert.Equal(0, root.childCount);
        Assert.True(deep == null);
    }

    [Fact]
    public void GetComponentInHierarchyLooksAtItselfThenActiveChildrenThenParents()
    {
        // Parent has a body and Self has none. Self's child has a body but starts inactive.
        GameObject parent = new GameObject("Parent");
        Rigidbody parentBody = parent.AddComponent<Rigidbody>();
        PublicInt self = Child("Self", parent.transform).AddComponent<PublicInt>();
        GameObject child = Child("Child", self.transform);
        Rigidbody childBody = child.AddComponent<Rigidbody>();
        child.SetActive(false);

        // With the child inactive, the search falls through to the parent. Once the child is
        // active, its body wins over the parent's. Once Self has its own body, that wins over
        // both.
        Assert.Same(parentBody, self.GetComponentInHierarchy<Rigidbody>());
        child.SetActive(true);
        Assert.Same(childBody, self.GetComponentInHierarchy<Rigidbody>());
        Rigidbody own = self.gameObject.AddComponent<Rigidbody>();
        Assert.Same(own, self.GetComponentInHierarchy<Rigidbody>());
    }

    [Fact]
    public void ThreeKeyDictionaryTellsKeysApartReadsMissingOnesAsNullAndOverwrites()
    {
        ThreeKeyDictionary<int, int, string, string> table = new ThreeKeyDictionary<int, int, string, string>();
        // Writing the same three keys twice overwrites. (2,1,"x") is a different key because key
        // order matters, and it reads as null until set. Setting it leaves (1,2,"x") unchanged.
        table[1, 2, "x"] = "first";
        table[1, 2, "x"] = "second";

        Assert.Equal("second", table[1, 2, "x"]);
        Assert.Null(table[2, 1, "x"]);
        table[2, 1, "x"] = "swapped";
        Assert.Equal("second", table[1, 2, "x"]);
        Assert.Equal("swapped", table[2, 1, "x"]);
    }

    [Fact]
    public void MathHelpersBlendBezierControlPointsAndMultiplyComponentWise()
    {
        Vector3 start = Vector3.zero;
        Vector3 first = new Vector3(0f, 4f, 0f);
        Vector3 second = new Vector3(4f, 4f, 0f);
        Vector3 end = new Vector3(4f, 0f, 0f);

        // At t = 0.5 the cubic curve weighs its points 1/8, 3/8, 3/8 and 1/8. So x = 3/8·4 + 1/8·4
        // = 2 and y = 3/8·4 + 3/8·4 = 3, giving (2,3,0). At t 0 and 1 it must return the end
        // points.
        Near(start, BezierCurve.CubicBezier(start, first, second, end, 0f));
        Near(end, BezierCurve.CubicBezier(start, first, second, end, 1f));
        Near(new Vector3(2f, 3f, 0f), BezierCurve.CubicBezier(start, first, second, end, 0.5f));
        // The quadratic weights at 0.5 are 1/4, 1/2 and 1/4 over start, first and second, so x =
        // 1/4·4 = 1 and y = 1/2·4 + 1/4·4 = 3. MultiplyVectors multiplies axis by axis: (1·4, 2·5,
        // 3·6) = (4,10,18).
        Near(new Vector3(1f, 3f, 0f), BezierCurve.QuadraticBezier(start, first, second, 0.5f));
        Near(new Vector3(4f, 10f, 18f), ZorroMath.MultiplyVectors(new Vector3(1f, 2f, 3f), new Vector3(4f, 5f, 6f)));
    }
}

/// <summary>Timed, collision and scene events, and the small physics nudges that scenes wire to them.</summary>
public class EngineCoreEventTests : EngineCoreTest
{
    [Fact]
    public void CountEventWaitsForPlayThenFiresOnceAndRemovesItself()
    {
        List<string> log = new List<string>();
        CountEvent count = Make<CountEvent>();
        count.countEvent = Counting(log, "fired");
        count.secondsToCount = 0.09f;
        // playOnStart is off, so ten frames pass with no firing until Play is called.
        count.playOnStart = false;
        Frames(10);
        Assert.Empty(log);

        // With secondsToCount at 0.09, four frames after Play are not enough and the fifth fires
        // the event once. The component must then have destroyed itself, so Unity's == reports it
        // as null and no later frame fires again.
        count.Play();
        Frames(4);
        Assert.Empty(log);
        Frames(1);
        Assert.Single(log);
        Assert.True(count == null);
        Frames(20);
        Assert.Single(log);
    }

    [Fact]
    public void RepeatingCountEventFiresEveryPeriodWithoutDrifting()
    {
        List<string> log = new List<string>();
        CountEvent count = Make<CountEvent>();
        count.countEvent = Counting(log, "fired");
        count.secondsToCount = 0.113f;
        // With a 0.113 period and repeating on, 40 frames must give exactly seven firings and
        // leave the component alive. The exact count is the test's check that periods do not
        // drift.
        count.repeating = true;

        Frames(40);

        Assert.Equal(7, log.Count);
        Assert.True(count != null);
    }

    [Fact]
    public void CollisionEventWaitsItsMinimumTimeThenFiresOnlyOnce()
    {
        List<string> log = new List<string>();
        // The wall is a static collider at the origin, and the crate is a one-unit body also at
        // the origin. They overlap from the first frame, before the 0.09 minimum has passed, and
        // that contact must not fire.
        new GameObject("Wall").AddComponent<BoxCollider>();
        CollisionEvent crate = Make<CollisionEvent>("Crate");
        Body(crate.gameObject, Vector3.one);
        crate.collisionEvent = Counting(log, "hit");
        crate.minWaitTime = 0.09f;

        Frames(1);
        Assert.Empty(log);
        // The crate stays clear for ten frames so the minimum time passes. Moving it back into
        // contact at x 0.5 must fire once.
        crate.transform.position = new Vector3(5f, 0f, 0f);
        Frames(10);
        crate.transform.position = new Vector3(0.5f, 0f, 0f);
        Frames(1);
        Assert.Single(log);

        // Leaving and touching again must not fire a second time.
        crate.transform.position = new Vector3(5f, 0f, 0f);
        Frames(2);
        crate.transform.position = Vector3.zero;
        Frames(2);
        Assert.Single(log);
    }

    [Fact]
    public void CollisionActionPassesEnterAndStayToTheActionsAddedToIt()
    {
        new GameObject("Floor").AddComponent<BoxCollider>();
        GameObject tower = new GameObject("Tower");
        Body(tower, Vector3.one);
        // The tower starts clear of the floor, and actions are attached only after the first
        // frame.
        tower.transform.position = new Vector3(5f, 0f, 0f);
        CollisionAction relay = tower.AddComponent<CollisionAction>();
        Frames(1);
        List<Collision> entered = new List<Collision>();
        int stays = 0;
        relay.enterAction += entered.Add;

        // Moving into overlap at x 0.5 must report exactly one enter, from the Floor, over four
        // frames of contact.
        tower.transform.position = new Vector3(0.5f, 0f, 0f);
        Frames(4);
        Assert.Single(entered);
        Assert.Equal("Floor", entered[0].gameObject.name);

        // The stay action is attached after the enter, so it counts only the next three frames:
        // one stay per frame, with no further enter.
        relay.stayAction += c => stays++;
        Frames(3);
        Assert.Equal(3, stays);
        Assert.Single(entered);
    }

    [Fact]
    public void CollisionParticlePlaysAtContactsWithOtherRootsAtMostEveryTenthOfASecond()
    {
        new GameObject("Wall").AddComponent<BoxCollider>();
        GameObject crate = new GameObject("Crate");
        Body(crate, Vector3.one);
        // The crate starts away from the wall. It holds a stopped particle system for
        // CollisionParticle to play, and a kinematic lid as a child far above it.
        crate.transform.position = new Vector3(-5f, 0f, 0f);
        ParticleSystem part = Child("Sparks", crate.transform).AddComponent<ParticleSystem>();
        part.Stop();
        GameObject lid = Child("Lid", crate.transform, new Vector3(0f, 5f, 0f));
        Body(lid, Vector3.one).isKinematic = true;
        crate.AddComponent<CollisionParticle>().part = part;
        Frames(6);

        // The lid is moved into the crate. Both share the crate's root, so this contact must not
        // start the sparks.
        lid.transform.localPosition = new Vector3(0.5f, 0f, 0f);
        Frames(1);
        Assert.False(part.isEmitting);

        lid.transform.localPosition = new Vector3(0f, 5f, 0f);
        // At x 0.8 the crate overlaps the wall's box, which spans -0.5 to 0.5, from x 0.3 to 0.5.
        // The sparks must start inside that range and face along the x axis, either way.
        crate.transform.position = new Vector3(0.8f, 0f, 0f);
        Frames(1);
        Assert.True(part.isEmitting);
        Assert.InRange(part.transform.position.x, 0.29f, 0.51f);
        Assert.Equal(1f, Mathf.Abs(part.transform.forward.x), 3);

        // Leaving and hitting again within two frames falls inside the tenth of a second, so the
        // stopped system must stay stopped.
        part.Stop();
        crate.transform.position = new Vector3(-5f, 0f, 0f);
        Frames(1);
        crate.transform.position = new Vector3(0.8f, 0f, 0f);
        Frames(1);
        Assert.False(part.isEmitting);
    }

    [Fact]
    public void CodeAnimationScalesAlongItsCurveAndFiresItsEndEventOnce()
    {
        List<string> log = new List<string>();
        // Placed lets wake-up run with these fields. Right after it the scale must already be 0.4,
        // which is 0.2 of the placed scale of 2 along the linear curve.
        CodeAnimationTABG pop = Placed<CodeAnimationTABG>(a =>
        {
            a.animationType = CodeAnimationTABG.AnimationType.Scale;
            a.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            a.duration = 0.1f;
            a.endEvent = Counting(log, "end");
            a.transform.localScale = Vector3.one * 2f;
        });
        Near(Vector3.one * 0.4f, pop.transform.localScale);

        // Two frames later the scale is 1.2, 0.6 of the way. After five more it rests at 2 and the
        // end event has fired once, and ten extra frames add no second firing.
        Frames(2);
        Near(Vector3.one * 1.2f, pop.transform.localScale);
        Frames(5);
        Near(Vector3.one * 2f, pop.transform.localScale);
        Assert.Single(log);
        Frames(10);
        Assert.Single(log);
    }

    [Fact]
    public void LoopingCodeAnimationDelaysOnlyItsFirstPassAndMovesOnlyItsChosenAxis()
    {
        List<string> log = new List<string>();
        CodeAnimationTABG door = Placed<CodeAnimationTABG>(a =>
        {
            // playOnAwake is off, so five frames leave the door at its placed position until Play
            // is called, which must return a non-null value.
            a.playOnAwake = false;
            a.animationType = CodeAnimationTABG.AnimationType.Position;
            a.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // With multiplier 3 and only x in use, the door must move between its start of 1 and 4
            // on x while y stays 5.
            a.multiplier = 3f;
            a.useY = false;
            a.useZ = false;
            a.duration = 0.1f;
            a.firstDelay = 0.05f;
            a.looping = true;
            a.endEvent = Counting(log, "end");
            a.transform.localPosition = new Vector3(1f, 5f, 0f);
        });
        Frames(5);
        Assert.Equal(new Vector3(1f, 5f, 0f), door.transform.localPosition);

        Assert.NotNull(door.Play());
        List<int> passEnds = new List<int>();
        for (int frame = 1; frame <= 30; frame++)
        {
            Frames(1);
            Assert.InRange(door.transform.localPosition.x, 1f, 4.001f);
            Assert.Equal(5f, door.transform.localPosition.y);
            // The log grows by one each time a pass ends, and passEnds records the frame of each
            // new entry.
            if (log.Count > passEnds.Count)
            {
                passEnds.Add(frame);
            }
        }

        // At least four passes must end in 30 frames. The first pass ends later than a pass lasts
        // because only it includes firstDelay, and the next two passes are equally long. For
        // example, ends at frames 8, 13 and 18 give a first end of 8, greater than the period of
        // 5.
        Assert.True(passEnds.Count >= 4);
        Assert.True(passEnds[0] > passEnds[1] - passEnds[0]);
        Assert.Equal(passEnds[2] - passEnds[1], passEnds[1] - passEnds[0]);
    }

    [Fact]
    public void CallUnityEventsInvokesOnlyTheEventAtTheGivenIndex()
    {
        List<string> log = new List<string>();
        CallUnityEvents calls = Make<CallUnityEvents>();
        calls.eventsToCall = new[]
        {
            new CallUnityEventsInstance { title = "Open", eventToCall = Counting(log, "open") },
            new CallUnityEventsInstance { title = "Close", eventToCall = Counting(log, "close") },
        };

        // Index 1 selects the second entry, Close, so only "close" must be logged.
        calls.DoCallEvents(1);

        Assert.Equal(new[] { "close" }, log);
    }

    [Fact]
    public void DestroyRemovesItsTargetAtTheFrameEndAndTheTargetsDestroyEventsFire()
    {
        List<string> log = new List<string>();
        GameObject target = new GameObject("Barrel");
        target.AddComponent<DestroyEvent>().destroyEvent = Counting(log, "destroyed");
        target.AddComponent<StripEvent>().stripEvent = Counting(log, "stripped");
        Destroy destroyer = Make<Destroy>();
        destroyer.objectToDestroy = target;
        // A second Destroy with no target is also triggered. The later checks expect the log and
        // the barrel to be untouched by it.
        Make<Destroy>().DoDestroy();

        // Destruction is deferred. Right after DoDestroy the barrel still exists and nothing has
        // fired. After a frame it is gone, and its destroy and strip events have fired in that
        // order.
        destroyer.DoDestroy();
        Assert.True(target != null);
        Assert.Empty(log);
        Frames(1);

        Assert.True(target == null);
        Assert.Equal(new[] { "destroyed", "stripped" }, log);
    }

    [Fact]
    public void EventToTriggerFiresEveryFrameAndInputEventOncePerKeyPress()
    {
        List<string> log = new List<string>();
        Make<EventToTrigger>().eventsToTrigger = Counting(log, "frame");
        InputEvent input = Make<InputEvent>();
        input.keyCode = KeyCode.F;
        input.inputEvent = Counting(log, "key");

        // Holding F for three frames logs one frame entry per frame but only one key entry, for
        // the press.
        Input.SetKey(KeyCode.F, true);
        Frames(3);
        Assert.Equal(3, log.Count(e => e == "frame"));
        Assert.Equal(1, log.Count(e => e == "key"));

        // Releasing and pressing again before the next frame counts as a new press.
        Input.SetKey(KeyCode.F, false);
        Input.SetKey(KeyCode.F, true);
        Frames(1);
        Assert.Equal(2, log.Count(e => e == "key"));
    }

    [Fact]
    public void EnableRandomChildActivatesExactlyOneChildAndSkipsTheLastUnlessAllowed()
    {
        // A fixed seed makes the picks repeatable. Odd rounds allow the last child and even rounds
        // forbid it.
        Random.InitState(7);
        bool lastEverPicked = false;
        for (int i = 0; i < 30; i++)
        {
            bool allowLast = i % 2 == 1;
            EnableRandomChild picker = Placed<EnableRandomChild>(p =>
            {
                p.RemoveLastChild = !allowLast;
                for (int c = 0; c < 4; c++)
                {
                    // All four variants start inactive while the picker is still asleep, so its
                    // wake-up decides which one shows.
                    Child("Variant " + c, p.transform).SetActive(false);
                }
            });
            Frames(1);
            bool[] active = Enumerable.Range(0, 4).Select(c => picker.transform.GetChild(c).gameObject.activeSelf).ToArray();
            Assert.Equal(1, active.Count(a => a));
            // Exactly one child must be active, and the fourth only in rounds that allow it. Over
            // all 30 rounds the fourth must be chosen at least once, so allowing it lets it be
            // picked.
            Assert.True(allowLast || !active[3]);
            lastEverPicked |= active[3];
        }
        Assert.True(lastEverPicked);
    }

    [Fact]
    public void ChangeLayerOfChildrenMovesOnlyObjectsThatCarryColliders()
    {
        // Only Limb carries a collider, so Go must move Limb to layer 10 while the root and Bone
        // stay on layer 0.
        ChangeLayerOfChildren changer = Make<ChangeLayerOfChildren>("Ragdoll");
        changer.targetLayer = 10;
        GameObject limb = Child("Limb", changer.transform);
        limb.AddComponent<CapsuleCollider>();
        GameObject bone = Child("Bone", limb.transform);

        changer.Go();

        Assert.Equal(new[] { 0, 10, 0 }, new[] { changer.gameObject.layer, limb.layer, bone.layer });
    }

    [Fact]
    public void ChangeMaterialReplacesEverySlotOfEveryRendererUnderTheRoot()
    {
        // Materials with a null shader are enough here, because only the references in each
        // renderer's slots are compared.
        Material old = new Material((Shader)null);
        Material ghost = new Material((Shader)null);
        GameObject root = new GameObject("Player");
        MeshRenderer body = root.AddComponent<MeshRenderer>();
        body.sharedMaterials = new[] { old, old };
        GameObject arm = Child("Arm", root.transform);
        MeshRenderer armRenderer = Child("Sleeve", arm.transform).AddComponent<MeshRenderer>();
        armRenderer.sharedMaterials = new[] { old };
        // The changer sits two levels below the player. Go must still reach the renderer on the
        // player itself and the one on Sleeve, and replace every slot of each.
        ChangeMaterial changer = Child("Changer", arm.transform).AddComponent<ChangeMaterial>();
        changer.materialToChangeTo = ghost;

        changer.GO();

        Assert.Equal(new[] { ghost, ghost }, body.sharedMaterials);
        Assert.Equal(new[] { ghost }, armRenderer.sharedMaterials);
    }

    [Theory]
    [InlineData(AddForceEvent.ForceDirection.up, 0f, 2f, 0f)]
    [InlineData(AddForceEvent.ForceDirection.forward, 2f, 0f, 0f)]
    [InlineData(AddForceEvent.ForceDirection.currentVelocity, 0f, 0f, 2f)]
    public void AddForceEventChangesVelocityAlongItsDirectionWhateverTheMass(AddForceEvent.ForceDirection direction, float x, float y, float z)
    {
        // The cart is turned 90 degrees about y, so its forward is world +x, and it already moves
        // at 3 along z. A force of 2 against a mass of 40 must still change the velocity by 2
        // along the chosen direction. Up adds (0,2,0), forward adds (2,0,0), and the current
        // velocity's direction adds (0,0,2), giving 5 on z.
        GameObject cart = new GameObject("Cart");
        Rigidbody body = Body(cart, Vector3.one);
        body.mass = 40f;
        cart.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        body.velocity = new Vector3(0f, 0f, 3f);
        AddForceEvent push = cart.AddComponent<AddForceEvent>();
        push.rig = body;
        push.force = 2f;
        push.forceDirection = direction;

        push.Go();
        Frames(1);

        Near(new Vector3(x, y, z + 3f), body.velocity);
    }

    [Fact]
    public void AddRandomTorqueSpinsItsBodyOnStart()
    {
        // A fixed seed keeps the random torque repeatable. The body is still before the first
        // frame and must be spinning after it.
        Random.InitState(3);
        GameObject rock = new GameObject("Rock");
        Rigidbody body = Body(rock, Vector3.one);
        AddRandomTorque spin = rock.AddComponent<AddRandomTorque>();
        spin.amount = 0.5f;
        Assert.Equal(Vector3.zero, body.angularVelocity);

        Frames(1);

        Assert.True(body.angularVelocity.magnitude > 0.001f);
    }

    [Fact]
    public void AddMeshColliderToChildMeshGivesTheChildAColliderOfItsMesh()
    {
        // The empty mesh is compared only by reference. After one frame the child's new
        // MeshCollider must use the same mesh as its MeshFilter.
        Mesh mesh = new Mesh();
        AddMeshColliderToChildMesh adder = Make<AddMeshColliderToChildMesh>("Rock");
        GameObject model = Child("Model", adder.transform);
        model.AddComponent<MeshRenderer>();
        model.AddComponent<MeshFilter>().sharedMesh = mesh;

        Frames(1);

        Assert.Same(mesh, model.GetComponent<MeshCollider>().sharedMesh);
    }
}

/// <summary>Springs, followers, look and keep helpers: what moves, turns or scales a transform each frame.</summary>
public class EngineCoreMotionTests : EngineCoreTest
{
    /// <summary>
    /// FMOD event path given to every hit sound in these tests. Tests look for it among
    /// RuntimeManager's played one-shots.
    /// </summary>
    private const string HitSound = "event:/test/lerp-hit";

    /// <summary>
    /// Adds a OneShotSFX set to HitSound, for the lerp components to play when they reach their
    /// target.
    /// </summary>
    private static OneShotSFX HitSfx(GameObject gameObject)
    {
        OneShotSFX sfx = gameObject.AddComponent<OneShotSFX>();
        sfx.effect = HitSound;
        return sfx;
    }

    [Fact]
    public void PhysicsFollowSpringsOntoItsTarget()
    {
        Transform hand = new GameObject("Hand").transform;
        hand.position = new Vector3(2f, 0f, 0f);
        PhysicsFollow follow = Make<PhysicsFollow>();
        follow.target = hand;

        // One frame moves the follower only partway toward the hand at x 2. After 60 more it must
        // be within 0.01 of the hand.
        Frames(1);
        Assert.InRange(follow.transform.position.x, 0.01f, 1.99f);
        Frames(60);
        Near(hand.position, follow.transform.position, 0.01f);
    }

    [Fact]
    public void UnscaledHelpersKeepMovingWhileTheGameIsPaused()
    {
        Transform hand = new GameObject("Hand").transform;
        hand.position = new Vector3(2f, 0f, 0f);
        // The two followers differ only in useTimeScale. After the first frame both are put back
        // at the origin, so the paused frames are measured from the same start.
        PhysicsFollow scaled = Make<PhysicsFollow>();
        scaled.target = hand;
        PhysicsFollow unscaled = Make<PhysicsFollow>();
        unscaled.target = hand;
        unscaled.useTimeScale = false;
        ScaleJiggle jiggle = Make<ScaleJiggle>();
        Frames(1);
        scaled.transform.position = unscaled.transform.position = Vector3.zero;
        try
        {
            // timeScale is a global setting. The finally block restores it to 1 even when an
            // assertion fails, so later tests run unpaused.
            Time.timeScale = 0f;
            // Two scale pops are placed while paused, identical except for ignoreTimeScale.
            CodeAnimationTABG[] pops = new[] { false, true }.Select(ignore => Placed<CodeAnimationTABG>(a =>
            {
                a.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                a.duration = 0.1f;
                a.ignoreTimeScale = ignore;
                a.endEvent = new UnityEvent();
            })).ToArray();
            jiggle.AddForce(5f);

            Frames(10);

            // After ten paused frames the scaled follower has not moved, the unscaled one has
            // passed 0.5, and the jiggle has left scale 1. The time-scaled pop still sits at 0.001
            // while the unscaled pop has reached 1.
            Assert.Equal(Vector3.zero, scaled.transform.position);
            Assert.True(unscaled.transform.position.x > 0.5f);
            Assert.NotEqual(1f, jiggle.transform.localScale.x);
            Assert.Equal(0.001f, pops[0].transform.localScale.x);
            Assert.Equal(1f, pops[1].transform.localScale.x);
        }
        finally
        {
            Time.timeScale = 1f;
        }
    }

    [Fact]
    public void PhysicsLerpSpringsToItsLocalTargetOnceItsDelaysRunOut()
    {
        // Placed wakes PhysicsLerp with its start at (0,1,0), its target two units further along
        // x, and delays of 0.05 and 0.04.
        PhysicsLerp lerp = Placed<PhysicsLerp>(l =>
        {
            l.transform.localPosition = new Vector3(0f, 1f, 0f);
            l.localTarget = new Vector3(2f, 1f, 0f);
            l.delay = 0.05f;
            l.delay2 = 0.04f;
        });

        // UpdateAnim is called directly instead of through frames. Four calls leave the object at
        // its start and the fifth moves it, so the two delays together run out between the fourth
        // and fifth call.
        for (int i = 0; i < 4; i++)
        {
            lerp.UpdateAnim();
        }
        Assert.Equal(new Vector3(0f, 1f, 0f), lerp.transform.localPosition);
        lerp.UpdateAnim();
        Assert.True(lerp.transform.localPosition.x > 0f);
        // 150 more calls must settle it within 0.01 of localTarget.
        for (int i = 0; i < 150; i++)
        {
            lerp.UpdateAnim();
        }
        Near(lerp.localTarget, lerp.transform.localPosition, 0.01f);
    }

    [Fact]
    public void PhysicsLerpOnACurveDrivesHeightAndSlamsOnceAfterItsEventTime()
    {
        List<string> log = new List<string>();
        PhysicsLerp lerp = Placed<PhysicsLerp>(l =>
        {
            l.transform.localPosition = new Vector3(3f, 0f, 3f);
            // With useCurve on and no delays, the curve rises by 10 per unit of its time.
            l.useCurve = true;
            l.curve = AnimationCurve.Linear(0f, 0f, 1f, 10f);
            l.delay = 0f;
            l.delay2 = 0f;
            l.eventTime = 0.09f;
            l.slamEvent = Counting(log, "slam");
        });

        for (int i = 0; i < 4; i++)
        {
            lerp.UpdateAnim();
        }
        Assert.Empty(log);
        // After four calls, x and z have gone from 3 to 0 and the height is 0.8, the curve's value
        // at 0.08. The slam has not fired before eventTime 0.09. The fifth call fires it, and 20
        // more calls do not fire it again.
        Near(new Vector3(0f, 0.8f, 0f), lerp.transform.localPosition);
        lerp.UpdateAnim();
        Assert.Single(log);
        for (int i = 0; i < 20; i++)
        {
            lerp.UpdateAnim();
        }
        Assert.Single(log);
    }

    [Fact]
    public void PhysicsLerpToLocalPositionSpringsToItsTarget()
    {
        PhysicsLerpToLocalPosition lerp = Make<PhysicsLerpToLocalPosition>();
        // The object springs from the origin toward x 1. It must have moved after one frame and be
        // within 0.01 after 150.
        lerp.targetPosition = new Vector3(1f, 0f, 0f);

        Frames(1);
        Assert.True(lerp.transform.localPosition.x > 0f);
        Frames(150);
        Near(lerp.targetPosition, lerp.transform.localPosition, 0.01f);
    }

    [Fact]
    public void HardTargetLerpBouncesOffItsTargetWithItsHitSound()
    {
        // The played one-shots list is shared, so it is cleared before this test counts its own
        // sounds.
        RuntimeManager.PlayedOneShots.Clear();
        PhysicsLerpToLocalPosition lerp = Make<PhysicsLerpToLocalPosition>();
        lerp.targetPosition = new Vector3(1f, 0f, 0f);
        // With hardTarget on, the position must never pass x 1 in any of the 150 frames, and the
        // hit sound must have played by the end.
        lerp.hardTarget = true;
        lerp.hitTargetSound = HitSfx(lerp.gameObject);

        for (int i = 0; i < 150; i++)
        {
            Frames(1);
            Assert.True(lerp.transform.localPosition.x <= 1.0001f);
        }

        Assert.Contains(RuntimeManager.PlayedOneShots, s => s.Path == HitSound);
        Near(lerp.targetPosition, lerp.transform.localPosition, 0.01f);
    }

    [Fact]
    public void PhysicsLerpToLocalScaleSpringsARectsSizeAndPlaysItsHitSoundOnlyOnce()
    {
        RuntimeManager.PlayedOneShots.Clear();
        PhysicsLerpToLocalScale lerp = Placed<PhysicsLerpToLocalScale>(l =>
        {
            // Adding RectTransform replaces the object's Transform, so the lerp can drive
            // sizeDelta and the test can cast transform to RectTransform. The target (200,100) is
            // a size, compared as (200,100,0).
            l.gameObject.AddComponent<RectTransform>();
            l.targetScale = new Vector2(200f, 100f);
            l.hardTarget = true;
            l.hitTargetSound = HitSfx(l.gameObject);
        });

        string log = Logged(() =>
        {
            for (int i = 0; i < 150; i++)
            {
                Frames(1);
                Assert.True(((RectTransform)lerp.transform).sizeDelta.x <= 200.001f);
            }
        });

        // The width never exceeds 200. The captured log must hold at least two lines reading
        // SWITCH, yet the hit sound must play exactly once, so repeated switches do not replay it.
        Assert.True(log.Split('\n').Count(line => line.Trim() == "SWITCH") >= 2);
        Assert.Single(RuntimeManager.PlayedOneShots, s => s.Path == HitSound);
        Near(new Vector3(200f, 100f, 0f), ((RectTransform)lerp.transform).sizeDelta, 0.1f);
    }

    [Fact]
    public void LookScriptsFaceTheirTargetTheirMovementAndTheirBodysVelocity()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(5f, 0f, 0f);
        LookAt lookAt = Make<LookAt>();
        lookAt.target = target;
        LookAtTransformDelta lookAlong = Make<LookAtTransformDelta>();
        GameObject arrow = new GameObject("Arrow");
        Body(arrow, Vector3.one).velocity = new Vector3(0f, 3f, 0f);
        LookAtVelocity lookAtVelocity = Child("Tip", arrow.transform).AddComponent<LookAtVelocity>();
        // A frame passes before the LookAtTransformDelta object moves. Its next frame sees a move
        // from the origin to z -4 and must face back along it.
        Frames(1);

        lookAlong.transform.position = new Vector3(0f, 0f, -4f);
        Frames(1);

        // LookAt faces its target at x 5, which is world right. The tip follows its arrow's upward
        // velocity and faces up.
        Near(Vector3.right, lookAt.transform.forward);
        Near(Vector3.back, lookAlong.transform.forward);
        Near(Vector3.up, lookAtVelocity.transform.forward);
    }

    [Fact]
    public void LookScriptsKeepTheirRotationWithoutADirectionToFace()
    {
        // Both objects start turned 45 degrees about y. The LookAtTransformDelta object never
        // moves, and an arrow speed of 1.5 must count as no direction, where the speed of 3 in the
        // test above turned the tip. Both must keep facing the turned forward.
        Quaternion turned = Quaternion.Euler(0f, 45f, 0f);
        LookAtTransformDelta lookAlong = Make<LookAtTransformDelta>();
        lookAlong.transform.rotation = turned;
        GameObject arrow = new GameObject("Arrow");
        Body(arrow, Vector3.one).velocity = new Vector3(0f, 1.5f, 0f);
        LookAtVelocity lookAtVelocity = Child("Tip", arrow.transform).AddComponent<LookAtVelocity>();
        lookAtVelocity.transform.rotation = turned;

        Frames(3);

        Near(turned * Vector3.forward, lookAlong.transform.forward);
        Near(turned * Vector3.forward, lookAtVelocity.transform.forward);
    }

    [Fact]
    public void UprightHelpersStripRollAndTiltAgainstTheirParents()
    {
        LookUp lookUp = Make<LookUp>();
        lookUp.transform.rotation = Quaternion.Euler(0f, 30f, 40f);
        KillZRotation killRoll = Make<KillZRotation>();
        killRoll.transform.rotation = Quaternion.Euler(10f, 20f, 30f);
        IgnoreLocalAxis ignore = Make<IgnoreLocalAxis>();
        ignore.x = true;
        ignore.z = true;
        ignore.transform.localEulerAngles = new Vector3(10f, 20f, 30f);
        GameObject boat = new GameObject("Boat");
        AlwaysLookUp flag = Child("Flag", boat.transform).AddComponent<AlwaysLookUp>();
        flag.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
        // Each helper gets one frame to react to its start rotation. The boat is then tilted, so
        // only the flag's parent moves before the next frame.
        Frames(1);

        boat.transform.rotation = Quaternion.Euler(20f, 45f, 10f);
        Frames(1);

        // KillZRotation removes the 30 degree roll, leaving (10,20,0). IgnoreLocalAxis zeroes
        // local x and z, leaving (0,20,0). The flag keeps pointing world right despite the boat's
        // tilt, dropping its own pitch of 30.
        Near(new Vector3(10f, 20f, 0f), killRoll.transform.eulerAngles, 0.01f);
        Near(new Vector3(0f, 20f, 0f), ignore.transform.localEulerAngles, 0.01f);
        Near(Vector3.right, flag.transform.forward);
        // LookUp turns gradually. After two frames the tilt must lie between 0.1 and 20 degrees,
        // and after ten more it must be at most half of that.
        float tilt = Vector3.Angle(lookUp.transform.up, Vector3.up);
        Assert.InRange(tilt, 0.1f, 20f);
        Frames(10);
        Assert.InRange(Vector3.Angle(lookUp.transform.up, Vector3.up), 0f, tilt / 2f);
    }

    [Fact]
    public void ScaleKeepersHoldTheirScaleAgainstScaledParents()
    {
        GameObject parent = new GameObject("Parent");
        KeepLocalScale keepLocal = Child("Child", parent.transform).AddComponent<KeepLocalScale>();
        GameObject top = new GameObject("Top");
        GameObject middle = Child("Middle", top.transform);
        GameObject bottom = Child("Bottom", middle.transform);
        KeepLossyScale keepLossy = Child("Badge", bottom.transform).AddComponent<KeepLossyScale>();
        Frames(1);

        // With its parent doubled, KeepLocalScale must halve its local scale to 0.5. For the badge
        // the parents' product is 1·2·3 = 6, so its local scale must become 1/6 to keep a lossy
        // scale of 1 while it stays under Bottom.
        parent.transform.localScale = Vector3.one * 2f;
        middle.transform.localScale = Vector3.one * 2f;
        bottom.transform.localScale = Vector3.one * 3f;
        Frames(1);

        Near(Vector3.one * 0.5f, keepLocal.transform.localScale);
        Near(Vector3.one, keepLossy.transform.lossyScale);
        Assert.Same(bottom.transform, keepLossy.transform.parent);
    }

    [Fact]
    public void KeepRelativePosFollowsItsTargetByWorldOffsetOrInTheTargetsSpace()
    {
        Transform target = new GameObject("Target").transform;
        // Both followers start at x 1 with the target at the origin. Then the target moves to x 5
        // and turns 90 degrees about y.
        KeepRelativePos offset = Make<KeepRelativePos>();
        offset.target = target;
        offset.transform.position = new Vector3(1f, 0f, 0f);
        KeepRelativePos attached = Make<KeepRelativePos>();
        attached.target = target;
        attached.useTransformPos = true;
        attached.transform.position = new Vector3(1f, 0f, 0f);
        Frames(1);

        target.position = new Vector3(5f, 0f, 0f);
        target.rotation = Quaternion.Euler(0f, 90f, 0f);
        Frames(1);

        // The plain follower keeps the world offset (1,0,0), ending at (6,0,0) and still facing
        // forward. The follower using the target's space turns the offset with the target: rotated
        // 90 degrees about y, (1,0,0) becomes (0,0,-1). It ends at (5,0,-1) and faces the target's
        // forward, world right.
        Near(new Vector3(6f, 0f, 0f), offset.transform.position);
        Near(Vector3.forward, offset.transform.forward);
        Near(new Vector3(5f, 0f, -1f), attached.transform.position);
        Near(Vector3.right, attached.transform.forward);
    }

    [Fact]
    public void CamerUIWobbleSpringsTowardItsTarget()
    {
        Transform anchor = new GameObject("Anchor").transform;
        anchor.position = new Vector3(1f, 2f, 0f);
        CamerUIWobble wobble = Make<CamerUIWobble>();
        wobble.target = anchor;

        // After two frames the wobble has started rising toward y 2. After 200 more it must be
        // within 0.01 of the anchor.
        Frames(2);
        Assert.True(wobble.transform.position.y > 0f);
        Frames(200);
        Near(anchor.position, wobble.transform.position, 0.01f);
    }

    [Fact]
    public void LinesToBodiesDrawsALinePerJointAndDropsLinesWhoseBodyIsGone()
    {
        GameObject ragdoll = new GameObject("Ragdoll");
        LineRenderer blueprint = new GameObject("Line").AddComponent<LineRenderer>();
        // Two kinematic limbs sit at (0,3,0) and (4,0,0). Each is joined by a ConfigurableJoint to
        // the ragdoll's own body at the origin, and the line blueprint is a separate object.
        Rigidbody[] limbs = new[] { new Vector3(0f, 3f, 0f), new Vector3(4f, 0f, 0f) }.Select(p =>
        {
            Rigidbody limb = new GameObject("Limb").AddComponent<Rigidbody>();
            limb.isKinematic = true;
            limb.transform.position = p;
            return limb;
        }).ToArray();
        LinesToBodies lines = Placed<LinesToBodies>(l =>
        {
            l.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            foreach (Rigidbody limb in limbs)
            {
                l.gameObject.AddComponent<ConfigurableJoint>().connectedBody = limb;
            }
            l.mLineBlueprint = blueprint;
        }, ragdoll.transform);
        Frames(1);

        // One line per joint must appear under the ragdoll. Each spans from the origin to its
        // limb, so its bounds size equals the limb's position.
        LineRenderer[] drawn = ragdoll.GetComponentsInChildren<LineRenderer>().ToArray();
        Assert.Equal(2, drawn.Length);
        Near(new Vector3(0f, 3f, 0f), drawn[0].bounds.size);
        Near(new Vector3(4f, 0f, 0f), drawn[1].bounds.size);

        // Once the first limb is destroyed, its line must be destroyed too within two frames,
        // while the other line stays.
        Object.Destroy(limbs[0].gameObject);
        Frames(2);
        Assert.True(drawn[0] == null);
        Assert.True(drawn[1] != null);
    }
}

/// <summary>Generic scene helpers: spinners, shakers, random placement, setters, spawners and detach helpers.</summary>
public class EngineCoreSceneHelperTests : EngineCoreTest
{
    /// <summary>
    /// Builds a two-key gradient from one colour to another at full alpha, for tests that read the
    /// colour halfway.
    /// </summary>
    private static Gradient Fade(Color from, Color to)
    {
        Gradient gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        return gradient;
    }

    [Fact]
    public void RotateSpinsAtItsSpeedScaledByItsMultipliers()
    {
        Rotate fan = Make<Rotate>();
        fan.rotation = new Vector3(0f, 100f, 0f);
        // Mulitpliuer doubles the rotation of 100 about y. Ten frames must leave the y angle at 28
        // degrees.
        fan.Mulitpliuer = 2f;

        Frames(10);

        Near(28f, fan.transform.localEulerAngles.y, 0.01f);
    }

    [Fact]
    public void RotateVelocityHoldsItsRotateStillUntilKickedThenLetsTheSpinDecay()
    {
        Rotate wheel = Make<Rotate>();
        wheel.rotation = new Vector3(0f, 0f, 100f);
        // RotateVelocity holds the wheel's Rotate at rest, so five frames leave z at zero until
        // AddVelocity is called.
        RotateVelocity kick = wheel.gameObject.AddComponent<RotateVelocity>();
        kick.amount = 2f;
        Frames(5);
        Assert.Equal(0f, wheel.transform.localEulerAngles.z);

        kick.AddVelocity();
        Frames(1);
        float firstStep = wheel.transform.localEulerAngles.z;
        Frames(50);
        float laterStep = wheel.transform.localEulerAngles.z;
        Frames(1);
        laterStep = wheel.transform.localEulerAngles.z - laterStep;

        // The kick's first frame turns the wheel between 3.9 and 4 degrees. Fifty frames later a
        // single frame must turn it by less than half of that, but by at least 0.1.
        Assert.InRange(firstStep, 3.9f, 4f);
        Assert.InRange(laterStep, 0.1f, firstStep * 0.5f);
    }

    [Fact]
    public void NoiseShakersWobbleAroundTheirStartOnlyOnTheirChosenAxes()
    {
        // A fixed seed makes the noise repeatable across runs.
        Random.InitState(5);
        Rumble rumble = Make<Rumble>();
        rumble.transform.localPosition = new Vector3(1f, 2f, 3f);
        rumble.x = true;
        rumble.amount = 10f;
        PositionNoise noise = Make<PositionNoise>();
        noise.transform.localPosition = new Vector3(1f, 2f, 3f);
        noise.Y = false;
        noise.amount = 2f;
        HashSet<float> rumbleXs = new HashSet<float>();
        HashSet<float> noiseXs = new HashSet<float>();

        // Over 30 frames the rumble's x stays within 0.25 of its start of 1 and the noise's x
        // within 1 of it, while y and z stay at 2 and 3. Each x must take more than ten different
        // values, so both keep moving.
        for (int i = 0; i < 30; i++)
        {
            Frames(1);
            Vector3 r = rumble.transform.localPosition;
            Vector3 n = noise.transform.localPosition;
            Assert.InRange(r.x, 0.75f, 1.25f);
            Assert.Equal(new Vector2(2f, 3f), new Vector2(r.y, r.z));
            Assert.InRange(n.x, 0f, 2f);
            Assert.Equal(new Vector2(2f, 3f), new Vector2(n.y, n.z));
            rumbleXs.Add(r.x);
            noiseXs.Add(n.x);
        }
        Assert.True(rumbleXs.Count > 10 && noiseXs.Count > 10);
    }

    [Fact]
    public void ScaleJiggleKicksAndSettlesBackToItsStartOrUnitScale()
    {
        ScaleJiggle jiggle = Make<ScaleJiggle>();
        jiggle.transform.localScale = Vector3.one * 2f;
        ScaleJiggle unit = Make<ScaleJiggle>();
        unit.force1Scale = true;
        unit.transform.localScale = Vector3.one * 3f;
        Frames(1);
        // The scale is set to 2 again after the first frame, so the kick is measured from that
        // scale.
        jiggle.transform.localScale = Vector3.one * 2f;

        // The kick must lift the scale above 2.01 in one frame. After 150 more the jiggle is back
        // within 0.01 of 2, and the jiggle placed at 3 with force1Scale has settled at 1.
        jiggle.AddForce(5f);
        Frames(1);
        Assert.True(jiggle.transform.localScale.x > 2.01f);

        Frames(150);
        Near(Vector3.one * 2f, jiggle.transform.localScale, 0.01f);
        Near(Vector3.one, unit.transform.localScale, 0.01f);
    }

    [Fact]
    public void VelocitySpinTurnsAndScalesAlongItsCurves()
    {
        VelocitySpin spin = Make<VelocitySpin>();
        spin.rotation = new Vector3(0f, 10f, 0f);
        spin.curve = AnimationCurve.Constant(0f, 10f, 1f);
        spin.scaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        // Ten frames must turn y to 120 degrees and bring the scale to 0.2 on every axis.
        Frames(10);

        Near(120f, spin.transform.localEulerAngles.y, 0.01f);
        Near(Vector3.one * 0.2f, spin.transform.localScale);
    }

    [Fact]
    public void TrailRendererOverTimeAnimatesWidthAndColoursAndRestartsWhenEnabled()
    {
        TrailRendererOverTime over = Placed<TrailRendererOverTime>(t =>
        {
            // The TrailRenderer is added before wake-up, so it is present when the helper wakes.
            // Over 0.2 the width curve falls from 1 to 0 and both gradients run between their
            // colours.
            t.gameObject.AddComponent<TrailRenderer>();
            t.time = 0.2f;
            t.curve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            t.gradient = Fade(Color.red, Color.blue);
            t.gradient2 = Fade(Color.white, Color.black);
        });
        TrailRenderer trail = over.GetComponent<TrailRenderer>();

        // After five frames the width is 0.5, the linear curve's value halfway. Both colours sit
        // halfway: red to blue gives (0.5,0,0.5), and white to black gives grey 0.5.
        Frames(5);
        Near(0.5f, trail.widthMultiplier);
        Near(new Color(0.5f, 0f, 0.5f, 1f), trail.startColor);
        Near(new Color(0.5f, 0.5f, 0.5f, 1f), trail.endColor);

        // Disabling and enabling restarts the helper. One frame in, the width is 0.9, the curve's
        // value a tenth of the way.
        over.enabled = false;
        over.enabled = true;
        Frames(1);
        Near(0.9f, trail.widthMultiplier);
    }

    [Fact]
    public void ScrollUVByMovementScrollsItsOwnMaterialByTheDistanceMoved()
    {
        Material dirt = new Material((Shader)null);
        MeshRenderer tread = new GameObject("Tread").AddComponent<MeshRenderer>();
        tread.sharedMaterial = dirt;
        tread.gameObject.AddComponent<ScrollUVByMovement>();
        Frames(1);

        // The tread moves 10 units, since 6 and 8 form a 3-4-5 triangle doubled. The texture
        // offset on y must read 0.3.
        tread.transform.position = new Vector3(0f, 6f, 8f);
        Frames(1);

        Near(0.3f, tread.sharedMaterial.GetTextureOffset("_MainTex").y);
        // A frame without movement leaves the offset at 0.3. The assigned dirt material stays at
        // zero, so the renderer's material must be a separate instance.
        Frames(1);
        Near(0.3f, tread.sharedMaterial.GetTextureOffset("_MainTex").y);
        Assert.Equal(Vector2.zero, dirt.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void RandomHelpersPlaceTurnAndTriggerWithinTheirRanges()
    {
        Random.InitState(11);
        List<string> log = new List<string>();
        RandomPosition scatter = Placed<RandomPosition>(r =>
        {
            r.amount = 2f;
            r.transform.position = new Vector3(10f, 0f, 0f);
        });
        Transform parent = new GameObject("Parent").transform;
        // The debris starts at local (1,2,0) under a parent.
        RandomLocalPositionMultiplier push = Child("Debris", parent, new Vector3(1f, 2f, 0f)).AddComponent<RandomLocalPositionMultiplier>();
        SetRandomRotation turn = Make<SetRandomRotation>();
        turn.min = new Vector3(0f, 10f, 0f);
        turn.max = new Vector3(0f, 80f, 0f);
        RandomEvent always = Make<RandomEvent>();
        always.chance = 1f;
        always.randomEvent = Counting(log, "always");
        RandomEvent never = Make<RandomEvent>();
        never.chance = 0f;
        never.randomEvent = Counting(log, "never");
        RandomizeAnimation dancer = Make<RandomizeAnimation>();
        dancer.gameObject.AddComponent<Animator>();
        dancer.randomCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 1.5f);

        Frames(1);

        // Scatter must land within 2 of x 10 but not exactly on it. The debris keeps its
        // direction: x lies between 1 and 5 and y stays twice x, as for a position scaled by one
        // factor. The turn lies between 10 and 80 degrees about y, with no x or z. Only the event
        // with chance 1 logs, and the animator speed lies in the curve's range of 0.5 to 1.5.
        float scattered = Vector3.Distance(new Vector3(10f, 0f, 0f), scatter.transform.position);
        Assert.InRange(scattered, 0.0001f, 2f);
        Vector3 pushed = push.transform.localPosition;
        Assert.InRange(pushed.x, 1f, 5f);
        Near(pushed.x * 2f, pushed.y);
        Vector3 euler = turn.transform.localEulerAngles;
        Assert.InRange(euler.y, 10f, 80f);
        Near(0f, euler.x + euler.z, 0.01f);
        Assert.Equal(new[] { "always" }, log);
        Assert.InRange(dancer.GetComponent<Animator>().speed, 0.5f, 1.5f);
    }

    [Fact]
    public void SetRotationHelpersSetTheWorldRotationWhateverTheParent()
    {
        Transform tilted = new GameObject("Tilted").transform;
        tilted.rotation = Quaternion.Euler(0f, 45f, 0f);
        // Both helpers sit under a parent turned 45 degrees, yet must reach world rotations of 90
        // and 180 degrees about y, facing right and back.
        SetRotationOnAwake onAwake = Placed<SetRotationOnAwake>(s => s.targetEuler = new Vector3(0f, 90f, 0f), tilted);
        SetRotation onCall = Child("Sign", tilted).AddComponent<SetRotation>();
        onCall.targetEuler = new Vector3(0f, 180f, 0f);

        onCall.Go();

        Near(Vector3.right, onAwake.transform.forward);
        Near(Vector3.back, onCall.transform.forward);
    }

    [Fact]
    public void SetActiveOnAwakeSwitchesItsObjectOffByDefault()
    {
        // No field is set, and the object must already be inactive when Make returns.
        SetActiveOnAwake hidden = Make<SetActiveOnAwake>();

        Assert.False(hidden.gameObject.activeSelf);
    }

    [Fact]
    public void SetChildrenFreeUnparentsItsChildrenInPlaceOnAwake()
    {
        Transform a = null;
        Transform b = null;
        // The children are created while the freer is asleep, so its wake-up releases them. Each
        // keeps its world position: (10,0,0) plus local (1,0,0) gives (11,0,0), and plus (0,1,0)
        // gives (10,1,0).
        SetChildrenFree freer = Placed<SetChildrenFree>(f =>
        {
            f.transform.position = new Vector3(10f, 0f, 0f);
            a = Child("A", f.transform, new Vector3(1f, 0f, 0f)).transform;
            b = Child("B", f.transform, new Vector3(0f, 1f, 0f)).transform;
        });

        Assert.Equal(0, freer.transform.childCount);
        Assert.Null(a.parent);
        Assert.Null(b.parent);
        Near(new Vector3(11f, 0f, 0f), a.position);
        Near(new Vector3(10f, 1f, 0f), b.position);
    }

    [Fact]
    public void SetLinePositionsKeepsItsLineOnItsTransforms()
    {
        Transform from = new GameObject("From").transform;
        Transform to = new GameObject("To").transform;
        to.position = new Vector3(2f, 1f, 0f);
        SetLinePositions rope = Make<SetLinePositions>();
        LineRenderer line = rope.gameObject.AddComponent<LineRenderer>();
        rope.positions = new[] { from, to };

        // The line's bounds size equals the span between its two transforms: (2,1,0) at first,
        // then (0,0,3) after the second one moves.
        Frames(1);
        Near(new Vector3(2f, 1f, 0f), line.bounds.size);
        to.position = new Vector3(0f, 0f, 3f);
        Frames(1);
        Near(new Vector3(0f, 0f, 3f), line.bounds.size);
    }

    [Fact]
    public void SetAnimatorSpeedMultipliesTheSpeedOnStartAndOnEachCall()
    {
        SetAnimatorSpeed setter = Make<SetAnimatorSpeed>();
        Animator animator = setter.gameObject.AddComponent<Animator>();
        setter.speed = 2f;

        // The animator starts at speed 1. Start sets 2, and Go multiplies again, giving 4.
        Frames(1);
        Assert.Equal(2f, animator.speed);
        setter.Go();
        Assert.Equal(4f, animator.speed);
    }

    [Fact]
    public void SpawnPrefabOnEnableKeepsOneCopyWhileEnabled()
    {
        GameObject spark = new GameObject("Spark");
        SpawnPrefabOnEnable spawner = Placed<SpawnPrefabOnEnable>(s =>
        {
            // The prefab is a plain scene object. Unity names an instantiated copy with a
            // "(Clone)" suffix, which the Find calls rely on.
            s.m_pref = spark;
            s.transform.position = new Vector3(0f, 4f, 0f);
        });
        // The copy is made during wake-up, under the spawner and at its position.
        Transform first = spawner.transform.Find("Spark(Clone)");
        Assert.NotNull(first);
        Near(new Vector3(0f, 4f, 0f), first.position);

        // Disabling destroys the copy. Enabling again makes a new one, leaving exactly one child.
        spawner.enabled = false;
        Frames(1);
        Assert.True(first == null);
        spawner.enabled = true;
        Frames(1);

        Assert.Equal(1, spawner.transform.childCount);
        Assert.NotNull(spawner.transform.Find("Spark(Clone)"));
    }

    [Fact]
    public void SaveTheEffectsDetachesItsEffectsWhichOutliveTheOwnerUntilTheirTimerEnds()
    {
        SaveTheEffects rocket = Make<SaveTheEffects>("Rocket");
        rocket.transform.position = new Vector3(5f, 0f, 0f);
        GameObject smoke = Child("Smoke", rocket.transform, new Vector3(0f, 1f, 0f));
        GameObject fire = Child("Fire", rocket.transform);
        rocket.objectsToSave = new[] { smoke, fire };
        rocket.secondsToRemoveAfter = 0.09f;

        // SaveThem detaches the effects at once and keeps their world positions: (5,0,0) plus
        // (0,1,0) gives (5,1,0) for the smoke.
        rocket.SaveThem();
        Object.Destroy(rocket.gameObject);
        Assert.Null(smoke.transform.parent);
        Near(new Vector3(5f, 1f, 0f), smoke.transform.position);

        // After four frames the rocket is gone but the effects live on. After the fifth both are
        // removed, once secondsToRemoveAfter of 0.09 has passed.
        Frames(4);
        Assert.True(rocket == null);
        Assert.True(smoke != null && fire != null);
        Frames(1);
        Assert.True(smoke == null && fire == null);
    }

    [Fact]
    public void UnparentAndAddRigidbodyDropsTheObjectInPlaceAsABody()
    {
        Transform tree = new GameObject("Tree").transform;
        tree.position = new Vector3(3f, 0f, 0f);
        UnparentAndAddRigidbody apple = Child("Apple", tree, new Vector3(0f, 2f, 0f)).AddComponent<UnparentAndAddRigidbody>();
        apple.rigidbodyMass = 5f;

        // DoThing must free the apple from the tree at its world position (3,2,0) and give it a
        // Rigidbody of the set mass.
        apple.DoThing();

        Assert.Null(apple.transform.parent);
        Near(new Vector3(3f, 2f, 0f), apple.transform.position);
        Assert.Equal(5f, apple.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void TransformVelocityRecordsTheDisplacementOfEachPhysicsStep()
    {
        TransformVelocity tracked = Make<TransformVelocity>();
        Frames(1);

        // Moving 0.5 on x between frames records (0.5,0,0). A frame without movement records
        // exactly zero, so the value is the last step's displacement.
        tracked.transform.position = new Vector3(0.5f, 0f, 0f);
        Frames(1);
        Near(new Vector3(0.5f, 0f, 0f), tracked.velocity);
        Frames(1);
        Assert.Equal(Vector3.zero, tracked.velocity);
    }

    [Fact]
    public void ABodyWithGravityLandsOnTheGroundAndRestsOnIt()
    {
        // The ground box is 10 by 1 by 10 at the origin, with its top at y 0.5. A one-unit crate
        // resting on it has its centre at y 1.
        new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
        GameObject crate = new GameObject("Crate");
        Rigidbody body = Body(crate, Vector3.one);
        body.useGravity = true;
        crate.transform.position = new Vector3(0f, 2f, 0f);
        CollisionAction relay = crate.AddComponent<CollisionAction>();
        List<Collision> entered = new List<Collision>();
        relay.enterAction += entered.Add;

        // After 60 frames the crate must rest at (0,1,0) with no velocity. There must be exactly
        // one enter, from the ground, with a relative velocity above 1 upward.
        Frames(60);

        Near(new Vector3(0f, 1f, 0f), crate.transform.position);
        Near(Vector3.zero, body.velocity);
        Collision landing = Assert.Single(entered);
        Assert.Equal("Ground", landing.gameObject.name);
        Assert.True(landing.relativeVelocity.y > 1f);
    }

    [Fact]
    public void BodyPinsFreezeSlidingAndTheCentreOfMass()
    {
        GameObject crate = new GameObject("Crate");
        Rigidbody body = Body(crate, Vector3.one);
        crate.AddComponent<TryToStayInPlace>();
        crate.AddComponent<IgnoreTensor>();
        Frames(1);

        // With both components on, a velocity of (1,1,1) for five frames leaves x and z at zero
        // while y drifts to 0.1. A centre of mass set off-centre must read zero afterward.
        body.velocity = new Vector3(1f, 1f, 1f);
        body.centerOfMass = new Vector3(0f, 1f, 0f);
        Frames(5);

        Near(new Vector3(0f, 0.1f, 0f), crate.transform.position);
        Assert.Equal(Vector3.zero, body.centerOfMass);
    }

    [Fact]
    public void IncForceFromConnectedPushesInLocalSpaceOncePerClick()
    {
        GameObject cart = new GameObject("Cart");
        Rigidbody body = Body(cart, Vector3.one);
        cart.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // mForce is given in the cart's space. Turned 90 degrees about y, local (0,0,2) points
        // along world +x.
        cart.AddComponent<IncForceFromConnected>().mForce = new Vector3(0f, 0f, 2f);
        Frames(1);

        // The left mouse button is held for five frames, yet the velocity must be exactly one push
        // of (2,0,0).
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(5);

        Near(new Vector3(2f, 0f, 0f), body.velocity);
    }

    [Fact]
    public void JointSettingsSetTheAngularLimitsOfAJointAndSkipAMissingOne()
    {
        ConfigurableJoint joint = new GameObject("Knee").AddComponent<ConfigurableJoint>();
        JointSettings settings = new JointSettings { minX = -30f, maxX = 60f, limitY = 20f, limitZ = 10f };

        // The first call writes the four angular limits. The second passes no joint and must
        // return without effect.
        JointUtilities.SetJointSettings(settings, joint);
        JointUtilities.SetJointSettings(settings, null);

        Assert.Equal(new[] { -30f, 60f, 20f, 10f }, new[] { joint.lowAngularXLimit.limit, joint.highAngularXLimit.limit, joint.angularYLimit.limit, joint.angularZLimit.limit });
    }

    [Fact]
    public void SpawnRagdollsLaunchesACopyWithTheTorsosVelocity()
    {
        // The friend has two bodies, its root and an arm. The spawner's torso moves at 5 along z.
        GameObject friend = new GameObject("Friend");
        Body(friend, Vector3.one);
        Body(Child("Arm", friend.transform), Vector3.one);
        Transform spawnPos = new GameObject("Spawn").transform;
        spawnPos.position = new Vector3(0f, 0f, 10f);
        SpawnRagdolls spawner = Make<SpawnRagdolls>();
        GameObject torso = Child("Torso", spawner.transform);
        torso.AddComponent<Torso>();
        Body(torso, Vector3.one).velocity = new Vector3(0f, 0f, 5f);
        spawner.friend = friend;
        spawner.spawnPos = spawnPos;
        Frames(1);

        // SpawnPlayer(true) must place the copy at the spawn point with both of its bodies moving
        // within 1 of the torso's velocity.
        spawner.SpawnPlayer(true);

        GameObject copy = GameObject.Find("Friend(Clone)");
        Near(spawnPos.position, copy.transform.position);
        Rigidbody[] bodies = copy.GetComponentsInChildren<Rigidbody>();
        Assert.Equal(2, bodies.Length);
        Assert.All(bodies, b => Assert.InRange((b.velocity - new Vector3(0f, 0f, 5f)).magnitude, 0f, 1f));
    }
}

/// <summary>Debug and development tools that the build keeps.</summary>
public class EngineCoreDebugToolTests : EngineCoreTest
{
    [Fact]
    public void CameraSwitchActivatesTheNextObjectInTurnAndLabelsIt()
    {
        GameObject[] cameras = new[] { "Drone", "Chase", "Top" }.Select(n => new GameObject(n)).ToArray();
        Text label = new GameObject("Label").AddComponent<Text>();
        // On wake-up the label must show the first object's name.
        CameraSwitch cameraSwitch = Placed<CameraSwitch>(c =>
        {
            c.objects = cameras;
            c.text = label;
        });
        Assert.Equal("Drone", label.text);

        // Each NextCamera activates only the following object and shows its name. After Top it
        // wraps back to Drone.
        cameraSwitch.NextCamera();
        Assert.Equal(new[] { false, true, false }, cameras.Select(c => c.activeSelf));
        Assert.Equal("Chase", label.text);
        cameraSwitch.NextCamera();
        cameraSwitch.NextCamera();
        Assert.Equal(new[] { true, false, false }, cameras.Select(c => c.activeSelf));
        Assert.Equal("Drone", label.text);
    }

    [Fact]
    public void DebugPrefabTogglesOneCopyUnderItsParentAndWinOnlySpawns()
    {
        GameObject crate = new GameObject("Crate");
        Transform shelf = new GameObject("Shelf").transform;
        shelf.position = new Vector3(0f, 2f, 0f);
        DebugPrefab debug = Make<DebugPrefab>();
        debug.m_pref = crate;
        debug.m_parent = shelf;
        Frames(1);

        // The first DebugPref adds one crate at the shelf's position, and the second removes it
        // after a frame. Two Win calls then leave one crate, so Win adds a copy without a second
        // one.
        debug.DebugPref();
        Assert.Equal(1, shelf.childCount);
        Near(shelf.position, shelf.GetChild(0).position);
        debug.DebugPref();
        Frames(1);
        Assert.Equal(0, shelf.childCount);

        debug.Win();
        debug.Win();
        Assert.Equal(1, shelf.childCount);
    }

    [Fact]
    public void DebugVisualScalerRemovesItselfOnAwake()
    {
        // The component must remove itself on wake-up, while an object named DebugVisualScaler
        // stays in the scene.
        DebugVisualScaler scaler = Make<DebugVisualScaler>();
        Frames(1);

        Assert.True(scaler == null);
        Assert.NotNull(GameObject.Find("DebugVisualScaler"));
    }
}
