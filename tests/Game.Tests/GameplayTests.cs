/*
 * Tests single gameplay components one at a time in the test engine. Each test builds a small
 * scene with Make and Child and sets public fields, or a private one through SetField. It then
 * steps updates and physics with Frames and checks transforms, fields or recorded sounds.
 * RuntimeManager.PlayedOneShots records one-shot sounds for every test, so the constructor empties
 * it first. Seeded Random.InitState calls make the weighted picks repeatable. Several tests run
 * one frame before changing inputs, so start-up code sees the initial setup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using Xunit;

public class GameplayTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance of the class for every test, so this clear runs before each one
    /// and no sound from an earlier test can satisfy a later assert.
    /// </summary>
    public GameplayTests()
    {
        RuntimeManager.PlayedOneShots.Clear();
    }

    [Fact]
    public void WeaponCollisionPlaysAnImpactOnlyAboveTheEnterThreshold()
    {
        // The ground is a 10 × 1 × 4 box at the origin, so its top face is at y 0.5 and it spans x
        // −5..5, wide enough for both guns at x 0 and x 3.
        BoxCollider ground = Make<BoxCollider>("Ground");
        ground.size = new Vector3(10f, 1f, 4f);
        // Both guns start at y 2, and their 0.2 m boxes fall about 1.4 m before touching y 0.5,
        // landing at roughly 5 m/s; the test expects that to clear an enter threshold of 1 but not
        // one of 50.
        AudioSource hard = FallingGun("Gun", 0f, 1f);
        AudioSource soft = FallingGun("Pistol", 3f, 50f);

        Frames(60);

        Assert.Equal(1.3f, hard.pitch);
        Assert.Equal(1f, soft.pitch);
    }

    /// <summary>
    /// Builds a free-falling 0.2 m box with the collision sound component on a child and returns
    /// that child's AudioSource, so the caller can read the pitch an impact leaves on it.
    /// </summary>
    private static AudioSource FallingGun(string name, float x, float enterThreshold)
    {
        GameObject gun = new GameObject(name);
        gun.transform.position = new Vector3(x, 2f, 0f);
        gun.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        gun.AddComponent<Rigidbody>();
        GameObject sounds = Child("Sounds", gun.transform, Vector3.zero);
        AudioSource source = sounds.AddComponent<AudioSource>();
        WeaponCollisionSounds collisionSounds = sounds.AddComponent<WeaponCollisionSounds>();
        // With pitchMin equal to pitchMax at 1.3, a played impact is expected to leave pitch at
        // exactly 1.3, while a source that never played keeps Unity's default pitch of 1.
        collisionSounds.collisionClips = new[] { new AudioClip() };
        // The upper enter value sits 10 above the lower one; the lower one is the threshold the
        // two guns differ in.
        collisionSounds.enterValues = new Vector2(enterThreshold, enterThreshold + 10f);
        collisionSounds.endValues = new Vector2(0.2f, 1f);
        collisionSounds.pitchMin = 1.3f;
        collisionSounds.pitchMax = 1.3f;
        return source;
    }

    [Fact]
    public void VehicleSpawnPicksByWeightAndNothingWhenNoWeightIsSet()
    {
        VehicleSpawn spawn = Make<VehicleSpawn>();
        GameObject car = new GameObject("Car");
        GameObject bike = new GameObject("Bike");
        GameObject boat = new GameObject("Boat");
        spawn.spawns = new[]
        {
            new VehicleSpawn.Wrapper { m_Vehicle = car, m_Rarity = 1f },
            new VehicleSpawn.Wrapper { m_Vehicle = boat, m_Rarity = 0f },
            new VehicleSpawn.Wrapper { m_Vehicle = bike, m_Rarity = 3f }
        };
        // Seeding makes the 400 picks repeatable. The weights 1, 0 and 3 sum to 4, so the car is
        // expected about 400 × 1/4 = 100 times, inside 70..130, the bike about 300 times and the
        // zero-weight boat never.
        Random.InitState(12345);

        GameObject[] picks = Enumerable.Range(0, 400).Select(i => spawn.GetRandomVehicle()).ToArray();

        Assert.DoesNotContain(boat, picks);
        Assert.DoesNotContain(null, picks);
        Assert.InRange(picks.Count(p => p == car), 70, 130);
        // With every weight at zero there is nothing to choose, and the call is expected to return
        // null rather than any vehicle.
        spawn.spawns[0].m_Rarity = 0f;
        spawn.spawns[2].m_Rarity = 0f;
        Assert.Null(spawn.GetRandomVehicle());
    }

    [Fact]
    public void CarCameraLagsBehindTheCarsAccelerationAndTurnsWithTheCar()
    {
        Rigidbody car = Make<Rigidbody>("Car");
        // Gravity off leaves the set velocity along z as the car's only motion.
        car.useGravity = false;
        FPSCarCam cam = Child("Camera", car.transform, new Vector3(0f, 1f, 0f)).AddComponent<FPSCarCam>();
        // The camera starts yawed 30° against the car, so the final assert shows it has turned
        // back to the car's heading.
        cam.transform.localRotation = Quaternion.Euler(0f, 30f, 0f);
        cam.rig = car;
        // One frame at rest lets the camera start while the car is still, before the sudden 10 m/s
        // velocity.
        Frames(1);

        car.velocity = new Vector3(0f, 0f, 10f);
        Frames(20);

        // After 20 frames the car has gone more than 3 m along z. The camera started at local z 0
        // and is expected to trail between 2 and 4.5 m behind while the speed is new, facing
        // within 1° of the car.
        Assert.True(car.transform.position.z > 3f);
        Assert.InRange(cam.transform.localPosition.z, -4.5f, -2f);
        Assert.InRange(Quaternion.Angle(cam.transform.rotation, car.rotation), 0f, 1f);
    }

    [Fact]
    public void ExplodeOnImpactSpawnsTheExplosionAtTheHitFacingTheSurface()
    {
        ExplodeOnImpact rocket = Make<ExplodeOnImpact>("Rocket");
        rocket.mExplosion = new GameObject("Explosion");
        // A default box collider is 1 m on each side, so this ground at x 3 has its top at y 0.5;
        // a ray cast straight down from (3, 10, 0) hits it at (3, 0.5, 0) with a normal pointing
        // straight up.
        Make<BoxCollider>("Ground").transform.position = new Vector3(3f, 0f, 0f);
        RaycastHit hit;
        Assert.True(Physics.Raycast(new Vector3(3f, 10f, 0f), Vector3.down, out hit));

        // The explosion is expected as a clone with Unity's "(Clone)" suffix, placed on the hit
        // point and with its forward along the surface normal.
        rocket.ExplodeShit(hit);

        GameObject explosion = GameObject.Find("Explosion(Clone)");
        Assert.NotNull(explosion);
        Assert.Equal(new Vector3(3f, 0.5f, 0f), explosion.transform.position);
        Assert.True(Vector3.Angle(Vector3.up, explosion.transform.forward) < 0.01f);
    }

    [Fact]
    public void AirstrikeFiresItsSalvoAfterTheDelayAtTheInterval()
    {
        Airstrike strike = Make<Airstrike>();
        // Expected timeline: nothing for 0.5 s, then three events 0.2 s apart, at about 0.5, 0.7
        // and 0.9 s, with toSpawn counted down from 3 to 0. The ranges leave room for frame steps.
        strike.startTime = 0.5f;
        strike.toSpawn = 3;
        strike.interval = 0.2f;
        strike.spawnEvent = new UnityEngine.Events.UnityEvent();
        List<float> times = new List<float>();
        strike.spawnEvent.AddListener(() => times.Add(Time.time));
        // The first frame lets the strike start, and start records the time from which the delay
        // is measured.
        Frames(1);
        float start = Time.time;

        Frames(100);

        Assert.Equal(3, times.Count);
        Assert.Equal(0, strike.toSpawn);
        Assert.InRange(times[0] - start, 0.49f, 0.55f);
        Assert.InRange(times[1] - times[0], 0.19f, 0.23f);
        Assert.InRange(times[2] - times[1], 0.19f, 0.23f);
    }

    [Fact]
    public void GrenadePreviewEasesToFaceWorldLeft()
    {
        GrenadeLook grenade = Make<GrenadeLook>();
        // A yaw of 90° points forward along +x, which is 180° from world left (−x), so the angle
        // can only shrink as the grenade turns.
        grenade.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        Frames(10);
        // After 10 frames the angle is expected between 100° and 179°: turning but not there yet,
        // which shows an ease rather than a snap. After 300 more frames it must be within 1°.
        float early = Vector3.Angle(grenade.transform.forward, Vector3.left);
        Frames(300);

        Assert.InRange(early, 100f, 179f);
        Assert.True(Vector3.Angle(grenade.transform.forward, Vector3.left) < 1f);
    }

    [Fact]
    public void AddObjectEffectSpawnsItsObjectOnTheTargetsRoot()
    {
        GameObject player = new GameObject("Player");
        player.transform.position = new Vector3(5f, 0f, 2f);
        // The hip sits 1 m above the player root, at (5, 1, 2).
        GameObject hip = Child("Hip", player.transform, new Vector3(0f, 1f, 0f));
        PlayerEffectAddObject effect = Make<PlayerEffectAddObject>("Fire Effect");
        effect.objectToAdd = new GameObject("Flames");

        // The effect is handed the hip, but the flames are expected as a child of the root Player
        // at the root's own position (5, 0, 2), not at the hip.
        effect.DoEffect(hip.transform, 1f);

        Transform flames = player.transform.Find("Flames(Clone)");
        Assert.NotNull(flames);
        Assert.Equal(new Vector3(5f, 0f, 2f), flames.position);
    }

    [Fact]
    public void LugerPartFollowsTheRootRotationScaledByTheMultiplier()
    {
        GameObject root = new GameObject("Slide Root");
        // With the multiplier left as the component holds it, a root pitch of 10° is expected to
        // give the toggle link a local pitch of 20° after one frame, to three decimals.
        root.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
        LugerRotationFix toggle = Make<LugerRotationFix>("Toggle Link");
        toggle.root = root.transform;

        Frames(1);

        Assert.Equal(20f, toggle.transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void PositionSpringBouncesOffAHardTargetWithItsSound()
    {
        GameObject door = new GameObject("Door");
        // The slam sound sits on a child of the door, and its event path is what the recorded
        // one-shots are searched for.
        OneShotSFX slam = Child("Slam", door.transform, Vector3.zero).AddComponent<OneShotSFX>();
        slam.effect = "event:/UI/DoorSlam";
        PhysicsLerpToLocalPosition spring = door.AddComponent<PhysicsLerpToLocalPosition>();
        spring.targetPosition = new Vector3(0f, 1f, 0f);
        // With hardTarget set, the door must end exactly on (0, 1, 0) and play the slam. The panel
        // without it only has to settle within 0.05 of (2, 0, 0).
        spring.hardTarget = true;
        spring.hitTargetSound = slam;
        PhysicsLerpToLocalPosition soft = Make<PhysicsLerpToLocalPosition>("Panel");
        soft.targetPosition = new Vector3(2f, 0f, 0f);

        Frames(100);

        Assert.Equal(new Vector3(0f, 1f, 0f), door.transform.localPosition);
        Assert.Contains("event:/UI/DoorSlam", RuntimeManager.PlayedOneShots.Select(o => o.Path));
        Assert.True(Vector3.Distance(soft.transform.localPosition, new Vector3(2f, 0f, 0f)) < 0.05f);
    }

    [Fact]
    public void ScaleSpringBouncesOffAHardTargetAndPlaysItsSoundOnce()
    {
        // Created with a RectTransform so the spring drives sizeDelta, which is what the target
        // (200, 100) is compared with.
        GameObject panel = new GameObject("Panel", typeof(RectTransform));
        OneShotSFX hit = Child("Hit", panel.transform, Vector3.zero).AddComponent<OneShotSFX>();
        hit.effect = "event:/UI/PanelHit";
        PhysicsLerpToLocalScale spring = panel.AddComponent<PhysicsLerpToLocalScale>();
        spring.targetScale = new Vector2(200f, 100f);
        spring.hardTarget = true;
        spring.hitTargetSound = hit;

        Frames(100);

        Assert.Equal(new Vector2(200f, 100f), ((RectTransform)panel.transform).sizeDelta);
        // The recorded list must hold exactly one entry, so a spring that reaches the hard target
        // more than once still plays its sound only once.
        Assert.Equal(new[] { "event:/UI/PanelHit" }, RuntimeManager.PlayedOneShots.Select(o => o.Path));
    }

    [Fact]
    public void EyesBlinkUntilDeathThenStayDead()
    {
        EyeObjects eyes = Make<EyeObjects>("Eyes");
        GameObject open = new GameObject("Open");
        GameObject closed = new GameObject("Closed");
        GameObject dead = new GameObject("Dead");
        // The dead eyes start hidden and have to be shown by Die.
        dead.SetActive(false);
        eyes.disableOnDeath = new[] { open };
        eyes.blinkObjects = new[] { closed };
        eyes.enableOnDeath = new[] { dead };

        // Blink(false) is expected to hide the open eyes and show the closed ones.
        eyes.Blink(false);
        Assert.False(open.activeSelf);
        Assert.True(closed.activeSelf);

        // After Die, Blink(true) is expected to leave the blink objects hidden and reopen nothing,
        // so only the dead eyes show.
        eyes.Die();
        eyes.Blink(true);

        Assert.False(open.activeSelf);
        Assert.False(closed.activeSelf);
        Assert.True(dead.activeSelf);
    }

    [Fact]
    public void LocalOnlyObjectsStayWhileEitherControlIsHeld()
    {
        GameObject player = new GameObject("Player");
        // The player is made inactive before HasControl is added, so the component's Awake and
        // OnEnable wait until SetActive(true), after objectsToRemove and hasControl are set.
        // Started without control, the HUD is hidden.
        player.SetActive(false);
        HasControl control = player.AddComponent<HasControl>();
        GameObject hud = new GameObject("First Person Arms");
        control.objectsToRemove = new[] { hud };
        control.hasControl = false;
        player.SetActive(true);
        Assert.False(hud.activeSelf);

        // The HUD is expected on while either visual control or control is held. It is on with
        // visual control alone, stays on when control is dropped, and goes off only when both are
        // off.
        control.ChangeVisualControl(true);
        Assert.True(hud.activeSelf);
        control.ChangeControl(false);
        Assert.True(hud.activeSelf);
        control.ChangeVisualControl(false);
        Assert.False(hud.activeSelf);
        // Regaining control is expected to restore visual control as well.
        control.ChangeControl(true);
        Assert.True(control.hasVisualControl);
        Assert.True(hud.activeSelf);
    }

    [Fact]
    public void HeadImpactValueComesOnlyFromOtherBodiesAndDecays()
    {
        GameObject player = new GameObject("Player");
        GameObject head = Child("Head", player.transform, new Vector3(0f, 1.5f, 0f));
        // The head is kinematic, so it stays at y 1.5 while the other bodies fall onto it.
        head.AddComponent<SphereCollider>().radius = 0.2f;
        head.AddComponent<Rigidbody>().isKinematic = true;
        HeadCollisionHandler handler = head.AddComponent<HeadCollisionHandler>();
        // The hand belongs to the same player and falls 1 m onto the head; over the first 40
        // frames it must leave collisionValue at 0.
        GameObject hand = Child("Hand", player.transform, new Vector3(0f, 2.5f, 0f));
        hand.AddComponent<SphereCollider>().radius = 0.1f;
        hand.AddComponent<Rigidbody>();

        Frames(40);
        Assert.Equal(0f, handler.collisionValue);

        // The rock glances off the side of the head and falls on.
        GameObject rock = new GameObject("Rock");
        // The rock is 0.25 m off the head's centre line. Its 0.1 m radius plus the head's 0.2 m
        // gives 0.3, so it clips the side of the head.
        rock.transform.position = new Vector3(0.25f, 3f, 0f);
        rock.AddComponent<SphereCollider>().radius = 0.1f;
        rock.AddComponent<Rigidbody>();
        Frames(30);
        float hit = handler.collisionValue;
        Frames(150);

        // The hit must register above 0.5 and then decay below 1% of that within 150 frames.
        Assert.True(hit > 0.5f);
        Assert.True(handler.collisionValue < hit * 0.01f);
    }

    [Fact]
    public void HolsteredItemLeavesItsParentAndFollowsTheHolsterPoint()
    {
        GameObject torso = new GameObject("Torso");
        // The torso is kinematic, so setting its transform moves it directly.
        torso.AddComponent<Rigidbody>().isKinematic = true;
        GameObject item = Child("Rifle", torso.transform, new Vector3(0.3f, 0f, -0.2f));
        item.AddComponent<BoxCollider>();
        // The rifle starts as a child of the torso at local (0.3, 0, −0.2); the loose item has no
        // parent at all.
        item.AddComponent<HolsterWobble>();
        GameObject loose = Make<HolsterWobble>("Loose Item").gameObject;

        Frames(1);
        torso.transform.position = new Vector3(10f, 1f, 0f);
        torso.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // The torso moves to (10, 1, 0) and turns 90°. One frame later the item is expected
        // parentless on layer 28, but at the same torso-relative point and heading.
        Frames(1);

        Assert.Null(item.transform.parent);
        Assert.Equal(28, item.layer);
        Assert.True(Vector3.Distance(torso.transform.TransformPoint(new Vector3(0.3f, 0f, -0.2f)), item.transform.position) < 0.001f);
        Assert.True(Vector3.Angle(torso.transform.forward, item.transform.forward) < 0.01f);
        // Unity's overloaded == reports a destroyed object as null, so this shows the item that
        // started without a parent was destroyed.
        Assert.True(loose == null);
    }

    [Fact]
    public void MaterialSwapperSetsTheMaterialOnEachAssignedRenderer()
    {
        PlayerMaterialSwapper swapper = Make<PlayerMaterialSwapper>("Player");
        SkinnedMeshRenderer normal = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
        // The renderer field is private, so it is set by reflection. The other renderer fields
        // stay unset, and SetMaterial is expected to complete with them that way.
        SetField(swapper, "m_normalRenderer", normal);
        // A material with a null shader is enough, since only the instance is compared.
        Material ghost = new Material((Shader)null);

        swapper.SetMaterial(ghost);

        Assert.Same(ghost, normal.sharedMaterial);
    }

    [Fact]
    public void ServerCameraPansFasterWhenZoomedOutAndZoomsWithOAndL()
    {
        Camera camera = Make<Camera>("Server Camera");
        camera.orthographicSize = 100f;
        ServerCameraMovement movement = camera.gameObject.AddComponent<ServerCameraMovement>();
        // One frame lets the movement script start at orthographic size 100 before any key is
        // held.
        Frames(1);

        // Expected panning: W for 50 frames moves 10 along z, and D with LeftShift held for 50
        // frames moves 20 along x, twice the plain distance.
        Input.SetKey(KeyCode.W, true);
        Frames(50);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.D, true);
        Frames(50);
        Input.SetKey(KeyCode.D, false);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(10f, camera.transform.position.z, 2);
        Assert.Equal(20f, camera.transform.position.x, 2);

        // Holding O for two frames and releasing is expected to zoom in once, from size 100 to 80,
        // with Zoom reading 8.
        Input.SetKey(KeyCode.O, true);
        Frames(2);
        Input.SetKey(KeyCode.O, false);
        Frames(1);
        Assert.Equal(80f, camera.orthographicSize);
        Assert.Equal(8f, movement.Zoom);

        // At size 80 the same 50 frames of W move 6.4 instead of 10, taking z from 10 to 16.4; 6.4
        // / 10 = 0.64 = (80 / 100)².
        Input.SetKey(KeyCode.W, true);
        Frames(50);
        Input.SetKey(KeyCode.W, false);
        Assert.Equal(16.4f, camera.transform.position.z, 2);
    }

    [Fact]
    public void CameraWobbleFallsOffWithDistanceAndSpringsBack()
    {
        GameObject rig = new GameObject("Player");
        WobbleShake wobble = Child("Wobble", rig.transform, Vector3.zero).AddComponent<WobbleShake>();
        // This wobble has a camera under it; the second WobbleShake has none anywhere below it.
        wobble.movementMultiplier = 0.05f;
        Child("Main Camera", wobble.transform, Vector3.zero).AddComponent<Camera>();
        WobbleShake blind = Make<WobbleShake>("No Camera");
        Frames(1);

        // A shake 10 units away is expected to set velocity.x to −17.5/27.5, about −0.636, which
        // is −(1 − 10/27.5). It is also expected to take friction 0.4 from the call.
        wobble.AddShake(new Vector3(0f, 1f, 0f), 0.4f, new Vector3(0f, 0f, 10f));
        Assert.Equal(-17.5f / 27.5f, wobble.velocity.x, 4);
        Assert.Equal(0.4f, wobble.friction);
        // A shake 100 units away, beyond 27.5, is expected to change nothing: velocity.y stays 0
        // and friction stays 0.4 rather than 0.85.
        wobble.AddShake(new Vector3(1f, 0f, 0f), 0.85f, new Vector3(0f, 0f, 100f));
        Assert.Equal(0f, wobble.velocity.y);
        Assert.Equal(0.4f, wobble.friction);
        // At distance zero the shake keeps its full strength, so an x direction of 1 becomes a
        // velocity.y of 1.
        wobble.AddShake(new Vector3(1f, 0f, 0f), 0.9f, Vector3.zero);
        Assert.Equal(1f, wobble.velocity.y);
        // Without a camera the shake is expected to leave velocity at zero.
        blind.AddShake(Vector3.one, 0.5f, Vector3.zero);
        Assert.Equal(Vector3.zero, blind.velocity);

        // Two frames are expected to turn the wobble more than 0.5° off world forward; after 300
        // more it must be back within 0.5°.
        Frames(2);
        Assert.True(Vector3.Angle(wobble.transform.forward, Vector3.forward) > 0.5f);
        Frames(300);
        Assert.True(Vector3.Angle(wobble.transform.forward, Vector3.forward) < 0.5f);
    }
}
