/*
 * Drives the player through the same start, commands and server events a real match uses, then
 * checks the result on the player's body, camera and HUD. Every test first calls EnterMatchAt,
 * which enters the match, lays ground, has the server respawn the local player and can start the
 * match; every test ends with ProgramTests.LeaveRun. Input goes through Run and Key as command
 * strings, and other players arrive through Joins. Effects and damage arrive as server events
 * whose payloads are written field by field, so the order and type of each write is the payload.
 * Me and HipOf read live state each time they are used.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon.StandIn;
using Landfall.Network;
using TABGPhoton.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The player's jobs in the match that the start enters from the menu: the player, camera and HUD are the start's, input goes
/// through its commands and other players and effects come from the server's events. Only the level's content (ground, a
/// launch pad, items) is built here.
/// </summary>
public class PlayerTests : EngineTest
{
    /// <summary>
    /// Enters the match from the start and has the server respawn the local player just above the position, over a stretch of
    /// ground there unless it is in the sea; a started match takes hits.
    /// </summary>
    internal static Player EnterMatchAt(Vector3 position, bool ground = true, bool started = false)
    {
        // The ground and the respawn below need an entered match, so this call has to come first.
        ProgramTests.StartAndEnterMatch();
        if (ground)
        {
            // Placed on the "Map" layer, so the player treats the box as level ground rather than
            // as a loose object.
            BoxCollider floor = Make<BoxCollider>("Ground");
            floor.gameObject.layer = LayerMask.NameToLayer("Map");
            floor.size = new Vector3(200f, 1f, 200f);
            // The box is 1 unit tall and centred half a unit below the position, so its top face
            // lies exactly at the position. For (0,150,0) the surface is y = 150 and stretches 100
            // units to each side.
            floor.transform.position = position + Vector3.down * 0.5f;
        }
        // The respawn is addressed to the local player's index, which sends its body to one unit
        // above the position, i.e. one unit above the ground's top face. The fields are written in
        // a fixed order and with fixed types, so adding, dropping or retyping a write changes how
        // the payload is read.
        NetworkTests.ServerSends(EventCode.PLAYER_RESPAWN, w =>
        {
            w.Write((byte)1);
            w.Write(PhotonServerHandler.instance.LocalPlayer.PlayerIndex);
            w.Write((byte)0);
            w.Write(100f);
            NetworkTests.WriteV3(w, position + Vector3.up);
            w.Write(0f);
            w.Write(byte.MaxValue);
        });
        // Tests that send hits pass started: true, because the class summary ties taking hits to a
        // started match.
        if (started)
        {
            PhotonServerStandIn.SendEvent((byte)EventCode.GAME_STATE_CHANGED, new Dictionary<byte, object> { { 17, new[] { (byte)GameState.Started } } });
        }
        // Lets the respawned body fall the one unit and settle before the test reads it.
        Run("wait 20");
        return Player.localPlayer;
    }

    /// <summary>Another player joins, on the local player's team or another, and the server puts them at the position.</summary>
    private static Player Joins(byte index, bool teammate, Vector3 position)
    {
        // The team is the group index: a teammate gets the local group and a rival gets the next
        // one. The byte cast wraps, so when the local group is 255 the rival gets group 0.
        byte group = PhotonServerHandler.instance.LocalPlayer.GroupIndex;
        TABGPlayerClient client = NetworkTests.OtherPlayerJoins(index, teammate ? group : (byte)(group + 1), teammate ? "Mate" : "Rival");
        NetworkTests.PlayerMovesTo(index, position);
        // The component is read from the joined client's own player object, so it is a different
        // Player from Player.localPlayer.
        return client.PlayerObject.GetComponent<Player>();
    }

    /// <summary>The server relays an effect on a player, sent by another.</summary>
    private static void Effect(byte player, PlayerEffectType type, float amount, float duration, byte sender = 7)
    {
        // Misc effects carry the target, the sender, the effect type, the amount and the duration.
        // The sender defaults to 7, the index the tests give the joined rival.
        NetworkTests.ServerSends(EventCode.APPLY_EFFECT, w =>
        {
            w.Write(player);
            w.Write((byte)WeaponEffect.Misc);
            w.Write(sender);
            w.Write((byte)type);
            w.Write(amount);
            w.Write(duration);
        });
    }

    /// <summary>
    /// Executes each command string in the given order through Program.Execute, one at a time. All
    /// timing in these tests is counted in the units of its "wait" command.
    /// </summary>
    internal static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command);
        }
    }

    internal static void Key(string key)
    {
        // Holds the key for one wait and waits once more after the release. The release has then
        // been handled before the caller's next step, so a toggle key such as LeftShift or Z flips
        // only once.
        Run("key " + key + " down", "wait 1", "key " + key + " up", "wait 1");
    }

    private static Rigidbody HipOf(Player player)
    {
        return player.m_hip.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Read afresh on every use, so it always reflects the player the current run controls.
    /// </summary>
    private static byte Me
    {
        get { return PhotonServerHandler.instance.LocalPlayer.PlayerIndex; }
    }

    [Fact]
    public void SpawningFindsTheBodyPartsAndMakesOnlyTheControlledPlayerLocal()
    {
        // The teammate is spawned one unit higher and three to the side, so both bodies are in the
        // world at the same time.
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        Player teammate = Joins(6, true, new Vector3(3f, 151f, 0f));

        Assert.Same(player, Player.localPlayer);
        Assert.Same(player.GetComponentInChildren<Torso>(), player.m_torso);
        Assert.NotNull(player.footLeft);
        Assert.NotNull(player.footRight);
        Assert.Same(player.GetComponentInChildren<TABG.RotateByMouseInput>().transform, player.playerDir);
        Assert.Same(player.GetComponentInChildren<TABG.MouseYLook>().transform, player.yRot);
        // Only the controlled player's listener is enabled. The joined teammate's listener is off.
        Assert.True(player.m_studioListener.enabled);
        Assert.False(teammate.m_studioListener.enabled);
        // The controlled player's head is moved to layer 13, while a joined player's head stays on
        // layer 0.
        Assert.Equal(13, player.m_head.gameObject.layer);
        Assert.Equal(0, teammate.m_head.gameObject.layer);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void WalkingFollowsTheLookDirectionAndSprintingIsFaster()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        // The player turns to 90 degrees of yaw, so walking forward with W should move the body
        // along +x from here on.
        Run("mouse 900 0", "wait 1");
        Assert.Equal(90f, player.playerDir.eulerAngles.y, 1);

        Run("key W down", "wait 60");
        Vector3 walk = HipOf(player).velocity;
        Assert.Equal(2, player.anim.animationState);
        // LeftShift is pressed and released as a single toggle rather than held, yet the body
        // keeps sprinting for the next 60 waits.
        Key("LeftShift");
        Run("wait 60");
        Vector3 sprint = HipOf(player).velocity;

        // Movement follows playerDir: facing 90 degrees, forward speed goes into x, and z stays
        // below 0.1.
        Assert.True(walk.x > 2f && Mathf.Abs(walk.z) < 0.1f);
        Assert.Equal(1, player.anim.animationState);
        // Sprinting is expected to be 1.4 to 1.6 times walking speed. For example, a walk of 3
        // along x should sprint at 4.2 to 4.8.
        Assert.InRange(sprint.x / walk.x, 1.4f, 1.6f);
        // The camera stays within one unit of the hip even while the body runs fast.
        Assert.True(Vector3.Distance(player.m_playerCamera.transform.position, player.m_hip.transform.position) < 1f);
        Run("key W up", "key S down", "wait 60");
        // Moving backward clears the sprint toggle that was set above. The body then moves along
        // -x, against the look direction.
        Assert.False(player.input.isSpringting);
        Assert.Equal(4, player.anim.animationState);
        Assert.True(HipOf(player).velocity.x < -2f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AJumpNeedsTheGroundAndCrouchAndProneToggle()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        Run("wait 10");
        float standing = player.m_hip.transform.position.y;

        Key("Space");
        // The upward speed is sampled five waits after the jump, while the body is still rising.
        Run("wait 5");
        float rising = HipOf(player).velocity.y;
        // This second Space press comes while the body is in the air. Vertical speed afterwards is
        // lower than the sample, so the press adds no second jump.
        Key("Space");
        Assert.True(rising > 2f);
        Assert.True(HipOf(player).velocity.y < rising);
        Assert.True(player.m_hip.transform.position.y > standing + 0.4f);
        Assert.Equal(3, player.anim.animationState);
        Run("wait 40");

        // LeftControl crouches. Z then switches to prone and clears the crouch, and Space clears
        // the prone.
        Key("LeftControl");
        Run("wait 40");
        Assert.Equal(6, player.anim.animationState);
        Key("Z");
        Run("wait 40");
        Assert.Equal(5, player.anim.animationState);
        Assert.False(player.input.isCrouching);
        Key("Space");
        Assert.False(player.input.isProne);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void BalanceTurnsATiltedBodyUprightUnlessTheTaserHasKnockedItDown()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        // Tilts the hip 60 degrees about z. Within 40 waits balance must bring its up axis back to
        // within 3 degrees of vertical.
        player.m_hip.transform.rotation = Quaternion.Euler(0f, 0f, 60f);
        Run("wait 40");
        Assert.InRange(Vector3.Angle(player.m_hip.transform.up, Vector3.up), 0f, 3f);

        // A tase payload is shorter than a misc effect: just the target, the type and one float,
        // with no sender and no effect type.
        NetworkTests.ServerSends(EventCode.APPLY_EFFECT, w =>
        {
            w.Write(Me);
            w.Write((byte)WeaponEffect.Tase);
            w.Write(1f);
        });
        player.m_hip.transform.rotation = Quaternion.Euler(0f, 0f, 60f);
        // Clears any leftover spin, so the angular velocity measured two waits later can only come
        // from the tilted body falling without balance.
        HipOf(player).angularVelocity = Vector3.zero;
        Run("wait 2");
        Assert.Equal(0f, player.GetComponent<Strength>().strength);
        Assert.True(HipOf(player).angularVelocity.magnitude > 0.1f);
        // Strength is still 0 after 192 waits and back to 1 by 292, so recovery happens within
        // that window.
        Run("wait 190");
        Assert.Equal(0f, player.GetComponent<Strength>().strength);
        Run("wait 100");
        Assert.Equal(1f, player.GetComponent<Strength>().strength);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void SwimmingFloatsTheBodyAtTheSurfaceAndBlocksCrouching()
    {
        // No ground is built and z = 300 is in the sea, so the body drops into water. The 150
        // waits give it time to float up.
        Player player = EnterMatchAt(new Vector3(0f, 100f, 300f), ground: false);
        Run("wait 150");

        Assert.True(player.GetComponent<Swimming>().isSwimming);
        // At the surface the hip sits between 0.8 below and 0.2 above the current water height.
        Assert.InRange(player.m_hip.transform.position.y, MapSettings.GetCurrentWaterHeight() - 0.8f, MapSettings.GetCurrentWaterHeight() + 0.2f);
        Key("LeftControl");
        Assert.False(player.input.isCrouching);

        // Lifting the body three units out of the water ends swimming within two waits.
        player.MovePlayer(new Vector3(0f, 3f, 0f), true);
        Run("wait 2");
        Assert.False(player.GetComponent<Swimming>().isSwimming);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void MouseLookRecoilAndAnExplosionsShakeTurnTheCameraAndAHitReddensIt()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f), started: true);
        // Mouse movement made while usingInterface is set leaves both look transforms facing
        // forward.
        Player.usingInterface = true;
        Run("mouse 300 300", "wait 1");
        Player.usingInterface = false;
        Assert.Equal(Vector3.forward, player.playerDir.forward);
        Assert.Equal(Vector3.forward, player.yRot.forward);
        // After the blocked move to (300,300), moving to (300,500) pitches the view by -20
        // degrees. That works out to 0.1 degree for each of the 200 units of y.
        Run("mouse 300 500", "wait 1");
        Assert.Equal(-20f, Vector3.SignedAngle(Vector3.forward, player.yRot.forward, Vector3.right), 1);

        // The recoil's curve rises linearly to 1 at 0.2. Twenty waits later the yaw has risen by
        // about 3 degrees and the pitch has gone from -20 to about -23.
        player.GetComponentInChildren<TABG.CameraRecoil>().AddRecoil(new Vector2(10f, 10f), AnimationCurve.Linear(0f, 0f, 0.2f, 1f));
        Run("wait 20");
        Assert.InRange(player.xRot.eulerAngles.y, 2.5f, 3.5f);
        Assert.InRange(Vector3.SignedAngle(Vector3.forward, player.yRot.forward, player.xRot.right), -23.5f, -22.5f);

        // A damage payload is the target, the sender (7), a float that becomes the new health, a
        // byte and a three-byte array. Writing 70 leaves health at 70.
        NetworkTests.ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write(Me);
            w.Write((byte)7);
            w.Write(70f);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        });
        Assert.True(player.GetComponent<DamageEffects>().damageValue > 0f);
        Assert.Equal(70f, player.m_playerDeath.health);
        Transform rig = player.m_cameraMovement.transform;
        // The shake source is three units in front of the camera rig. The rig must be knocked more
        // than a degree off forward, then settle back below 0.5 degrees within 100 waits.
        Add<AddScreenShake>("Explosion", null, rig.position + Vector3.forward * 3f).DoShake();
        Run("wait 1");
        Assert.True(Vector3.Angle(rig.forward, Vector3.forward) > 1f);
        Run("wait 100");
        Assert.True(Vector3.Angle(rig.forward, Vector3.forward) < 0.5f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void BlindingLightStunsTheScreenAndAFadeTurnsItBlack()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        StunEffect stun = player.m_playerCamera.GetComponent<StunEffect>();
        FadeToBlack fade = player.m_playerCamera.GetComponent<FadeToBlack>();
        // The fade image starts clear, so an alpha of 1 at the end can only come from the visual
        // effect.
        fade.image.color = Color.clear;
        BlindingLightEffect flash = Make<BlindingLightEffect>("Flash");
        flash.amount = 2f;
        // Each curve is 1 at zero and falls to 0 at 90 degrees, 90 degrees or 50 units. A flash
        // placed head-on at five units therefore stays near full strength on all three curves.
        flash.aoeCurve = AnimationCurve.Linear(0f, 1f, 90f, 0f);
        flash.lookAtCurve = AnimationCurve.Linear(0f, 1f, 90f, 0f);
        flash.rangeCurve = AnimationCurve.Linear(0f, 1f, 50f, 0f);
        Run("wait 2");

        Transform view = player.m_playerCamera.transform;
        // Places the flash five units in front of the camera, turned to face it.
        flash.transform.SetPositionAndRotation(view.position + view.forward * 5f, Quaternion.LookRotation(-view.forward));
        flash.Blind();
        Run("wait 1");
        // The stun image becomes fully opaque one wait after the flash. After 60 more waits it is
        // fading but not yet clear.
        Assert.Equal(1f, stun.image.color.a);
        Run("wait 60");
        Assert.InRange(stun.image.color.a, 0.01f, 0.99f);

        // Visual effect 3 with value 1 is expected to bring the fade image to full alpha within 60
        // waits.
        player.GetComponentInChildren<VisualEffects>().AddVisualEffect(3, 1f);
        Run("wait 60");
        Assert.Equal(1f, fade.image.color.a, 3);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void LaunchPadThrowsThePlayerUpAndShakesTheCamera()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        BoxCollider pad = Make<BoxCollider>("Launch Pad");
        pad.size = new Vector3(2f, 0.2f, 2f);
        // The pad lies three units ahead along +z. With no mouse turn the player faces that way,
        // so holding W walks onto the pad.
        pad.transform.position = new Vector3(0f, 150f, 3f);
        JumpPlatform platform = pad.gameObject.AddComponent<JumpPlatform>();
        platform.force = 1f;
        platform.forceOverTime = 1f;
        pad.gameObject.AddComponent<AddScreenShake>();
        Run("key W down");
        // Polls once per wait for up to 100 waits, stopping as soon as the hip rises faster than
        // 20. The check below fails if the pad never launches the player.
        for (int i = 0; i < 100 && HipOf(player).velocity.y < 20f; i++)
        {
            Run("wait 1");
        }
        Run("key W up");

        Assert.True(HipOf(player).velocity.y > 20f);
        // The screen shake on the pad must set the camera's wobble moving at the launch.
        Assert.True(player.m_cameraMovement.GetComponent<WobbleShake>().velocity.magnitude > 0.1f);
        Run("wait 20");
        Assert.True(player.m_hip.transform.position.y > 155f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void JetpackLiftsTheBodyAndKatanaDashThrowsItAlongTheView()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        JetPack jetpack = Add<JetPack>("Jetpack", player.m_torso.transform);
        // The katana hangs under the right hand. It is kinematic and held through OnHold before
        // KatanaDash is added, so the dash starts from a held item.
        GameObject katana = Child("Katana", player.m_rightHand.transform, typeof(Rigidbody), typeof(DragHandler), typeof(HoldableObject));
        katana.GetComponent<Rigidbody>().isKinematic = true;
        katana.GetComponent<HoldableObject>().OnHold(player);
        KatanaDash dash = katana.AddComponent<KatanaDash>();
        dash.direction = KatanaDash.Dir.PlayerForward;
        dash.dashForce = 200f;
        // A constant curve of 1 over 0.2 applies the full dashForce for that whole time.
        dash.curve = AnimationCurve.Linear(0f, 1f, 0.2f, 1f);
        Run("wait 10");

        for (int i = 0; i < 10; i++)
        {
            // Ten uses, one per wait, must lift the hip over two units and keep it off the ground
            // for at least 0.5.
            jetpack.Use(HipOf(player), Vector3.zero);
            Run("wait 1");
        }
        Assert.True(player.m_hip.transform.position.y > 152f);
        Assert.True(player.standingData.sinceGrounded >= 0.5f);

        // Waits for the body to land before measuring the dash.
        Run("wait 100");
        Vector3 start = player.m_hip.transform.position;
        // PlayerForward with no mouse turn is +z. The hip must move more than two units along it
        // within 12 waits.
        dash.DoDash();
        Run("wait 12");
        Assert.True(player.m_hip.transform.position.z > start.z + 2f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void TheServersHitsTakeHealthALethalOneDownsThePlayerWhoThenDies()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f), started: true);
        Joins(7, false, new Vector3(3f, 151f, 0f));
        // Each hit comes from player 7, the rival who joined above. The float sets health directly
        // rather than subtracting from it.
        void Health(float health) => NetworkTests.ServerSends(EventCode.PLAYER_DAMAGE, w =>
        {
            w.Write(Me);
            w.Write((byte)7);
            w.Write(health);
            w.Write((byte)0);
            w.Write(new byte[] { 0, 0, 127 });
        });

        Health(50f);
        Run("wait 60");
        Assert.Equal(50f, player.m_playerDeath.health);
        // The HUD bar is read to one decimal place: health 50 fills it half way.
        Assert.Equal(0.5f, InventoryUI.instance.transform.Find("Health").GetComponent<HealthBarHandler>().bar.fillAmount, 1);
        // Zero health downs the player but does not kill them. Strength drops to 0 and
        // animationState becomes 7.
        Health(0f);
        Assert.True(player.m_playerDeath.isDown);
        Assert.False(player.m_playerDeath.dead);
        Assert.Equal(0f, player.GetComponent<Strength>().strength);
        Assert.Equal(7, player.anim.animationState);

        // Death only comes from this separate event, and it sets animationState to -2.
        NetworkTests.ServerSends(EventCode.PLAYER_DEAD, w =>
        {
            w.Write(Me);
            w.Write((byte)7);
            w.Write(byte.MaxValue);
            w.Write((byte)0);
            w.Write(7);
            w.Write(false);
        });
        Assert.True(player.m_playerDeath.dead);
        Assert.Equal(-2, player.anim.animationState);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void SlowHoverAndPullEffectsMoveTheBody()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        Joins(7, false, new Vector3(3f, 151f, 0f));
        Run("key W down", "wait 60");
        float walk = HipOf(player).velocity.z;
        // A slow of 0.5 for 2 is expected to cut the walk to 35–45% of its earlier speed. By 160
        // waits the slow has worn off and the speed is back within 10% of the walk.
        Effect(Me, PlayerEffectType.MovementSlow, 0.5f, 2f);
        Run("wait 60");
        Assert.InRange(HipOf(player).velocity.z, walk * 0.35f, walk * 0.45f);
        Run("wait 100");
        Assert.InRange(HipOf(player).velocity.z, walk * 0.9f, walk * 1.1f);
        Run("key W up", "wait 50");

        // Hover lifts the hip above 151.3 while the body still counts as grounded.
        Effect(Me, PlayerEffectType.Hover, 1f, 1f);
        Run("wait 30");
        Assert.True(player.m_hip.transform.position.y > 151.3f);
        Assert.True(player.standingData.isGrounded);

        NetworkTests.ServerSends(EventCode.APPLY_EFFECT, w =>
        {
            w.Write(Me);
            // A vector effect carries a Vector3 after the type in place of the amount and
            // duration. A pull of (40,0,0) drives the body along +x within eight waits.
            w.Write((byte)WeaponEffect.PlayerEffectVector3);
            w.Write((byte)7);
            w.Write((byte)PlayerEffectType.PullPlayer);
            NetworkTests.WriteV3(w, new Vector3(40f, 0f, 0f));
        });
        Run("wait 8");
        Assert.True(HipOf(player).velocity.x > 1f);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void FireBurnsPoisonNeverKillsAFullStormChargeZapsForItsSenderAndTheSendersTicksMarkTheHits()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f), started: true);
        Joins(7, false, new Vector3(3f, 151f, 0f));

        // Even 500 poison leaves health at 0.9 without downing the player.
        Effect(Me, PlayerEffectType.Poison, 500f, 1f);
        Run("wait 60");
        Assert.Equal(0.9f, player.m_playerDeath.health, 3);
        Assert.False(player.m_playerDeath.isDown);

        // Health is restored to 100 first, so the fire damage is measured from full health.
        player.m_playerDeath.AssignNewHealth(100f, false);
        Effect(Me, PlayerEffectType.Fire, 500f, 1f);
        Run("wait 60");
        Assert.True(player.m_playerDeath.health <= 0f);

        Player rival = PhotonServerHandler.instance.GetPlayer(7).PlayerObject.GetComponent<Player>();
        // The local player is the sender here. The first 0.6 storm charge does no damage; the
        // second reaches a full charge, which takes 25 of the rival's 100 health at once, with no
        // wait, and empties the charge.
        Effect(7, PlayerEffectType.Storm, 0.6f, 0f, Me);
        Run("wait 1");
        Assert.Equal(100f, rival.m_playerDeath.health);
        Effect(7, PlayerEffectType.Storm, 0.6f, 0f, Me);
        Assert.Equal(75f, rival.m_playerDeath.health, 3);
        Assert.Equal(0f, rival.GetComponentInChildren<PlayerChargedEffectHandler>().zapCharge.chargeAmount);

        // Poison sent by the local player onto the rival marks the hit on the sender's own screen,
        // and the first mark takes this color.
        Effect(7, PlayerEffectType.Poison, 50f, 1f, Me);
        Run("wait 30");
        Assert.Equal(new Color(0.2509804f, 1f, 0.3137255f), player.GetComponentInChildren<Hitmark>().markObject[0].trans.GetComponent<Image>().color);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void AimingDownSightsMovesTheCameraOntoTheSightExceptWhileProne()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        // The sight sits 0.1 up and 0.3 forward of the right hand and becomes the weapon's aim
        // point, with a field of view of 40.
        Transform sight = Child("Sight", player.m_rightHand.transform, new Vector3(0f, 0.1f, 0.3f)).transform;
        player.m_weaponHandler.gunADS = sight;
        player.m_weaponHandler.ADSFOV = 40f;
        Camera camera = player.m_playerCamera.GetComponent<Camera>();

        // Holding mouse button 1 aims: within 30 waits the camera is within 0.05 of the sight and
        // the field of view is 40.
        Run("button 1 down", "wait 30");
        Assert.True(player.input.IsADS);
        Assert.True(Vector3.Distance(camera.transform.position, sight.position) < 0.05f);
        Assert.Equal(40f, camera.fieldOfView, 1);

        // Going prone drops aiming even though the button is still held. The camera returns to its
        // local origin and the field of view returns to 60.
        Key("Z");
        Run("wait 30");
        Assert.False(player.input.IsADS);
        Assert.True(camera.transform.localPosition.magnitude < 0.01f);
        Assert.Equal(60f, camera.fieldOfView, 1);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void StatsThatAddHealthGrowTheBodyAndItsMassesAndCutItsKnockback()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        Blessing_CharacterStats blessing = Add<Blessing_CharacterStats>("Blessing", player.transform);
        blessing.stats = new CharacterStatMods { healthAdd = 1f };
        Run("wait 1");

        // Health gain of 1 scales the body as 1 + (2^0.7 − 1) × 0.5 = 1 + (1.6245 − 1) × 0.5 ≈
        // 1.312. The hip mass takes the same value, and self-knockback is halved to 0.5.
        float scale = 1f + (Mathf.Pow(2f, 0.7f) - 1f) * 0.5f;
        Assert.Equal(scale, player.transform.localScale.x, 3);
        Assert.Equal(scale, HipOf(player).mass, 3);
        Assert.Equal(0.5f, player.stats.selfKnockbackMultiplier, 3);

        // Destroying the blessing restores both the scale and the hip mass to 1.
        Object.Destroy(blessing.gameObject);
        Run("wait 1");
        Assert.Equal(1f, player.transform.localScale.x, 3);
        Assert.Equal(1f, HipOf(player).mass, 3);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void StepAnimationPushesALimbForwardOnItsStepAndBackOnTheOther()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        GameObject leg = Child("Leg", player.transform, new Vector3(0f, 0.5f, 0f));
        Rigidbody legRig = leg.AddComponent<Rigidbody>();
        legRig.useGravity = false;
        AnimationObject animation = leg.AddComponent<AnimationObject>();
        animation.isLeft = true;
        // Only index 2 carries forces, and 2 is the animation state the walking test expects.
        // Standing still, the leg therefore gets no push.
        animation.animations = new AnimationObject.StepForce[3];
        animation.animations[0] = new AnimationObject.StepForce();
        animation.animations[2] = new AnimationObject.StepForce { forwardForce = new Vector3(0f, 0f, 10f), backForce = new Vector3(0f, 0f, -10f) };
        Run("wait 5");
        Assert.Equal(Vector3.zero, legRig.velocity);

        StepHandler step = player.GetComponent<StepHandler>();
        Run("key W down", "wait 2");
        int forward = 0;
        int back = 0;
        for (int i = 0; i < 60; i++)
        {
            // The leg is marked left, so its speed along z must rise on each wait the step handler
            // is on the left step and fall on each other wait.
            bool left = step.isLeft;
            float before = legRig.velocity.z;
            Run("wait 1");
            Assert.Equal(left, legRig.velocity.z > before);
            forward += left ? 1 : 0;
            back += left ? 0 : 1;
        }
        // Both phases must occur more than 10 times in the 60 waits, which shows the steps
        // alternate.
        Assert.True(forward > 10 && back > 10);
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void ALaunchedPlayerSkydivesSteeredByTheKeysUntilItLands()
    {
        Player player = EnterMatchAt(new Vector3(0f, 150f, 0f));
        // Lifting the body 20 units and adding Jump starts a skydive. Holding D steers it along
        // +x.
        player.MovePlayer(new Vector3(0f, 20f, 0f), true);
        player.gameObject.AddComponent<Jump>();
        Run("key D down", "wait 20");
        Assert.True(player.skyDiving.isSkydiving);
        Assert.True(HipOf(player).velocity.x > 1f);

        Run("wait 300");
        // After landing the skydive ends and its component is disabled, leaving the hip 0.5 to 1.2
        // above the ground's top face at y = 150.
        Assert.False(player.skyDiving.isSkydiving);
        Assert.False(player.skyDiving.enabled);
        Assert.InRange(player.m_hip.transform.position.y, 150.5f, 151.2f);
        ProgramTests.LeaveRun();
    }
}
