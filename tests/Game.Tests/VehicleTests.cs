/*
 * Builds cars, players and a dropper chain in code, then steps frames and checks seats, driving,
 * hovering, damage, network easing and car records. MakePlayer and MakeCar assemble minimal
 * hierarchies between Engine.BeginBuild and Engine.EndBuild. Ground adds map settings and a wide
 * floor on GroundLayer, which hover raycasters also use as their mask. Sound checks count FMOD
 * one-shots recorded by RuntimeManager: MakeCar sets every public string field of
 * VehicleSoundHandler to "event:/Vehicles/" plus the field's name, and Played searches for that
 * same path. The networked seat test enters a match through NetworkTests and feeds server events
 * through ServerSends and SeatAccepted.
 */
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class VehicleTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so clearing the one-shot record here makes every
    /// Played count start from zero for that test.
    /// </summary>
    public VehicleTests()
    {
        RuntimeManager.PlayedOneShots.Clear();
    }

    /// <summary>A player in its plainest prefab form: the parts that seats and Player.Initialize find.</summary>
    private static Player MakePlayer(Vector3 position, bool local = true)
    {
        // An empty EquipableDatabase is registered under this resource name before the player's
        // build begins.
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        Engine.BeginBuild();
        new GameObject("Input").AddComponent<HaxInput>();
        GameObject root = new GameObject("Player");
        root.transform.position = position;
        // The SinkingSeat test passes local false, so a remote player is placed in the seat
        // through NetworkForceSit rather than through input.
        root.AddComponent<HasControl>().hasControl = local;
        // Hip and both hands get rigidbodies with gravity off, so they do not drop in the frames
        // before a test acts.
        Child("Hip", root.transform, Vector3.up).AddComponent<Hip>().gameObject.AddComponent<Rigidbody>().useGravity = false;
        Child("Head", root.transform, Vector3.up * 2f).AddComponent<Head>();
        Child("TabsUnit", root.transform, Vector3.zero);
        GameObject camera = Child("Camera", root.transform, Vector3.up * 2f);
        camera.AddComponent<Camera>();
        camera.AddComponent<StudioListener>();
        camera.AddComponent<PlayerCamera>();
        Child("CharacterCamera", root.transform, Vector3.zero).AddComponent<Camera>().gameObject.AddComponent<UICharacterCamera>();
        Child("RightHand", root.transform, Vector3.zero).AddComponent<HandRight>().gameObject.AddComponent<Rigidbody>().useGravity = false;
        Child("LeftHand", root.transform, Vector3.zero).AddComponent<HandLeft>().gameObject.AddComponent<Rigidbody>().useGravity = false;
        Child("HoldingBase", root.transform, Vector3.zero).AddComponent<HoldingBaseTransform>();
        Child("GrabbingBase", root.transform, Vector3.zero).AddComponent<GrabbingBaseTransform>();
        Child("RotationTarget", root.transform, Vector3.zero).AddComponent<RotationTarget>();
        Child("Yaw", root.transform, Vector3.zero).AddComponent<TABG.RotateByMouseInput>();
        Child("Pitch", root.transform, Vector3.zero).AddComponent<TABG.MouseYLook>();
        root.AddComponent<RigidbodyHolder>();
        root.AddComponent<RagdollHandler>();
        root.AddComponent<Sitting>();
        root.AddComponent<WeaponHandler>();
        root.AddComponent<Holding>();
        root.AddComponent<PlayerDeath>();
        Player player = root.AddComponent<Player>();
        // The private inventory prefab field is set by reflection to a bare GameObject.
        SetField(player, "m_inventoryPrefab", new GameObject("Inventory"));
        root.AddComponent<InteractionHandler>();
        Engine.EndBuild();
        return player;
    }

    /// <summary>A car prefab: input, sounds and Car on the root; the body with its wheels (ground
    /// contact, or hover rays), a driver seat with its exit, front exit and door.</summary>
    private static Car MakeCar(Vector3 position, bool hover = false)
    {
        Engine.BeginBuild();
        GameObject root = new GameObject("Car");
        root.transform.position = position;
        GenericInputHandler input = root.AddComponent<GenericInputHandler>();
        VehicleSoundHandler sound = root.AddComponent<VehicleSoundHandler>();
        // GetFields returns only public fields, and only those of type string are rewritten. A
        // field named honk becomes "event:/Vehicles/honk", which is the path that Played("honk")
        // counts.
        foreach (FieldInfo field in typeof(VehicleSoundHandler).GetFields().Where(f => f.FieldType == typeof(string)))
        {
            field.SetValue(sound, "event:/Vehicles/" + field.Name);
        }
        GameObject body = Child("Body", root.transform, Vector3.up);
        Rigidbody rig = body.AddComponent<Rigidbody>();
        // Only hover cars fall under gravity. A wheeled car's body keeps its velocity when it is
        // lifted clear of the ground, and the throttle test relies on this when it compares
        // velocities.
        rig.useGravity = hover;
        rig.mass = 1000f;
        body.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
        Car car = root.AddComponent<Car>();
        car.mainRig = rig;
        // The body sits 1 unit above the root. Wheel centres at y -0.55 are therefore 0.45 above
        // the root, and with radius 0.5 their bottoms reach -0.05, just inside a ground whose top
        // is at 0.
        foreach (Vector3 corner in new[] { new Vector3(-1f, -0.55f, 1.5f), new Vector3(1f, -0.55f, 1.5f), new Vector3(-1f, -0.55f, -1.5f), new Vector3(1f, -0.55f, -1.5f) })
        {
            GameObject wheel = Child("Wheel", body.transform, corner);
            wheel.AddComponent<Wheel>().tire = Child("Tire", wheel.transform, Vector3.zero);
            // Hover wheels get a raycaster instead of a collider. The mask 1 << 11 selects only
            // GroundLayer. The curve falls linearly from 1 at distance 0 to 0 at distance 3.
            // Wheels with positive x are marked as right wheels.
            if (hover)
            {
                HoverRaycaster ray = wheel.AddComponent<HoverRaycaster>();
                ray.hoverMask = 1 << GroundLayer;
                ray.hoverCurve = AnimationCurve.Linear(0f, 1f, 3f, 0f);
                ray.hoverForce = 10f;
                ray.hoverDrag = 2f;
                ray.rightWheel = corner.x > 0f;
                // The continue skips the sphere collider and contact checker, so a hover car has
                // no wheel colliders.
                continue;
            }
            wheel.AddComponent<SphereCollider>().radius = 0.5f;
            wheel.AddComponent<WheelCollisionChecker>();
        }
        // The seat is on the body's left side, at (-0.5, 0.5, 0) relative to the body.
        GameObject seatObject = Child("DriverSeat", body.transform, new Vector3(-0.5f, 0.5f, 0f));
        seatObject.AddComponent<BoxCollider>();
        Seat seat = seatObject.AddComponent<Seat>();
        seat.inputHandler = input;
        seat.inheritVelocityFromRig = rig;
        // The exit is 3 units to the seat's left and the front exit is 4 units ahead of it.
        // Leaving and ejection place the hip near these points.
        Child("Exit", seatObject.transform, new Vector3(-3f, 0f, 0f)).AddComponent<SeatExit>();
        Child("FrontExit", seatObject.transform, new Vector3(0f, 0f, 4f)).AddComponent<FrontExit>();
        // The door is a child of the body, not of the seat.
        seat.door = Child("Door", body.transform, new Vector3(-1f, 0.5f, 0f)).AddComponent<CarDoor>();
        Engine.EndBuild();
        return car;
    }

    /// <summary>
    /// Shared by Ground's collider layer and MakeCar's hover mask; the two must stay equal.
    /// </summary>
    private const int GroundLayer = 11;

    private static void Ground()
    {
        Engine.BeginBuild();
        // MapSettings is built in its own block with waterHeight 0. The sinking test moves the
        // seat below that height.
        Make<MapSettings>().waterHeight = 0f;
        Engine.EndBuild();
        // A 1000 by 1 by 1000 box centred at y -0.5 puts its top face at y 0, level with a car
        // root placed at the origin.
        BoxCollider ground = Make<BoxCollider>("Ground");
        ground.size = new Vector3(1000f, 1f, 1000f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        ground.gameObject.layer = GroundLayer;
    }

    private static int Played(string name)
    {
        // Matches the paths that MakeCar writes into the sound handler's string fields.
        return RuntimeManager.PlayedOneShots.Count(o => o.Path == "event:/Vehicles/" + name);
    }

    private static EventInstance Loop(Car car, string field)
    {
        // Reads the handler's private EventInstance field by name, such as "sfx" or
        // "skidLoopInstance".
        return GetField<EventInstance>(car.GetComponent<VehicleSoundHandler>(), field);
    }

    private static bool Playing(EventInstance instance)
    {
        PLAYBACK_STATE state;
        instance.getPlaybackState(out state);
        // The state is read first. Playing counts only when the instance is also valid and that
        // state is PLAYING.
        return instance.isValid() && state == PLAYBACK_STATE.PLAYING;
    }

    /// <summary>The server seats the local player in car 7's driver seat, or lets them out of it.</summary>
    private static void SeatAccepted(SeatAction action)
    {
        // The payload carries the local player's index, 7, 0 and the action byte. GetIn also adds
        // the car rig's position and a final byte 7.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.SEAT_ACCEPTED, w =>
        {
            w.Write(Landfall.Network.PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write(7);
            w.Write(0);
            w.Write((byte)action);
            if (action == SeatAction.GetIn)
            {
                // Single on "Car(Clone)" picks the instance spawned from the database prefab and
                // leaves out the prefab that MakeCar built, which is named "Car".
                NetworkTests.WriteV3(w, Object.FindObjectsOfType<Car>().Single(c => c.name == "Car(Clone)").mainRig.position);
                w.Write((byte)7);
            }
        });
    }

    [Fact]
    public void PlayerEntersRidesAndLeavesASeat()
    {
        // The gun is built first so that the loot pack later in the test arms the player; the
        // layer of the held weapon is checked while seated.
        WeaponTests.GunPrefab(1, WeaponTests.Bullet());
        NetworkTests.EnterMatchAnswering(new Vector3(0f, 151f, 0f), () =>
        {
            // Runs before the match loads. The car database gets a prefab parked at (500, 0, 500),
            // and the loot database is filled and initialised.
            SetField(CarDatabase.Instance, "m_Cars", new System.Collections.Generic.List<GameObject> { MakeCar(new Vector3(500f, 0f, 500f)).gameObject });
            SetField(LootDatabase.Instance, "m_items", WeaponTests.s_loot);
            LootDatabase.Instance.Init();
        }, w => { w.Write(1); w.Write(0); w.Write(7); w.Write(1); w.Write(0); w.Write((byte)0); });
        // A 200 by 1 by 200 box centred at y 149.5 on the Map layer has its top at 150, just under
        // the spawn height of 151.
        BoxCollider ground = Make<BoxCollider>("Ground");
        ground.gameObject.layer = LayerMask.NameToLayer("Map");
        ground.size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, 149.5f, 0f);
        Program.Execute("wait 20");
        // The chunk entry places car 7 at (2.5, 150.55, 0). The Single lookup below then expects
        // exactly one spawned instance.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.CHUNK_ENTRY, w =>
        {
            w.Write(new byte[] { Landfall.Network.PhotonServerHandler.instance.LocalPlayer.PlayerIndex, 0, 0, 0, 1, 0 });
            w.Write(7);
            w.Write(100f);
            NetworkTests.WriteV3(w, new Vector3(2.5f, 150.55f, 0f));
            w.Write(new byte[] { 7, byte.MaxValue });
        });
        Car car = Object.FindObjectsOfType<Car>().Single(c => c.name == "Car(Clone)");
        Seat seat = car.GetComponentInChildren<Seat>();
        Player player = Player.localPlayer;
        WeaponTests.LootPack((1, 1));
        // Turns the view toward the car, waits, then taps E for one frame to ask for the seat.
        PlayerTests.Run("mouse 900 -206", "wait 30", "key E down", "wait 1", "key E up", "wait 1");

        // The seat request is a 10-byte record whose last byte is the action; the GetOut check
        // below reads the same index 9.
        Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 0, 0, 0, 0, (byte)SeatAction.GetIn }, WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestSeat, 17));
        // Occupant, control and the start and enter sounds are checked only after the server's
        // acceptance is delivered.
        SeatAccepted(SeatAction.GetIn);
        Assert.Same(player.transform, seat.occupant);
        Assert.True(car.input.hasControl);
        Assert.Equal(1, Played("startSound"));
        Assert.Equal(1, Played("enter"));
        PlayerTests.Run("key W down", "wait 50");

        Assert.Equal(21, player.m_weaponHandler.rightWeapon.gameObject.layer);
        // After 50 frames of throttle the car has passed z 5, and x has stayed within 0.1 of the
        // 2.5 it spawned at.
        Assert.True(car.mainRig.position.z > 5f && Mathf.Abs(car.mainRig.position.x - 2.5f) < 0.1f);
        Assert.True(Vector3.Distance(player.Hip.transform.position, seat.transform.position) < 0.5f);
        float speed;
        Loop(car, "sfx").getParameterByName("Speed", out speed);
        Assert.True(Playing(Loop(car, "sfx")) && speed > 0f);

        // W is released before E is tapped, so the request to leave is sent while no throttle is
        // held.
        PlayerTests.Run("key W up", "key E down", "wait 1", "key E up", "wait 1");
        Assert.Equal(SeatAction.GetOut, (SeatAction)WeaponTests.Sent((byte)TABGPhoton.Common.TABG_SubOpCodes.RequestSeat, 17)[9]);
        SeatAccepted(SeatAction.GetOut);
        // The hip is checked right after the acceptance, before the 20-frame wait, so the
        // placement at the exit is immediate.
        Assert.True(Vector3.Distance(player.Hip.transform.position, seat.exit.transform.position) < 1f);
        Program.Execute("wait 20");

        Assert.False(player.m_sitting.isSeated);
        Assert.Null(seat.occupant);
        Assert.False(car.input.hasControl);
        Assert.Equal(Vector3.zero, car.input.inputDirection);
        Assert.Equal(1, Played("exit"));
        Assert.False(Playing(Loop(car, "sfx")));
        // After the exit the door's local rotation is more than 30 degrees from closed.
        Assert.True(Quaternion.Angle(Quaternion.identity, seat.door.transform.localRotation) > 30f);
        // This test entered a match, so the run is left before the test ends.
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void DriverThrottleAndSteeringMoveTheCarWhileItsWheelsTouchTheGround()
    {
        Ground();
        Car car = MakeCar(Vector3.zero);
        Transform body = car.mainRig.transform;
        // The visual wheel sits at the front-right corner. Its Spin child should turn with speed,
        // and the wheel itself with steering.
        WheelVisualizer visual = Child("WheelVisual", body, new Vector3(1f, -0.5f, 1.5f)).AddComponent<WheelVisualizer>();
        Transform spin = Child("Spin", visual.transform, Vector3.zero).transform;
        visual.spinAmount = 50f;
        Rotor rotor = Child("Rotor", body, Vector3.up).AddComponent<Rotor>();
        rotor.rot = new Vector3(0f, 5f, 0f);
        Child("Pedals", body, Vector3.zero).AddComponent<Pedals>().speed = 1000f;
        // Control is set directly, with no seat or driver, so the key states below drive the car.
        car.input.hasControl = true;
        Frames(2);

        Input.SetKey(KeyCode.W, true);
        Frames(25);
        // After 25 frames of W the velocity along the body's forward axis exceeds 3.
        Assert.True(Vector3.Dot(car.mainRig.velocity, body.forward) > 3f);
        Assert.NotEqual(Quaternion.identity, rotor.transform.localRotation);
        Assert.NotEqual(Quaternion.identity, spin.localRotation);
        Assert.True(Played("pedal") >= 2);

        // Steering right while Space is held turns the body between 5 and 90 degrees of yaw. It
        // also starts the skid loop at a volume strictly between 0 and 1, while H sounds the horn
        // once.
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.Space, true);
        Press(KeyCode.H, 25);
        Assert.InRange(body.eulerAngles.y, 5f, 90f);
        Assert.InRange(visual.transform.localEulerAngles.y, 5f, 20f);
        Assert.Equal(1, Played("honk"));
        float volume;
        Loop(car, "skidLoopInstance").getVolume(out volume);
        Assert.True(Playing(Loop(car, "skidLoopInstance")) && volume > 0f && volume < 1f);

        Input.SetKey(KeyCode.D, false);
        Input.SetKey(KeyCode.Space, false);
        // The body is lifted 5 units. After 10 frames to clear the ground, the velocity is sampled
        // and then compared 25 frames later. With no gravity and a ground multiplier of 0, the
        // test expects it to stay within 0.01.
        body.position += Vector3.up * 5f;
        Frames(10);
        Vector3 velocity = car.mainRig.velocity;
        Frames(25);
        Assert.Equal(0f, car.groundMultiplier);
        Assert.True((car.mainRig.velocity - velocity).magnitude < 0.01f);
        Assert.False(Playing(Loop(car, "skidLoopInstance")));
    }

    [Fact]
    public void HoverCarFloatsOverTheGroundAndRightsItselfFromATilt()
    {
        Ground();
        Car car = MakeCar(Vector3.zero, hover: true);
        Transform body = car.mainRig.transform;
        // A 30-degree roll about z. KeepUpUsingDot with force 20 has 150 frames to bring the body
        // within 20 degrees of upright.
        body.rotation = Quaternion.Euler(0f, 0f, 30f);
        car.mainRig.gameObject.AddComponent<KeepUpUsingDot>().force = 20f;

        Frames(150);

        // The body must settle between 2 and 4 units up, around the 3-unit range where the hover
        // curve reaches 0.
        Assert.InRange(body.position.y, 2f, 4f);
        Assert.InRange(Vector3.Angle(body.up, Vector3.up), 0f, 20f);
        Assert.Equal(1f, car.groundMultiplier);
    }

    [Fact]
    public void WreckExplodesOnceOnItsFirstHardHitAfterDeath()
    {
        Car car = MakeCar(Vector3.zero);
        Damagable damagable = car.mainRig.gameObject.AddComponent<Damagable>();
        CarPostDeathExplosion explosion = car.mainRig.gameObject.AddComponent<CarPostDeathExplosion>();
        VehicleSoundHandler sound = car.GetComponent<VehicleSoundHandler>();
        Wheel wheel = car.GetComponentInChildren<Wheel>();
        damagable.outOfLiveEvent.AddListener(sound.CarDie);
        damagable.outOfLiveEvent.AddListener(wheel.KillWheel);
        explosion.collisionEvent.AddListener(sound.Explode);
        // Walls at z 5 and -5 bracket the car, so it can be driven into one and then the other.
        foreach (float z in new[] { 5f, -5f })
        {
            BoxCollider wall = Make<BoxCollider>("Wall");
            wall.transform.position = new Vector3(0f, 1f, z);
        }
        Frames(1);
        car.mainRig.velocity = new Vector3(0f, 0f, 10f);

        Frames(30);
        // A first hit of 60 leaves the car alive with no explosion. The second hit kills it, and
        // the two wall hits after death must explode it only once.
        damagable.TakeDamage(Vector3.forward * 60f, Vector3.zero);
        Assert.False(damagable.dead);
        Assert.Equal(0, Played("explode"));

        damagable.TakeDamage(Vector3.forward * 60f, Vector3.zero);
        // Back into the wall behind, then forward into the first again.
        car.mainRig.velocity = new Vector3(0f, 0f, -10f);
        Frames(60);
        car.mainRig.velocity = new Vector3(0f, 0f, 10f);
        Frames(60);

        Assert.True(damagable.dead);
        Assert.Equal(1, Played("explode"));
        // The killed wheel is disabled and inactive. Its collider shrinks from 0.5 to 0.125 and
        // its tire is hidden.
        Assert.False(wheel.enabled || wheel.isActive);
        Assert.Equal(0.125f, wheel.collider.radius);
        Assert.False(wheel.tire.activeSelf);
    }

    [Fact]
    public void CollisionsPlayImpactsAndOnlyAHugeImpulseWithADriverPlaysTheCrash()
    {
        Ground();
        Car car = MakeCar(Vector3.zero);
        TakeCollisionDamage damage = car.mainRig.gameObject.AddComponent<TakeCollisionDamage>();
        int crashes = 0;
        damage.collisionEvent.AddListener(() => crashes++);
        Seat seat = car.GetComponentInChildren<Seat>();
        // The driver is a bare HasControl object seated directly with Sit.
        GameObject driver = Make<HasControl>("Driver").gameObject;
        foreach (float z in new[] { 10f, 20f })
        {
            Make<BoxCollider>("Wall").transform.position = new Vector3(0f, 1f, z);
        }
        Frames(1);
        seat.Sit(driver.transform, driver);
        // At 60 units a second the car hits the wall at z 10 within 10 frames, which plays impacts
        // and one crash.
        car.mainRig.velocity = new Vector3(0f, 0f, 60f);

        Frames(10);
        int impacts = Played("impactEvent");
        Assert.True(impacts > 0);
        Assert.Equal(1, Played("crash"));

        // Past the first wall, a slow drive into the second.
        car.mainRig.position = new Vector3(0f, 1f, 14f);
        // z 14 is past the first wall, whose box spans 9.5 to 10.5. At 5 units a second into the
        // wall at 20 there are more impacts but no second crash.
        car.mainRig.velocity = new Vector3(0f, 0f, 5f);
        Frames(80);
        Assert.True(Played("impactEvent") > impacts);
        Assert.Equal(1, Played("crash"));
        Assert.Equal(1, crashes);
    }

    [Fact]
    public void SinkingSeatEjectsItsOccupantThroughTheFront()
    {
        Ground();
        Car car = MakeCar(Vector3.zero);
        Seat seat = car.GetComponentInChildren<Seat>();
        Player player = MakePlayer(new Vector3(-0.5f, -0.5f, -2f), local: false);
        Frames(2);
        player.m_sitting.NetworkForceSit(seat, SeatAction.GetIn);
        Frames(1);
        Assert.Same(player.transform, seat.occupant);

        // The seat moves from y 1.5 to -1.5, below the waterHeight of 0 that Ground sets.
        car.mainRig.transform.position += Vector3.down * 3f;
        Frames(1);

        Assert.False(player.m_sitting.isSeated);
        Assert.Null(seat.occupant);
        Assert.Equal(1, Played("eject"));
        // One frame after the ejection, the ragdoll's time to fall lies between 1.9 and 2.
        Assert.InRange(player.GetComponent<RagdollHandler>().timeToFall, 1.9f, 2f);
        Assert.True(Vector3.Distance(player.Hip.transform.position, seat.frontExit.transform.position) < 0.5f);
    }

    [Fact]
    public void OtherClientsCarEasesToTheReceivedPoseAndPlaysTheDriversHornAndSkid()
    {
        // Resetting the flag in finally keeps a network match from carrying into later tests when
        // an assertion fails.
        Landfall.Network.PhotonServerConnector.SetNetworkMatch(true);
        try
        {
            Ground();
            Car car = MakeCar(Vector3.zero);
            Frames(1);
            // In a network match a car not driven locally is kinematic after its first frame.
            Assert.True(car.mainRig.isKinematic);

            Quaternion turned = Quaternion.Euler(0f, 90f, 0f);
            // One update carries a target pose, an input direction and both the drift and horn
            // flags. Over 40 frames the car must come within 0.5 units and 5 degrees of that pose.
            car.NetworkUpdate(new Vector3(10f, 1f, 0f), turned, new Vector3(0.5f, 0f, 1f), CarDrivingState.TokyoDrift | CarDrivingState.Honking);
            Frames(40);

            Assert.True(Vector3.Distance(new Vector3(10f, 1f, 0f), car.mainRig.position) < 0.5f);
            Assert.True(Quaternion.Angle(turned, car.mainRig.rotation) < 5f);
            Assert.Equal(new Vector3(0.5f, 0f, 1f), car.input.inputDirection);
            Assert.Equal(1, Played("honk"));
            Assert.True(Playing(Loop(car, "skidLoopInstance")));

            // Once LocalDrive is called, the next update's pose and input are not applied: x stays
            // above 9 and the earlier input direction is kept.
            car.LocalDrive();
            car.NetworkUpdate(new Vector3(-10f, 1f, 0f), Quaternion.identity, Vector3.zero, CarDrivingState.None);
            Frames(10);

            Assert.False(car.mainRig.isKinematic);
            Assert.True(car.mainRig.position.x > 9f);
            Assert.Equal(new Vector3(0.5f, 0f, 1f), car.input.inputDirection);
        }
        finally
        {
            Landfall.Network.PhotonServerConnector.SetNetworkMatch(false);
        }
    }

    [Fact]
    public void CarRecordBindsItsPartsAndSeatsByNameAndAppliesServerDamage()
    {
        Car car = MakeCar(Vector3.zero);
        Damagable engine = Child("Engine", car.mainRig.transform, Vector3.zero).AddComponent<Damagable>();
        Seat seat = car.GetComponentInChildren<Seat>();
        seat.SetNetworkIndex(7);
        int destroyed = 0;
        engine.outOfLiveEvent.AddListener(() => destroyed++);
        // The record gets the seat, whose network index was set to 7. Engine and Wheel share part
        // index 2, and index 4 names a part the car lacks.
        Landfall.Network.TABGCarClient record = new Landfall.Network.TABGCarClient(null, new[] { seat }, 3, 1, null);
        record.InitPart(2, 80f, "Engine");
        record.InitPart(2, 10f, "Wheel");
        record.InitPart(4, 50f, "Missing");
        Frames(1);

        // UpdateVisualCar binds parts by name. TakeDamage(2, 30) leaves the engine at 30, not 80
        // minus 30. Index 9 has no part and must not throw.
        record.UpdateVisualCar(car);
        record.TakeDamage(2, 30f);
        record.TakeDamage(9, 0f);

        Assert.Equal(30f, engine.CurrentHealth);
        Assert.True(record.FindSeat(7).DriverSeat);
        Assert.Null(record.FindSeat(0));
        // A health of 0 kills the engine, and its out-of-life event fires once.
        record.TakeDamage(2, 0f);
        Assert.True(engine.dead);
        Assert.Equal(1, destroyed);

        Car copy = MakeCar(Vector3.zero);
        Damagable copyEngine = Child("Engine", copy.mainRig.transform, Vector3.zero).AddComponent<Damagable>();
        Seat copySeat = copy.GetComponentInChildren<Seat>();
        Frames(1);
        // The copy's engine takes the record's stored health of 0. UpdateSeats moves index 7 onto
        // the new seat, and FindSeat(7) now returns it.
        record.UpdateVisualCar(copy);
        record.UpdateSeats(new[] { copySeat });

        Assert.Equal(0f, copyEngine.CurrentHealth);
        Assert.Equal(7, copySeat.NetworkIndex);
        Assert.Same(copySeat, record.FindSeat(7).SeatReference);
    }

    [Fact]
    public void DropperBuildsAChainOfSegmentsThatTurnAfterTheSegmentAhead()
    {
        Engine.BeginBuild();
        SpawnDropperSegments dropper = Make<SpawnDropperSegments>("Dropper");
        // Seven segments are spawned from the one template segment under the base.
        dropper.m_nrOfSegments = 7;
        Transform baseTransform = Child("Base", dropper.transform, Vector3.zero).AddComponent<DropperBaseTag>().transform;
        GameObject segment = Child("Segment", baseTransform, Vector3.zero);
        segment.AddComponent<WormSegment>();
        segment.AddComponent<FollowUpNormal>();
        Child("Head", segment.transform, Vector3.zero);
        Child("Seat", segment.transform, Vector3.zero).AddComponent<Seat>();
        Engine.EndBuild();
        Frames(1);

        WormSegment[] segments = baseTransform.GetComponentsInChildren<WormSegment>();
        Assert.Equal(7, segments.Length);
        // Only one seat exists in the chain, and it belongs to the template segment.
        Assert.Single(baseTransform.GetComponentsInChildren<Seat>());
        Assert.Same(segment.GetComponent<WormSegment>(), segments.Single(s => s.GetComponentInChildren<Seat>()));
        WormSegment head = segments.Single(s => s.transform.position == Vector3.zero);
        // Segments are spaced 25 units apart along -z. The one at the origin has its first child
        // hidden, and the second segment follows it.
        WormSegment second = segments.Single(s => s.transform.position == new Vector3(0f, 0f, -25f));
        Assert.False(head.transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(head.transform, second.GetComponent<FollowUpNormal>().target);

        // Moving the head to (25, 0, -25) places it directly to the right of the second segment.
        // After 60 frames the second must face within 1 degree of +x.
        head.transform.position = new Vector3(25f, 0f, -25f);
        Frames(60);

        Assert.True(Vector3.Angle(Vector3.right, second.transform.forward) < 1f);
    }
}
