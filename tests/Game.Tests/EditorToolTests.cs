/*
 * Builds small scenes of game objects by hand, drives them through frames, key presses, scripted
 * program commands or reflective method calls, and asserts on the positions, flags, time scale,
 * shader values and image files that engine-core components produce. Objects are usually created
 * inactive and activated once every component is attached, so their wake-up code finds the whole
 * set-up. The private helpers at the end assemble recurring set-ups: a local player, an ocean with
 * one moving wave, a matchmaking bot with its scoreboard templates, ground boxes, drag bodies and
 * an editor project folder. Tests that touch process-wide state restore it in finally blocks so
 * later tests start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Galvovel.Cron;
using Landfall.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using ZenvaTro;
using Object = UnityEngine.Object;

/// <summary>The editor tools, the bundled packages' parts, the managed update loops of the body, the debug tools and the rest of engine-core.</summary>
public class EditorToolTests : EngineCoreTest
{
    // The global animation, balance and collision checkers.

    [Fact]
    public void GlobalLoopsDriveTheBodyPartsThatRegisterUntilTheyAreDestroyed()
    {
        // The three global loops exist before the body wakes, so its parts can register with them
        // when the root is activated.
        Make<GlobalAnimationObject>();
        Make<GlobalBalance>();
        Make<GlobalCollisionChecker>();
        GameObject root = new GameObject("Body");
        // The root stays inactive while parts are added, so every component wakes together on
        // activation and finds its siblings.
        root.SetActive(false);
        root.AddComponent<AnimationHandler>();
        root.AddComponent<StepHandler>().enabled = false;
        root.AddComponent<Strength>().enabled = false;
        InputHandler input = root.AddComponent<InputHandler>();
        input.enabled = false;
        GameObject leg = Child("Leg", root.transform);
        leg.AddComponent<Torso>();
        Rigidbody legBody = Body(leg, Vector3.one);
        // The step force points along z, yet the asserted leg velocity points along x, the input
        // direction, so the force is expected to be applied relative to the input movement
        // direction.
        leg.AddComponent<AnimationObject>().animations = new[] { new AnimationObject.StepForce { forwardForce = new Vector3(0f, 0f, 10f) } };
        GameObject head = Child("Head", root.transform);
        // The head is tilted 30 degrees about z; balancing is expected to turn it back, which
        // shows as a negative angular velocity about z.
        head.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
        Rigidbody headBody = Body(head, Vector3.one);
        head.AddComponent<Balance>();
        CollisionChecker checker = Child("Foot", root.transform).AddComponent<CollisionChecker>();
        root.SetActive(true);
        // The input handler is disabled, so no Update of its own runs over this direction after it
        // is set.
        input.inputMovementDirection = Vector3.right;

        Frames(5);

        Near(new Vector3(1f, 0f, 0f), legBody.velocity);
        Assert.True(headBody.angularVelocity.z < 0f);
        // The foot never touches anything, so its timer keeps running: 5 frames give 0.1, which is
        // 0.02 per frame.
        Near(0.1f, checker.sinceGrounded);

        // Destroyed parts must leave the global loops; otherwise later frames would reach
        // destroyed objects and log exceptions.
        Object.Destroy(leg);
        Object.Destroy(head);
        // Destroy takes effect at the end of a frame, so one frame passes before the frames whose
        // log is checked.
        Frames(1);
        Assert.DoesNotContain("Exception", Logged(() => Frames(5)));
        // The checker keeps counting after the other parts are gone: 5 + 1 + 5 = 11 frames at 0.02
        // give 0.22.
        Near(0.22f, checker.sinceGrounded);
    }

    // Place and ground level objects in the editor.

    [Fact]
    public void GoToGroundSinksAnObjectUntilItsLowestReachingGroundPointTouchesTheMasksGround()
    {
        // Only objects on the Map layer count as ground for the tools' mask; the roof stays on the
        // default layer and is ignored.
        int map = LayerMask.NameToLayer("Map");
        Ground("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f)).layer = map;
        Ground("Step", new Vector3(1f, 0.25f, 0f), new Vector3(1f, 0.5f, 1f)).layer = map;
        Ground("Roof", new Vector3(0f, 10f, 200f), new Vector3(4f, 1f, 4f));
        GameObject level = new GameObject("Level");
        // The car starts at y 5 with both wheels one unit below it; the right wheel stands over
        // the step, whose top is at 0.5.
        GoToGround car = Grounded(level, "Car", new Vector3(0f, 5f, 0f));
        Child("Wheel L", car.transform, new Vector3(-1f, -1f, 0f)).AddComponent<NeedGroundPoint>();
        Child("Wheel R", car.transform, new Vector3(1f, -1f, 0f)).AddComponent<NeedGroundPoint>();
        GoToGround crate = Grounded(level, "Crate", new Vector3(5f, 3f, 0f));
        GoToGround sign = Grounded(level, "Sign", new Vector3(0f, 40f, 200f));

        // Press calls the parent tool's Go method as its inspector button would, and it reaches
        // all three children of the level.
        Press(level.AddComponent<GoToGroundAllChildren>(), "Go");

        // Car y 1 puts both wheels at y 0, the big ground's top, even though the right wheel is
        // over the step, so the move follows the wheel with the longest drop.
        Near(new Vector3(0f, 1f, 0f), car.transform.position);
        // The crate has no ground points, so its own origin is brought down to the ground top at y
        // 0.
        Near(new Vector3(5f, 0f, 0f), crate.transform.position);
        // Only the roof lies under the sign, and the roof is outside the mask, so the sign gets no
        // masked hit there.
        Near(new Vector3(0f, 530f, 200f), sign.transform.position);
    }

    [Fact]
    public void GenerateLodMeshesPlacesOneFarChunkPerChildAndReplacesEarlierOnes()
    {
        GameObject prefab = new GameObject("Far LOD");
        GenerateLODMeshes generator = Make<GenerateLODMeshes>("Island");
        generator.prefab = prefab;
        Child("Tile A", generator.transform, new Vector3(0f, 0f, 0f));
        Child("Tile B", generator.transform, new Vector3(256f, 0f, 0f));

        generator.GenerateLODMehes();
        // The first run's chunk is kept so the second run can be shown to remove it.
        GameObject first = generator.lods[0];
        generator.GenerateLODMehes();

        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see, hence the comparison.
        Assert.True(first == null);
        Assert.Equal(2, generator.lods.Count);
        // Two tiles plus two chunks: the second run replaced the first run's chunks instead of
        // adding to them.
        Assert.Equal(4, generator.transform.childCount);
        // Tile B sits at x 256; its chunk is expected 128 further along x and 128 along z, half a
        // 256 tile in each direction.
        Near(new Vector3(384f, 92f, 128f), generator.lods[1].transform.position);
        ChunkObject chunk = generator.lods[1].GetComponent<ChunkObject>();
        Assert.Equal(ChunkObject.ChunkingBehaviour.ActiveWhenPlayerFar, chunk.chunkingBehaviour);
        Assert.Equal(ChunkObject.ChunkType.World, chunk.chunkType);
        Assert.False(chunk.isTerrain);
    }

    // The bundled packages' parts: cron schedule fields and the ocean.

    [Fact]
    public void CronFieldsParseStarsValuesRangesListsAndStepsWithinTheirBounds()
    {
        // A step over the full minute range 0 to 59 from 0 by 15 gives 0, 15, 30, 45.
        Assert.Equal(new[] { 0, 15, 30, 45 }, new MinutesCronEntry("*/15").Values);
        // 20/5 runs from 20 by 5 up to day 31, giving 20, 25, 30; with 1-3, 10 and a repeated 2
        // the values come out sorted and without duplicates.
        Assert.Equal(new[] { 1, 2, 3, 10, 20, 25, 30 }, new DaysCronEntry("20/5,1-3,10,2").Values);
        // Months run from 1 to 12, so a star yields twelve values starting at 1.
        Assert.Equal(Enumerable.Range(1, 12), new MonthsCronEntry("*").Values);
        Assert.True(new MonthsCronEntry("6-8").Matches(7));
        foreach (string wrong in new[] { "0", "13", "8-6", "*/0", "", "x" })
        {
            Assert.Throws<CronEntryException>(() => new MonthsCronEntry(wrong));
        }
    }

    [Fact]
    public void OceanManagerFeedsItsMaterialAndAnswersWaveQueriesOnItsOverriddenClock()
    {
        LocalPlayer(new Vector3(0f, 35f, 0f));
        OceanManager ocean = Ocean(0.5f);
        // The override component supplies the ocean's clock; the asserted clock is
        // Mathf.Sin(Time.time).
        Make<ZenvaTro.Testing.TestOverrideOceanTimeFunction>();

        // Three frames let the manager push its values into the global shader state and the
        // surface material.
        Frames(3);

        float clock = Mathf.Sin(Time.time);
        Material material = ocean.GetComponentInChildren<MeshRenderer>().sharedMaterial;
        // ShaderValue reads the stored property out of the named private collection by reflection,
        // so the test sees what the manager set without a working shader.
        Near(clock, ShaderValue<float>(typeof(Shader), "s_globals", "_OceanTime", "floatValue"));
        // The surface height equals the ocean object's y of 10.
        Assert.Equal(10f, ShaderValue<float>(material, "m_properties", "_WaterSurfaceHeight", "floatValue"));
        // The wave amount multiplier equals the steepness passed to the ocean helper, here 0.5.
        Near(0.5f, ShaderValue<float>(material, "m_properties", "_WaveAmountMultiplier", "floatValue"));
        Assert.Equal(2f, ShaderValue<float[]>(material, "m_properties", "_GerstnerAmplitudes", "floatArray")[0]);
        // At x 3 the wave term is 0.5 × 3 = 1.5, the wavelength field times the position along the
        // wave's direction, plus the clock.
        float angle = 0.5f * 3f + clock;
        // The point moves along x by 0.5 × 2 × cos(angle), steepness times amplitude, which is 1,
        // and along y by 2 × sin(angle); z stays put because the wave runs along x.
        Near(new Vector3(3f + Mathf.Cos(angle), 5f + 2f * Mathf.Sin(angle), 0f), ocean.GetGerstnerPositon(new Vector3(3f, 5f, 0f)));
    }

    [Fact]
    public void FloatingObjectsRideTheWavesAroundTheirStartAndTiltWithTheSurface()
    {
        // Zero steepness leaves only vertical motion, so the surface rises and falls without
        // shifting sideways.
        Ocean(0f);
        ZenvaTro.Testing.TestWaterHeight marker = Make<ZenvaTro.Testing.TestWaterHeight>();
        marker.transform.position = new Vector3(3f, 0f, 0f);
        // A tiny smoothing time makes the boat follow the surface almost at once, so five frames
        // are enough to reach it.
        MoveObjectWizenvaTro boat = Placed<MoveObjectWizenvaTro>(b => SetField(b, "_smoothingTime", 0.0001f));
        boat.transform.position = new Vector3(3f, 10f, 0f);
        boat.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        Frames(5);

        // No clock override here, so the wave term at x 3 is 1.5 plus Time.time itself.
        float angle = 1.5f + Time.time;
        // The marker starts at y 0 and is expected to sit on the surface: 10 plus the wave height.
        Near(new Vector3(3f, 10f + 2f * Mathf.Sin(angle), 0f), marker.transform.position);
        // The boat starts at 10, the rest height, and is expected to ride up and down around that
        // start.
        Near(new Vector3(3f, 10f + 2f * Mathf.Sin(angle), 0f), boat.transform.position);
        // The expected up vector is the surface normal from two samples 0.1 apart along x (0.05 in
        // wave angle): height difference across, 0.1 up.
        Near(new Vector3(-2f * (Mathf.Sin(angle + 0.05f) - Mathf.Sin(angle)), 0.1f, 0f).normalized, boat.transform.up);
    }

    // Debug and dev tools.

    [Fact]
    public void GodCamFliesAlongTheCameraWhileItHoldsThePlayersControl()
    {
        // Starts the program and enters a match, so a real local player with its camera exists.
        ProgramTests.StartAndEnterMatch();
        Player player = Player.localPlayer;
        HasControl control = player.GetComponent<HasControl>();
        GodCam godCam = Placed<GodCam>(g => { }, player.transform);
        // Placing the god camera takes control away from the player.
        Assert.False(control.hasControl);

        // W with Shift held for ten waits flies the camera along the player camera's forward
        // direction.
        Program.Execute("key W down");
        Program.Execute("key LeftShift down");
        Program.Execute("wait 10");
        Program.Execute("key W up");
        Program.Execute("key LeftShift up");
        // The distance flown is read before the jump input so only the W flight is measured.
        Vector3 flown = godCam.transform.localPosition;
        Program.Execute("key Space down");
        Program.Execute("wait 1");
        Program.Execute("key Space up");
        // The velocity is read right after Space is released, before the next frame damps it.
        Vector3 velocity = godCam.velocity;
        Program.Execute("wait 1");

        Assert.True(flown.magnitude > 0.3f);
        Assert.True(Vector3.Angle(flown, player.m_playerCamera.transform.forward) < 1f);
        Assert.True(velocity.y > 0.9f);
        // One frame with no keys is expected to scale the velocity by 0.95.
        Near(velocity * 0.95f, godCam.velocity);
        // Disabling the god camera hands control back to the player.
        godCam.enabled = false;
        Assert.True(control.hasControl);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ScreenShotToolPausesBehindThePlayersCameraAndCyclesItsCameras()
    {
        LocalPlayer(new Vector3(0f, 2f, 0f));
        GameObject tool = new GameObject("Screenshot Tool");
        GameObject mover = Child("Mover", tool.transform);
        // The mover starts inactive and faces +x; the tool is expected to switch it on and place
        // it when pausing.
        mover.SetActive(false);
        mover.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        GameObject[] cams = new[] { "Cam A", "Cam B", "Cam C" }.Select(n => Child(n, tool.transform)).ToArray();
        foreach (GameObject cam in cams)
        {
            cam.AddComponent<Camera>();
        }
        tool.AddComponent<ScreenShotTool>();
        // After the first frame only the first camera is active.
        Frames(1);
        Assert.Equal(new[] { true, false, false }, cams.Select(c => c.activeSelf));

        // Left from the first camera wraps round to the last.
        Press(KeyCode.LeftArrow);
        Assert.Equal(new[] { false, false, true }, cams.Select(c => c.activeSelf));
        // Two presses of Right from C go to A and then to B.
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Assert.Equal(new[] { false, true, false }, cams.Select(c => c.activeSelf));

        // B pauses: time stops and the mover is placed 5 units behind the player camera at (0, 2,
        // 0) along its own facing +x, which gives (-5, 2, 0).
        Press(KeyCode.B);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(mover.activeSelf);
        Near(new Vector3(-5f, 2f, 0f), mover.transform.position);
        // A second B resumes time and hides the mover again.
        Press(KeyCode.B);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(mover.activeSelf);
    }

    [Fact]
    public void SlowMotionScalesTimeByTheWheelOnlyInTheEditorsOfflineScene()
    {
        try
        {
            // Slow motion is expected to react only while this variable is set and the match is
            // offline.
            Environment.SetEnvironmentVariable("UNITY_EDITOR", "1");
            EnterOfflineScene();
            Assert.Equal("TrainingRange", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // In a network match the wheel must leave time alone.
            Landfall.Network.PhotonServerConnector.SetNetworkMatch(true);
            Program.Execute("scroll 10");
            Program.Execute("wait 1");
            Assert.Equal(1f, Time.timeScale);
            Landfall.Network.PhotonServerConnector.SetNetworkMatch(false);

            // Offline, a scroll of 10 raises the scale from 1 to 1.3.
            Program.Execute("scroll 10");
            Program.Execute("wait 1");
            Near(1.3f, Time.timeScale);
            // A large downward scroll stops at the lower bound 0.01.
            Program.Execute("scroll -100");
            Program.Execute("wait 1");
            Near(0.01f, Time.timeScale);
            // A large upward scroll stops at the upper bound 20.
            Program.Execute("scroll 1000");
            Program.Execute("wait 1");
            Assert.Equal(20f, Time.timeScale);
            // T resets the scale to 1.
            Program.Execute("key T down");
            Program.Execute("wait 1");
            Assert.Equal(1f, Time.timeScale);
            // With the variable cleared, scrolling changes nothing.
            Environment.SetEnvironmentVariable("UNITY_EDITOR", null);
            Program.Execute("scroll 10");
            Program.Execute("wait 1");
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            // Restores the variable and the time scale even when an assertion fails, so later
            // tests do not inherit them.
            Environment.SetEnvironmentVariable("UNITY_EDITOR", null);
            Time.timeScale = 1f;
        }
    }

    [Fact]
    public void DebugTheRingSwitchesItsPlayerToTheSeeThroughLookAndBack()
    {
        // The material handler exists before the debug component looks for it.
        Make<RingPlayerMaterialHandler>();
        Player player = LocalPlayer(Vector3.up);
        Material skin = new Material((Shader)null);
        MeshRenderer body = Child("Body", player.transform).AddComponent<MeshRenderer>();
        body.sharedMaterial = skin;
        player.gameObject.AddComponent<DebugTheRing>();

        // PageUp swaps in another material whose render queue is 3000, Unity's transparent queue.
        Press(KeyCode.PageUp);
        Assert.NotSame(skin, body.sharedMaterial);
        Assert.Equal(3000, body.sharedMaterial.renderQueue);
        Press(KeyCode.PageDown);
        // PageDown puts back the very same material instance that was there before.
        Assert.Same(skin, body.sharedMaterial);
    }

    [Fact]
    public void AdsDebuggerSwitchesOffItsListedScriptsAndTheRootsMouseRelease()
    {
        GameObject root = new GameObject("Player");
        RemoveMouse removeMouse = root.AddComponent<RemoveMouse>();
        SlowMotion slowMotion = Child("Slow Motion", root.transform).AddComponent<SlowMotion>();
        LookAtLocalPlayer look = Child("Look", root.transform).AddComponent<LookAtLocalPlayer>();
        // Placed wakes the debugger at once, so its effects are visible without running a frame.
        ADSDEBUGGER debugger = Placed<ADSDEBUGGER>(d => d.sctipsToDisable = new MonoBehaviour[] { slowMotion }, root.transform);

        // The listed script is switched off, an unlisted one stays on, and the root's mouse
        // release is switched off even though it is not listed.
        Assert.False(slowMotion.enabled);
        Assert.True(look.enabled);
        Assert.False(removeMouse.enabled);
        Assert.Same(debugger, ADSDEBUGGER.Instance);
    }

    [Fact]
    public void DebugDudeRidesTheLocalGunsMuzzleWhichTheArrowsPushAlongItsAim()
    {
        GameObject me = new GameObject("Player");
        // The player object is never activated, so only the fields set here exist on it.
        me.SetActive(false);
        Player.localPlayer = me.AddComponent<Player>();
        GameObject gun = new GameObject("Gun");
        gun.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // The gun faces +x, so the muzzle one unit along its local z sits at world (1, 0, 0).
        GameObject muzzle = Child("Muzzle", gun.transform, new Vector3(0f, 0f, 1f));
        muzzle.AddComponent<ShootPosition>();
        me.AddComponent<WeaponHandler>().rightWeapon = gun.AddComponent<Weapon>();
        DEBUGDUDE dude = Make<DEBUGDUDE>();

        Frames(1);
        // After one frame the debug object sits on the muzzle.
        Near(new Vector3(1f, 0f, 0f), dude.transform.position);
        // UpArrow pushes the muzzle 50 along its aim, from x 1 to 51, and the debug object
        // follows.
        Press(KeyCode.UpArrow);
        Near(new Vector3(51f, 0f, 0f), dude.transform.position);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        // Two DownArrow presses pull it back 100: 51 - 100 = -49.
        Near(new Vector3(-49f, 0f, 0f), muzzle.transform.position);
    }

    [Fact]
    public void DebugGunFiresEveryChildGunAtItsRateAndOwnsEveryProjectile()
    {
        // The offline scene contains the DebugGun that the guns are parented under.
        EnterOfflineScene();
        GameObject prefabs = new GameObject("Prefabs");
        // The templates stay inactive so they do not wake as scene objects.
        prefabs.SetActive(false);
        GameObject bullet = Child("Bullet", prefabs.transform);
        bullet.AddComponent<ProjectileHit>();
        // Item 7 in the loot database maps to the pistol template that each gun's pickup refers
        // to.
        SetField(LootDatabase.Instance, "m_items", new Dictionary<int, PickupDataEntry> { { 7, new PickupDataEntry { prefab = Child("Pistol", prefabs.transform).AddComponent<Pickup>().gameObject } } });
        LootDatabase.Instance.Init();
        Transform debugGun = Object.FindObjectOfType<DebugGun>().transform;
        Gun[] guns = new[] { 0.1f, 0.2f }.Select(rate =>
        {
            GameObject gun = Child("Gun", prefabs.transform);
            gun.AddComponent<Rigidbody>();
            gun.AddComponent<Pickup>().m_itemIndex = 7;
            gun.AddComponent<DragHandler>();
            gun.AddComponent<HoldableObject>();
            gun.AddComponent<Recoil>();
            Child("Muzzle", gun.transform).AddComponent<ShootPosition>();
            Gun g = gun.AddComponent<Gun>();
            g.rateOfFire = rate;
            g.projectile = bullet;
            // Parenting under the debug gun makes it the one to fire these guns.
            gun.transform.SetParent(debugGun);
            return g;
        }).ToArray();

        Program.Execute("wait 41");

        ProjectileHit[] shots = Object.FindObjectsOfType<ProjectileHit>();
        // The gun with half the rate value is expected to fire twice as often: 6 shots against 3.
        Assert.Equal(new[] { 6, 3 }, guns.Select(g => shots.Count(p => p.gunThatShotMe == g.transform)));
        // Every projectile counts as the local player's own.
        Assert.All(shots, p => Assert.True(GetField<bool>(p, "isMine")));
    }

    [Fact]
    public void ServerCheckerBotFindsTheMenusStartControlAndBuildsItsScoreboard()
    {
        // The Ready button sits at the end of the menu path where the bot looks for its start
        // control.
        UnityEngine.UI.Button ready = Child("Ready", MenuButtons()).AddComponent<UnityEngine.UI.Button>();
        ServerCheckerBot checker = Bot(new[] { "eu", "us" }, out SCB_Populator board);

        Frames(1);

        Assert.Same(ready, checker.playButton);
        // The inactive region template stays first, followed by one clone per region in order.
        Assert.Equal(new[] { "Region", "Region(Clone)", "Region(Clone)" }, Enumerable.Range(0, 3).Select(i => board.transform.GetChild(i).name));
        Transform us = board.transform.GetChild(2);
        // GetComponentsInChildren skips inactive objects by default, so the hidden mode template's
        // label is left out: the region name, then the three modes with their display names.
        Assert.Equal(new[] { "us", "Solo", "Duo", "Squad" }, us.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text));
    }

    /// <summary>The bot's check in a run: each menu that loads has the connector's start control as the menu camera's "Ready".</summary>
    [Fact]
    public void ServerCheckerBotSetsRegionAndModeReloadsTheMenuStartsTheSearchAndFilesTheTimeToJoin()
    {
        ProgramTests.MenuConnected();
        ServerCheckerBot checker = Bot(new[] { "US", "EU" }, out SCB_Populator board);
        // Region 1 is EU and mode 1 is DUO.
        checker.currentRegion = 1;
        checker.currentMode = 1;
        // The bot reloads the menu, which brings a new connector instance, so the loop waits up to
        // 10 frames for the instance to change.
        PhotonServerConnector before = PhotonServerConnector.Instance;
        for (int i = 0; i < 10 && PhotonServerConnector.Instance == before; i++)
        {
            Frames(1);
        }
        // Two more frames let the new menu start before its match mode is read.
        Frames(2);
        Assert.Equal(MatchMode.DUO, PhotonServerConnector.Instance.CurrentMatchMode);
        // Waits up to 60 frames for the bot to finish mode 1 and move on.
        for (int i = 0; i < 60 && checker.currentMode == 1; i++)
        {
            Frames(1);
        }
        // The bot's play button is the new connector's private start button.
        Assert.Same(GetField<UnityEngine.UI.Button>(PhotonServerConnector.Instance, "m_StartButton"), checker.playButton);
        // The room stores the match mode as a byte.
        Assert.Equal((byte)MatchMode.DUO, PhotonServerConnector.Client.CurrentRoom.CustomProperties[TABGKeys.MATCHMODE_KEY]);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // Child 2 is the EU row after the template; inside it child 0 is its label, 1 the mode
        // template and 3 the DUO clone, whose grid's first tile holds the time.
        Transform tile = board.transform.GetChild(2).GetChild(3).Find("Grid").GetChild(0);
        Assert.Equal("0s", tile.GetComponent<TMPro.TextMeshProUGUI>().text);
        ProgramTests.LeaveRun();
    }

    // Generate icons and map images in the editor.

    [Fact]
    public void GearCamPhotographsEachGearOfACategoryOnTheCharacterIntoTheDataFolder()
    {
        // The helper passes the Assets folder path; generated files are looked for under it.
        InEditorProject(assets =>
        {
            GameObject prefabs = new GameObject("Gear Prefabs");
            prefabs.SetActive(false);
            Dictionary<int, GearDataEntry> items = new Dictionary<int, GearDataEntry>();
            foreach (string name in new[] { "Helmet", "Shirt", "Cap" })
            {
                GameObject prefab = Child(name, prefabs.transform);
                prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                // Shirt is torso gear and the other two are head gear.
                prefab.AddComponent<Gear>().GearT = name == "Shirt" ? Gear.GearType.TORSO : Gear.GearType.HEAD;
                // Keys follow creation order: 0 Helmet, 1 Shirt, 2 Cap.
                items[items.Count] = new GearDataEntry(prefab, items.Count);
            }
            GearDatabase database = ScriptableObject.CreateInstance<GearDatabase>();
            SetField(database, "m_items", items);
            // Registered under the name the gear camera loads the database by.
            Resources.Register("Gear Database", database);
            CharacterGearHandler character = Placed<CharacterGearHandler>(c => c.m_transformHead = Child("Head", c.transform).transform);
            SoltanixGearCam gearCam = Make<SoltanixGearCam>();
            gearCam.characterGear = character;
            gearCam.cam = gearCam.transform;
            gearCam.camera = gearCam.gameObject.AddComponent<Camera>();
            gearCam.headPos = new Vector3(0f, 1.8f, 1f);

            // GoHead photographs only head gear, so the shirt gets no icon.
            Press(gearCam, "GoHead");

            string folder = Path.Combine(assets, "5 Textures", "GeneratedGearIcons");
            Assert.Equal(new[] { "Cap.png", "Helmet.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            // The icon is 512 wide although the screen is 64 wide, so the size does not come from
            // the screen.
            Assert.Equal(512, PngWidth(Path.Combine(folder, "Cap.png")));
            Near(gearCam.headPos, gearCam.transform.position);
            // Only the last gear shown, Cap, is left in the scene; earlier clones were removed.
            Assert.Equal("Cap(Clone)", Object.FindObjectsOfType<Gear>().Single().name);
        });
    }

    [Fact]
    public void ItemIconGeneratorShowsEachPickupInTurnAndSavesTheScreenAsAnIcon()
    {
        InEditorProject(assets =>
        {
            GameObject prefabs = new GameObject("Loot");
            prefabs.SetActive(false);
            List<Pickup> pickups = new[] { "AK", "Pistol" }.Select(n =>
            {
                GameObject prefab = Child(n, prefabs.transform);
                prefab.AddComponent<Rigidbody>();
                return prefab.AddComponent<Pickup>();
            }).ToList();
            // The generator sits on a child of a rig at (3, 3, 3) so moving the rig can be seen.
            TABGIconGenerator generator = Child("Camera", new GameObject("Icon Rig").transform).AddComponent<TABGIconGenerator>();
            generator.transform.parent.position = new Vector3(3f, 3f, 3f);
            generator.StartCoroutine(generator.GenerateIcons(pickups));
            Frames(1);
            GameObject shown = GameObject.Find("AK(Clone)");
            // The shown copy is made kinematic and loses its Pickup, so it neither falls nor acts
            // as loot.
            Assert.True(shown.GetComponent<Rigidbody>().isKinematic);
            Assert.Null(shown.GetComponent<Pickup>());
            Assert.Equal(Vector3.zero, generator.transform.parent.position);

            // Nothing in the tree sets the step flags (the editor script that drove them is missing),
            // so the test sets them as that script would.
            Step(generator, "screenshot");
            // Turned on between the two captures, so the second one goes to the white icon folder.
            generator.isWhiteIcons = true;
            Step(generator, "screenshot");
            // Icons are 64 wide, the 64 by 32 screen set by the editor project helper.
            Assert.Equal(64, PngWidth(Path.Combine(assets, "Icons", "AK.png")));
            Assert.Equal(64, PngWidth(Path.Combine(assets, "WhiteIcons", "AK.png")));
            // next removes the AK copy and shows the pistol.
            Step(generator, "next");
            Assert.True(shown == null);
            Assert.NotNull(GameObject.Find("Pistol(Clone)"));
            // last goes back to the AK and removes the pistol.
            Step(generator, "last");
            Assert.NotNull(GameObject.Find("AK(Clone)"));
            Assert.Null(GameObject.Find("Pistol(Clone)"));
        });
    }

    [Fact]
    public void TakeScreenShotShowsOneMapLayerAtATimeAndCapturesEachAtFourTimesTheScreen()
    {
        InEditorProject(assets =>
        {
            GameObject island = new GameObject("Island");
            Child("Terrain", island.transform).AddComponent<TerrainCollider>();
            GameObject tower = new GameObject("Tower");
            // The MapObject component type is looked up by name in the assembly that holds the
            // screenshot tool.
            tower.AddComponent(typeof(TakeScreenShot).Assembly.GetType("MapObject"));
            GameObject school = new GameObject("School");
            school.AddComponent<TABG_Area>();
            GameObject road = new GameObject("Road");
            road.AddComponent<EasyRoads3Dv3.ERModularBase>();
            GameObject shrine = new GameObject("Shrine");
            Child("Altar", shrine.transform).AddComponent<Altar>();
            TakeScreenShot tool = Make<TakeScreenShot>();

            tool.GetRefs();
            Assert.Equal(new[] { tower, island }, tool.map);
            // The altar list holds the shrine, the parent of the Altar component, not the child.
            Assert.Equal(new[] { shrine }, tool.altars);
            Press(tool, "PrepareRoads");
            // Preparing roads leaves only the road active.
            Assert.Equal(new[] { false, false, false, true, false }, new[] { island, tower, school, road, shrine }.Select(g => g.activeSelf));
            Press(tool, "GoRoads");
            Press(tool, "EnableAll");
            Assert.All(new[] { island, tower, school, road, shrine }, g => Assert.True(g.activeSelf));
            // The road image is 256 wide, four times the 64 screen width.
            Assert.Equal(256, PngWidth(Path.Combine(Application.persistentDataPath, "Roads_Image.png")));
        });
    }

    // The rest of engine-core: shared helpers that other objects or the local player drive.

    [Fact]
    public void DragHandlerSetsAHeldPickupsDragAtOnceAndEasesBodyPartsButSkipsSimplifiedPlayers()
    {
        // The managed update handler drives the drag handlers each frame.
        Make<ManagedUpdateHandler>();
        Player player = LocalPlayer(Vector3.up);
        Rigidbody arm = Drag(Child("Arm", player.transform), 2f, 0.5f);
        Rigidbody leg = Drag(new GameObject("Leg"), 2f, 0.5f);
        GameObject rifle = new GameObject("Rifle");
        rifle.AddComponent<Pickup>().shouldNotBeCulled = true;
        rifle.AddComponent<Weapon>().isADS = true;
        // The held rifle is an aiming weapon: its drag 1 goes straight to 2 × 3 = 6, dragAmount
        // times the aiming multiplier.
        Rigidbody held = Drag(rifle, 1f, 2f);
        held.GetComponent<DragHandler>().ADSMultiplier = 3f;
        GameObject loot = new GameObject("Loot");
        loot.AddComponent<Pickup>();
        // Loot lying on the ground is not held, so its drag stays 1.
        Rigidbody lying = Drag(loot, 1f, 2f);
        // The player is simplified, so the arm under it is skipped and keeps drag 2.
        player.isSimplified = true;

        Frames(1);

        // The detached leg eases in one frame: drag 2 to 1.6 and angular drag 4 to 3.2, both by a
        // factor 0.8.
        Near(1.6f, leg.drag);
        Near(3.2f, leg.angularDrag);
        Assert.Equal(new[] { 2f, 6f, 1f }, new[] { arm.drag, held.drag, lying.drag });
    }

    [Fact]
    public void CallOtherUpdateCopiesEachEnabledFollowersTargetScaleEveryFrame()
    {
        Transform target = new GameObject("Target").transform;
        FollowScale[] followers = { Make<FollowScale>(), Make<FollowScale>() };
        followers[0].multiplier = 2f;
        // The disabled follower must be skipped by the caller.
        followers[1].enabled = false;
        foreach (FollowScale follower in followers)
        {
            follower.target = target;
        }
        Placed<CallOtherUpdate>(c => c.follow = followers);

        target.localScale = new Vector3(1f, 2f, 3f);
        Frames(1);

        // The enabled follower copies (1, 2, 3) times its multiplier 2.
        Near(new Vector3(2f, 4f, 6f), followers[0].transform.localScale);
        Near(Vector3.one, followers[1].transform.localScale);
    }

    [Fact]
    public void DestroyIfNotLocalPlayerWaitsForTheLocalPlayerThenKeepsOnlyItsCopy()
    {
        GameObject mine = Child("Halo", LocalPlayer(Vector3.up).transform);
        DestroyIfNotLocalPlayer keep = mine.AddComponent<DestroyIfNotLocalPlayer>();
        GameObject other = new GameObject("Other Halo");
        other.AddComponent<DestroyIfNotLocalPlayer>();
        GameObject hidden = new GameObject("Hidden Halo");
        hidden.AddComponent<DestroyIfNotLocalPlayer>().disableInsteadOfDestroy = true;
        Player local = Player.localPlayer;
        // With no local player for a frame, none of the three acts yet.
        Player.localPlayer = null;
        Frames(1);
        Assert.True(other != null && hidden.activeSelf && keep != null);

        Player.localPlayer = local;
        Frames(1);

        // Once the local player is back, the copy under it loses only its component and keeps the
        // object, and the other copy is destroyed.
        Assert.True(keep == null && mine != null && other == null);
        // The copy flagged to disable is switched off instead of destroyed.
        Assert.False(hidden.activeSelf);
    }

    [Fact]
    public void PlayerFacingHelpersLookAtTheLocalPlayerAndKeepTheirScreenSize()
    {
        Player player = LocalPlayer(new Vector3(0f, 2f, 0f));
        LookAtLocalPlayer atCamera = Make<LookAtLocalPlayer>();
        // Level with the camera at (0, 2, 0) and 10 behind it, so facing it is exactly +z.
        atCamera.transform.position = new Vector3(0f, 2f, -10f);
        LookAtLocalPlayer atTorso = Placed<LookAtLocalPlayer>(l => l.lookAtCamera = true);
        // Level with the torso at (0, 1, 0) and 10 ahead of it, so facing it is exactly -z.
        atTorso.transform.position = new Vector3(0f, 1f, 10f);
        FixedFrustumScale marker = Placed<FixedFrustumScale>(f => f.transform.localScale = new Vector3(1f, 2f, 1f));
        marker.scaleFactorOverDistance = AnimationCurve.Linear(0f, 1f, 20f, 0.5f);
        // The marker is 10 from the camera, where the curve gives 0.75; its scale is expected to
        // keep the 1:2:1 proportions.
        marker.transform.position = new Vector3(10f, 2f, 0f);

        Frames(1);

        Near(Vector3.forward, atCamera.transform.forward);
        Near(Vector3.back, atTorso.transform.forward);
        Near(new Vector3(1.5f, 3f, 1.5f), marker.transform.localScale);
    }

    [Fact]
    public void InteractableEventNamesTheInteractKeyAndFiresOnceUnlessReusable()
    {
        List<string> log = new List<string>();
        InteractableEvent door = Placed<InteractableEvent>(d => { d.promt = "Press {0} to open"; d.onInteract = Counting(log, "door"); });
        InteractableEvent bell = Placed<InteractableEvent>(d => { d.promt = "{0}: ring"; d.oneUse = false; d.onInteract = Counting(log, "bell"); });
        Frames(1);

        // The door fires once and ignores the second interaction; the bell, made reusable, fires
        // both times.
        door.Interact();
        door.Interact();
        bell.Interact();
        bell.Interact();

        // The {0} in the prompt becomes the interact key, E.
        Assert.Equal("Press E to open", door.GetPrompt());
        Assert.Equal(new[] { "door", "bell", "bell" }, log);
    }

    [Fact]
    public void PhysicsFunctionsSeeThroughAllButTerrainAndMapAndScaleForcesByDrag()
    {
        GameObject wall = Ground("Wall", new Vector3(0f, 1f, 5f), new Vector3(4f, 2f, 1f));
        Ground("Crate", new Vector3(0f, 1f, -5f), Vector3.one);
        // A default-layer wall does not block sight.
        Assert.True(PhysicsFunctions.CanSee(new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 10f)));
        wall.layer = LayerMask.NameToLayer("Map");
        // On the Map layer the wall blocks the line to z 10.
        Assert.False(PhysicsFunctions.CanSee(new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 10f)));
        // The line to z 4 ends before the wall's near face at z 4.5, so it stays clear.
        Assert.True(PhysicsFunctions.CanSee(new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 4f)));

        Rigidbody body = new GameObject("Body").AddComponent<Rigidbody>();
        // DragMultiplier is private and static; Press calls it through the type, and drags 0.8, 4
        // and 20 give 0.15, 0.5 and 1.
        Assert.Equal(new[] { 0.15f, 0.5f, 1f }, new[] { 0.8f, 4f, 20f }.Select(d => { body.drag = d; return (float)Press(typeof(PhysicsFunctions), "DragMultiplier", body); }));
    }

    /// <summary>The menu camera with the holder of its start control "Ready", where the matchmaking bot looks for it.</summary>
    private static Transform MenuButtons()
    {
        MenuCamSequence menu = Make<MenuCamSequence>("Menu");
        menu.enabled = false;
        MenuCamSequence.instance = menu;
        Transform path = menu.transform;
        // Builds one nested child per path step and returns the deepest, where the Ready button
        // goes.
        foreach (string step in "MainMenuCam/UICAM/Canvas/MainScreen/LowerLeftButtons".Split('/'))
        {
            path = Child(step, path).transform;
        }
        return path;
    }

    /// <summary>The matchmaking bot with its scoreboard (a region row template holding a mode row template), checking the regions in solo, duo and squad.</summary>
    private static ServerCheckerBot Bot(string[] regions, out SCB_Populator board)
    {
        GameObject bot = new GameObject("Server Checker Bot");
        // The bot stays inactive until the board and templates exist, so it wakes with everything
        // in place.
        bot.SetActive(false);
        board = Child("Board", bot.transform).AddComponent<SCB_Populator>();
        GameObject region = Child("Region", board.transform);
        // The region and mode templates stay inactive; only their clones show on the board.
        region.SetActive(false);
        Label(region.transform, "Name");
        GameObject mode = Child("Mode", region.transform);
        mode.SetActive(false);
        mode.AddComponent<SCB_Mode>().mehColor = Color.yellow;
        Label(mode.transform, "Name");
        Label(Child("Grid", mode.transform).transform, "Tile").AddComponent<UnityEngine.UI.Image>();
        board.baseRegion = region.AddComponent<SCB_Region>();
        board.baseRegion.modeBase = mode;
        ServerCheckerBot checker = bot.AddComponent<ServerCheckerBot>();
        checker.regions = regions;
        // Modes are given in capitals; the board shows them as Solo, Duo and Squad.
        checker.modes = new[] { "SOLO", "DUO", "SQUAD" };
        bot.SetActive(true);
        return checker;
    }

    /// <summary>
    /// Starts as a run does and, once the menu's intro has run and time goes at its full pace again, enters the offline scene
    /// through the menu's GoToScene button; its objects start on the next frame.
    /// </summary>
    internal static void EnterOfflineScene()
    {
        Program.Start();
        Program.Execute("wait 210");
        Program.Execute("click GoToScene");
        Program.Execute("wait 1");
    }

    /// <summary>Calls a tool's method by name at any access level, as its inspector button or editor script does; its exceptions reach the test.</summary>
    private static object Press(object tool, string method, params object[] arguments)
    {
        try
        {
            // A Type argument means a static method, called with no target object.
            Type type = tool as Type ?? tool.GetType();
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(tool is Type ? null : tool, arguments);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the method's own exception so assertions see its real type instead of the
            // reflection wrapper.
            throw e.InnerException;
        }
    }

    /// <summary>Runs an editor tool in an editor project: the working directory is the project and the data folder its Assets folder, on a small screen.</summary>
    private static void InEditorProject(Action<string> run)
    {
        // The project lives under the persistent data path, so nothing is written inside the
        // test's own folder.
        string project = Path.Combine(Application.persistentDataPath, "Project");
        string assets = Path.Combine(project, "Assets");
        Directory.CreateDirectory(assets);
        // The current directory is saved so it can be restored afterwards.
        string workingDirectory = Directory.GetCurrentDirectory();
        // This variable sets the data path to the project's Assets folder, which the tool then
        // reads as Application.dataPath.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
        Directory.SetCurrentDirectory(project);
        // A 64 by 32 screen keeps captures small; icons come out 64 wide and map images 256.
        Screen.SetResolution(64, 32, false, 60);
        try
        {
            run(Application.dataPath);
        }
        finally
        {
            // Restores the directory, the variable and the screen even when the tool throws.
            Directory.SetCurrentDirectory(workingDirectory);
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
            Screen.SetResolution(1920, 1080, true, 60);
        }
    }

    private static void Step(TABGIconGenerator generator, string flag)
    {
        // Sets the private flag as the editor would, then runs a frame for the generator's update
        // to act on it.
        SetField(generator, flag, true);
        Frames(1);
    }

    private static GameObject Label(Transform parent, string name)
    {
        GameObject label = Child(name, parent);
        label.AddComponent<TMPro.TextMeshProUGUI>();
        return label;
    }

    private static Rigidbody Drag(GameObject gameObject, float drag, float amount)
    {
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.drag = drag;
        // Angular drag is twice the drag, giving the 2 and 4 pair that the drag test eases.
        body.angularDrag = drag * 2f;
        gameObject.AddComponent<DragHandler>().dragAmount = amount;
        return body;
    }

    private static GoToGround Grounded(GameObject level, string name, Vector3 position)
    {
        GoToGround tool = Child(name, level.transform, position).AddComponent<GoToGround>();
        // Each tool looks only for Map ground.
        tool.mask = LayerMask.GetMask("Map");
        return tool;
    }

    private static GameObject Ground(string name, Vector3 position, Vector3 size)
    {
        GameObject ground = new GameObject(name);
        ground.transform.position = position;
        // A plain box collider on the default layer; callers move it to Map where it should count
        // as ground.
        ground.AddComponent<BoxCollider>().size = size;
        return ground;
    }

    /// <summary>An ocean at height 10 whose first wave runs along x (amplitude 2, wavelength 0.5, phase 1); the other seven are still.</summary>
    private static OceanManager Ocean(float steepness)
    {
        WaterSetting setting = ScriptableObject.CreateInstance<WaterSetting>();
        // Eight waves with default settings; only the first is given values.
        WaterSetting.GerstnerWaveSetting[] waves = Enumerable.Range(0, 8).Select(i => new WaterSetting.GerstnerWaveSetting()).ToArray();
        // A direction of 90 makes the wave run along x.
        waves[0]._direction = 90f;
        waves[0]._wavelength = 0.5f;
        waves[0]._phase = 1f;
        // Amplitude and steepness are private and set by reflection.
        SetField(waves[0], "_amplitude", 2f);
        SetField(waves[0], "_steepness", steepness);
        SetField(setting, "_waves", waves);
        return Placed<OceanManager>(o =>
        {
            o.transform.position = new Vector3(0f, 10f, 0f);
            SetField(o, "_waterSetting", setting);
            Child("Surface", o.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        });
    }

    /// <summary>The local player with its camera and torso: its Player wakes as a remote one (the local set-up needs the whole body), then takes the local part and control.</summary>
    private static Player LocalPlayer(Vector3 cameraPosition)
    {
        // Not a network match, so the player acts offline.
        Landfall.Network.PhotonServerConnector.SetNetworkMatch(false);
        // Registered under the name the player's set-up loads it from.
        Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        GameObject root = new GameObject("Player");
        root.SetActive(false);
        HasControl control = root.AddComponent<HasControl>();
        // Control stays off while the body wakes and is handed over only after the local fields
        // are in place.
        control.hasControl = false;
        GameObject camera = Child("Camera", root.transform, cameraPosition);
        camera.AddComponent<Camera>();
        camera.AddComponent<FMODUnity.StudioListener>();
        PlayerCamera playerCamera = camera.AddComponent<PlayerCamera>();
        // The torso sits one unit below the camera; the look-at tests rely on that.
        Torso torso = Child("Torso", root.transform, cameraPosition - Vector3.up).AddComponent<Torso>();
        Child("Rotation", root.transform).AddComponent<TABG.RotateByMouseInput>();
        Child("Look", root.transform).AddComponent<TABG.MouseYLook>();
        Player player = root.AddComponent<Player>();
        root.SetActive(true);
        player.m_playerCamera = playerCamera;
        player.m_torso = torso;
        // The player camera's private camera field is filled by reflection.
        SetField(playerCamera, "cam", camera.GetComponent<Camera>());
        control.hasControl = true;
        // Set last, once the player is fully wired, so code reading the local player finds camera,
        // torso and control.
        Player.localPlayer = player;
        return player;
    }
}
