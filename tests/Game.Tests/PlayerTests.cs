using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : EngineTest
{
    public PlayerTests()
    {
        TABGInput.PlayerActions.Instance = new TABGInput.PlayerActions();
        GrenadeWheel.sensitivityMultiplier = 1f;
        if (Resources.Load("EquipableDatabase") == null)
        {
            Resources.Register("EquipableDatabase", ScriptableObject.CreateInstance<EquipableDatabase>());
        }
        Make<HaxInput>();
        Make<ManagedFixedUpdateHandler>();
        Make<GlobalCollisionChecker>();
        Water(-50f);
        BoxCollider ground = Make<BoxCollider>("Ground");
        ground.gameObject.layer = LayerMask.NameToLayer("Map");
        ground.size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
    }

    private static void Water(float height)
    {
        GameObject map = new GameObject("Map Settings");
        map.SetActive(false);
        map.AddComponent<MapSettings>().waterHeight = height;
        map.SetActive(true);
    }

    private static GameObject Body<T>(Transform parent, Vector3 localPosition) where T : Component
    {
        GameObject part = Child(typeof(T).Name, parent, localPosition);
        part.AddComponent<T>();
        part.AddComponent<Rigidbody>().isKinematic = true;
        part.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        return part;
    }

    private static void Foot<T>(Transform hip, float x) where T : Component
    {
        GameObject foot = Child(typeof(T).Name, hip, new Vector3(x, -0.9f, 0f));
        foot.AddComponent<T>();
        foot.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.25f);
        foot.AddComponent<CollisionChecker>();
    }

    /// <summary>
    /// The player in its plainest form: one dynamic hip carrying the other parts, the look rig
    /// (camera rig, yaw, pitch, camera) and the components of the player's root.
    /// </summary>
    private static Player Spawn(bool local, Vector3 position)
    {
        if (local)
        {
            GameObject inventory = new GameObject("Inventory UI");
            inventory.SetActive(false);
            InventoryUI.instance = inventory.AddComponent<InventoryUI>();
        }
        Engine.BeginBuild();
        GameObject root = new GameObject(local ? "Player" : "Teammate");
        root.transform.position = position;
        root.AddComponent<HasControl>().hasControl = local;
        GameObject hip = Child("Hip", root.transform, new Vector3(0f, 1.1f, 0f));
        hip.AddComponent<Hip>();
        Rigidbody hipRig = hip.AddComponent<Rigidbody>();
        hipRig.drag = 4f;
        hipRig.angularDrag = 10f;
        Body<Torso>(hip.transform, new Vector3(0f, 0.4f, 0f));
        Body<Head>(hip.transform, new Vector3(0f, 0.8f, 0f));
        Body<HandRight>(hip.transform, new Vector3(0.3f, 0.3f, 0.2f));
        Body<HandLeft>(hip.transform, new Vector3(-0.3f, 0.3f, 0.2f));
        Foot<FootLeft>(hip.transform, -0.15f);
        Foot<FootRight>(hip.transform, 0.15f);
        Child("TabsUnit", root.transform, Vector3.zero);
        Child("Eyes", root.transform, Vector3.zero).AddComponent<Eyes>();
        GameObject rig = Child("Camera Rig", root.transform, new Vector3(0f, 1.9f, 0f));
        rig.AddComponent<CameraMovement>();
        rig.AddComponent<WobbleShake>().movementMultiplier = 1f;
        GameObject xRot = Child("X Rot", rig.transform, Vector3.zero);
        xRot.AddComponent<TABG.RotateByMouseInput>();
        Child("Rotation Target", xRot.transform, new Vector3(0f, 0f, 5f)).AddComponent<RotationTarget>();
        GameObject yRot = Child("Y Rot", xRot.transform, Vector3.zero);
        yRot.AddComponent<TABG.MouseYLook>();
        GameObject camera = Child("Camera", yRot.transform, Vector3.zero);
        camera.AddComponent<Camera>();
        camera.AddComponent<PlayerCamera>();
        camera.AddComponent<StudioListener>();
        camera.AddComponent<IgnoreLocalAxis>();
        Child("Sounds", camera.transform, Vector3.zero).AddComponent<Player2dSFX>();
        Child("Character Camera", root.transform, new Vector3(0f, 2f, -3f)).AddComponent<Camera>().gameObject.AddComponent<UICharacterCamera>();
        GameObject effects = Child("Effects", root.transform, Vector3.zero);
        effects.AddComponent<PlayerEffects>();
        effects.AddComponent<PlayerMovementSlowHandler>();
        effects.AddComponent<PlayerDamageOverTimeHandler>();
        effects.AddComponent<PlayerChargedEffectHandler>().zapCharge.chargeEffect = new GameObject("Zap");
        effects.AddComponent<PlayerHoverEffect>().upForce = 30f;
        effects.AddComponent<PlayerPullEffect>().pullPart = Child("Pull Particles", effects.transform, Vector3.zero).AddComponent<ParticleSystem>();
        effects.AddComponent<PlayerAltFireHandler>();
        root.AddComponent<Player>();
        root.AddComponent<RigidbodyHolder>();
        root.AddComponent<AnimationHandler>();
        root.AddComponent<StandingDataHandler>();
        root.AddComponent<StepHandler>();
        root.AddComponent<Strength>();
        root.AddComponent<RagdollHandler>();
        root.AddComponent<PlayerDeath>();
        root.AddComponent<Sitting>();
        root.AddComponent<Skydiving>().enabled = false;
        root.AddComponent<Swimming>().curve = AnimationCurve.Linear(-1f, 1f, 0.5f, 0f);
        root.AddComponent<Gravity>();
        root.AddComponent<Standing>();
        root.AddComponent<WeaponHandler>();
        root.AddComponent<InteractionHandler>();
        root.AddComponent<MovementDataHandler>();
        root.AddComponent<MovementHandler>();
        root.AddComponent<InputHandler>();
        root.AddComponent<SetAnimationByInput>();
        root.AddComponent<RotationHandler>().rotationTorque = 10f;
        root.AddComponent<DamageEffects>();
        root.AddComponent<PlayerKnockback>();
        root.AddComponent<PhysicsEffects>();
        root.AddComponent<ReachOutBehaviour>();
        root.AddComponent<Resurection>();
        root.AddComponent<CharacterGearHandler>();
        Engine.EndBuild();
        return root.GetComponent<Player>();
    }

    private static Rigidbody HipOf(Player player)
    {
        return player.m_hip.GetComponent<Rigidbody>();
    }

    private static void MoveMouse(float x, float y)
    {
        Input.SetMousePosition(new Vector2(Input.mousePosition.x + x, Input.mousePosition.y + y));
        Frames(1);
    }

    private static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    [Fact]
    public void SpawningFindsTheBodyPartsAndMakesOnlyTheControlledPlayerLocal()
    {
        Player teammate = Spawn(false, new Vector3(3f, 0f, 0f));
        Player player = Spawn(true, Vector3.zero);
        Frames(1);

        Assert.Same(player, Player.localPlayer);
        Assert.Same(player.GetComponentInChildren<Torso>(), player.m_torso);
        Assert.NotNull(player.footLeft);
        Assert.NotNull(player.footRight);
        Assert.Same(player.GetComponentInChildren<TABG.RotateByMouseInput>().transform, player.playerDir);
        Assert.Same(player.GetComponentInChildren<TABG.MouseYLook>().transform, player.yRot);
        Assert.True(player.m_studioListener.enabled);
        Assert.False(teammate.m_studioListener.enabled);
        Assert.Equal(13, player.m_head.gameObject.layer);
        Assert.Equal(0, teammate.m_head.gameObject.layer);
    }

    [Fact]
    public void WalkingFollowsTheLookDirectionAndSprintingIsFaster()
    {
        Player player = Spawn(true, Vector3.zero);
        Frames(10);
        MoveMouse(900f, 0f);
        Assert.Equal(90f, player.playerDir.eulerAngles.y, 1);

        Input.SetKey(KeyCode.W, true);
        Frames(60);
        Vector3 walk = HipOf(player).velocity;
        Assert.Equal(2, player.anim.animationState);
        Key(KeyCode.LeftShift);
        Frames(60);
        Vector3 sprint = HipOf(player).velocity;

        Assert.True(walk.x > 2f && Mathf.Abs(walk.z) < 0.1f);
        Assert.Equal(1, player.anim.animationState);
        Assert.InRange(sprint.x / walk.x, 1.4f, 1.6f);
        Assert.True(Vector3.Angle(player.m_hip.transform.forward, Vector3.right) < 20f);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.S, true);
        Frames(60);
        Assert.False(player.input.isSpringting);
        Assert.Equal(4, player.anim.animationState);
        Assert.True(HipOf(player).velocity.x < -2f);
    }

    [Fact]
    public void AJumpNeedsTheGroundAndCrouchAndProneToggleAndLowerTheBody()
    {
        Player player = Spawn(true, Vector3.zero);
        Frames(30);
        float standing = player.m_hip.transform.position.y;

        Key(KeyCode.Space);
        Frames(5);
        float rising = HipOf(player).velocity.y;
        Key(KeyCode.Space);
        Assert.True(rising > 2f);
        Assert.True(HipOf(player).velocity.y < rising);
        Assert.True(player.m_hip.transform.position.y > standing + 0.4f);
        Assert.Equal(3, player.anim.animationState);
        Frames(40);

        // The stand-in solves no joints, so the knees cannot bend: to let the hip go down, the feet
        // stand on the ground as bodies of their own.
        foreach (CollisionChecker foot in player.GetComponentsInChildren<CollisionChecker>())
        {
            foot.gameObject.AddComponent<Rigidbody>();
        }
        Key(KeyCode.LeftControl);
        Frames(40);
        float crouching = player.m_hip.transform.position.y;
        Assert.Equal(6, player.anim.animationState);
        Key(KeyCode.Z);
        Frames(40);
        Assert.Equal(5, player.anim.animationState);
        Assert.False(player.input.isCrouching);
        Assert.True(player.m_hip.transform.position.y < crouching - 0.2f);
        Assert.True(crouching < standing - 0.2f);
        Key(KeyCode.Space);
        Assert.False(player.input.isProne);
    }

    [Fact]
    public void BalanceTurnsATiltedBodyUprightUnlessTheTaserHasKnockedItDown()
    {
        Make<GlobalBalance>();
        Player player = Spawn(true, Vector3.zero);
        player.m_hip.gameObject.AddComponent<Balance>();
        Frames(5);
        player.m_hip.transform.rotation = Quaternion.Euler(0f, 0f, 60f);
        Frames(40);
        Assert.InRange(Vector3.Angle(player.m_hip.transform.up, Vector3.up), 0f, 3f);

        Taser taser = Make<Taser>();
        taser.DoEffect(player.m_hip.transform, 1f);
        player.m_hip.transform.rotation = Quaternion.Euler(0f, 0f, 60f);
        HipOf(player).angularVelocity = Vector3.zero;
        Frames(2);
        Assert.Equal(0f, player.GetComponent<Strength>().strength);
        Assert.True(HipOf(player).angularVelocity.magnitude > 0.1f);
        Frames(190);
        Assert.Equal(0f, player.GetComponent<Strength>().strength);
        Frames(100);
        Assert.Equal(1f, player.GetComponent<Strength>().strength);
    }

    [Fact]
    public void SwimmingFloatsTheBodyAtTheSurfaceAndBlocksCrouching()
    {
        Player player = Spawn(true, new Vector3(0f, -4f, 300f));
        Water(0f);
        Frames(150);

        Assert.True(player.GetComponent<Swimming>().isSwimming);
        Assert.InRange(player.m_hip.transform.position.y, -0.8f, 0.2f);
        Key(KeyCode.LeftControl);
        Assert.False(player.input.isCrouching);

        player.MovePlayer(new Vector3(0f, 1.2f, 0f));
        Frames(2);
        Assert.False(player.GetComponent<Swimming>().isSwimming);
    }

    [Fact]
    public void MouseLookRecoilAndDamageShakeTurnTheCamera()
    {
        Player player = Spawn(true, Vector3.zero);
        TABG.CameraRecoil recoil = player.m_cameraMovement.gameObject.AddComponent<TABG.CameraRecoil>();
        recoil.xRotation = player.xRot;
        Frames(2);
        Player.usingInterface = true;
        MoveMouse(300f, 300f);
        Player.usingInterface = false;
        Assert.Equal(Vector3.forward, player.playerDir.forward);
        Assert.Equal(Vector3.forward, player.yRot.forward);
        MoveMouse(0f, 200f);
        Assert.Equal(-20f, Vector3.SignedAngle(Vector3.forward, player.yRot.forward, Vector3.right), 1);

        recoil.AddRecoil(new Vector2(10f, 10f), AnimationCurve.Linear(0f, 0f, 0.2f, 1f));
        Frames(20);
        Assert.InRange(player.xRot.eulerAngles.y, 2.5f, 3.5f);
        Assert.InRange(Vector3.SignedAngle(Vector3.forward, player.yRot.forward, player.xRot.right), -23.5f, -22.5f);

        Transform rig = player.m_cameraMovement.transform;
        player.m_playerDeath.TakeDamage(Vector3.forward * 30f, player.m_head.transform.position);
        Frames(3);
        Assert.True(Vector3.Angle(rig.forward, Vector3.forward) > 1f);
        Assert.True(player.GetComponent<DamageEffects>().damageValue > 0f);
        Assert.Equal(100f - 30f * 0.65f, player.m_playerDeath.health, 3);
        Frames(100);
        Assert.True(Vector3.Angle(rig.forward, Vector3.forward) < 0.5f);
    }

    [Fact]
    public void BlindingLightStunsTheScreenAndAFadeTurnsItBlack()
    {
        Player player = Spawn(true, Vector3.zero);
        GameObject screen = Child("Screen Effects", player.transform, Vector3.zero);
        StunEffect stun = screen.AddComponent<StunEffect>();
        stun.image = Make<Image>("Stun");
        FadeToBlack fade = screen.AddComponent<FadeToBlack>();
        fade.image = Make<Image>("Black");
        fade.image.color = Color.clear;
        screen.AddComponent<VisualEffects>();
        BlindingLightEffect flash = Make<BlindingLightEffect>("Flash");
        flash.transform.position = new Vector3(0f, 1.9f, 5f);
        flash.transform.rotation = Quaternion.LookRotation(Vector3.back);
        flash.amount = 2f;
        flash.aoeCurve = AnimationCurve.Linear(0f, 1f, 90f, 0f);
        flash.lookAtCurve = AnimationCurve.Linear(0f, 1f, 90f, 0f);
        flash.rangeCurve = AnimationCurve.Linear(0f, 1f, 50f, 0f);
        Frames(2);

        flash.Blind();
        Frames(1);
        Assert.Equal(1f, stun.image.color.a);
        Frames(60);
        Assert.InRange(stun.image.color.a, 0.01f, 0.99f);

        screen.GetComponent<VisualEffects>().AddVisualEffect(3, 1f);
        Frames(60);
        Assert.Equal(1f, fade.image.color.a, 3);
    }

    [Fact]
    public void LaunchPadThrowsThePlayerUpAndShakesTheCamera()
    {
        BoxCollider pad = Make<BoxCollider>("Launch Pad");
        pad.size = new Vector3(2f, 0.2f, 2f);
        pad.transform.position = new Vector3(0f, 0f, 10f);
        JumpPlatform platform = pad.gameObject.AddComponent<JumpPlatform>();
        platform.force = 1f;
        platform.forceOverTime = 1f;
        pad.gameObject.AddComponent<AddScreenShake>();
        Frames(16);
        Player player = Spawn(true, new Vector3(0f, 0f, 10f));
        Frames(3);

        Assert.True(HipOf(player).velocity.y > 20f);
        Assert.True(player.m_cameraMovement.GetComponent<WobbleShake>().velocity.magnitude > 0.1f);
        Frames(20);
        Assert.True(player.m_hip.transform.position.y > 5f);
    }

    [Fact]
    public void JetpackLiftsTheBodyAndKatanaDashThrowsItAlongTheView()
    {
        Make<ManagedUpdateHandler>();
        Player player = Spawn(true, Vector3.zero);
        JetPack jetpack = Child("Jetpack", player.m_torso.transform, Vector3.zero).AddComponent<JetPack>();
        GameObject katana = Child("Katana", player.m_rightHand.transform, Vector3.zero);
        katana.AddComponent<Rigidbody>().isKinematic = true;
        katana.AddComponent<DragHandler>();
        katana.AddComponent<HoldableObject>().OnHold(player);
        KatanaDash dash = katana.AddComponent<KatanaDash>();
        dash.direction = KatanaDash.Dir.PlayerForward;
        dash.dashForce = 200f;
        dash.curve = AnimationCurve.Linear(0f, 1f, 0.2f, 1f);
        Frames(30);

        for (int i = 0; i < 10; i++)
        {
            jetpack.Use(HipOf(player), Vector3.zero);
            Frames(1);
        }
        Assert.True(player.m_hip.transform.position.y > 2f);
        Assert.True(player.standingData.sinceGrounded >= 0.5f);

        Frames(100);
        Vector3 start = player.m_hip.transform.position;
        dash.DoDash();
        Frames(12);
        Assert.True(player.m_hip.transform.position.z > start.z + 2f);
    }

    [Fact]
    public void HitsTakeHealthALethalOneDownsTheTeammateWhoThenDiesAndIsRemoved()
    {
        Spawn(true, Vector3.zero);
        Player teammate = Spawn(false, new Vector3(3f, 0f, 0f));
        Damagable torso = teammate.m_torso.gameObject.AddComponent<Damagable>();
        Frames(2);

        torso.TakeDamage(Vector3.up * 50f, torso.transform.position);
        Assert.Equal(100f - 50f * 0.65f, teammate.m_playerDeath.health, 3);
        torso.TakeDamage(Vector3.up * 200f, torso.transform.position);
        Assert.True(teammate.m_playerDeath.isDown);
        Assert.False(teammate.m_playerDeath.dead);
        Frames(1);
        Assert.Equal(0f, teammate.GetComponent<Strength>().strength);
        Frames(1);

        Assert.True(teammate.m_playerDeath.dead);
        Assert.Equal(-2, teammate.anim.animationState);
        Frames(510);
        Assert.True(teammate == null);
    }

    [Fact]
    public void InteractingWithADownedTeammateRevivesThemWithTheProgressBar()
    {
        Player player = Spawn(true, Vector3.zero);
        player.gameObject.AddComponent<Healing>();
        player.gameObject.AddComponent<AltarReviveHandler>();
        player.gameObject.AddComponent<DefuseBombBehaviour>();
        Player teammate = Spawn(false, new Vector3(0f, 0f, 2f));
        HipOf(teammate).isKinematic = true;
        ProgressBar bar = Make<ProgressBar>("Progress Bar");
        bar.bar = Make<Image>("Bar");
        bar.barBackground = Make<Image>("Background");
        bar.text = Make<TextMeshProUGUI>("Text");
        bar.cancelText = Make<TextMeshProUGUI>("Cancel");
        Frames(2);
        teammate.m_playerDeath.health = 40f;
        teammate.m_playerDeath.Kill();

        Key(KeyCode.E);
        Frames(10);
        Assert.True(player.m_resurection.isRessing);
        Assert.Equal("HELPING FRIEND UP", bar.text.text);
        Assert.InRange(bar.bar.fillAmount, 0.4f, 1f);
        Frames(150);

        Assert.False(teammate.m_playerDeath.isDown);
        Assert.Equal(15f, teammate.m_playerDeath.health);
        Assert.False(player.m_resurection.isRessing);
        Assert.Equal(0f, bar.bar.fillAmount);

        teammate.m_playerDeath.Kill();
        Frames(60);
        Key(KeyCode.E);
        Assert.True(player.m_resurection.isRessing);
        player.MovePlayer(new Vector3(0f, 1f, -10f));
        Frames(2);
        Assert.False(player.m_resurection.isRessing);
        Assert.True(teammate.m_playerDeath.isDown);
    }

    [Fact]
    public void SlowHoverAndPullEffectsMoveTheBody()
    {
        Player player = Spawn(true, Vector3.zero);
        PlayerEffects effects = player.playerEffects;
        Frames(2);
        Input.SetKey(KeyCode.W, true);
        Frames(60);
        float walk = HipOf(player).velocity.z;
        effects.CallNetworkedMiscEffect(PlayerEffectType.MovementSlow, 0.5f, 2f);
        Frames(60);
        Assert.InRange(HipOf(player).velocity.z, walk * 0.35f, walk * 0.45f);
        Frames(100);
        Assert.InRange(HipOf(player).velocity.z, walk * 0.9f, walk * 1.1f);
        Input.SetKey(KeyCode.W, false);

        effects.CallNetworkedMiscEffect(PlayerEffectType.Hover, 1f, 1f);
        Frames(30);
        Assert.True(player.m_hip.transform.position.y > 1.3f);
        Assert.True(player.standingData.isGrounded);

        effects.CallNetworkedMiscEffect(PlayerEffectType.PullPlayer, new Vector3(40f, 0f, 0f));
        Frames(10);
        Assert.True(HipOf(player).velocity.x > 1f);
    }

    [Fact]
    public void FireBurnsToDeathPoisonNeverKillsAndAFullStormChargeZaps()
    {
        Spawn(true, Vector3.zero);
        Player teammate = Spawn(false, new Vector3(3f, 0f, 0f));
        Player other = Spawn(false, new Vector3(-3f, 0f, 0f));
        Frames(2);

        AddPlayerEffect poison = Make<AddPlayerEffect>("Poison Dart");
        poison.effectType = PlayerEffectType.Poison;
        poison.amount = 500f;
        poison.duration = 1f;
        poison.DoEffect(teammate.m_hip.transform, 1f);
        Frames(60);
        Assert.Equal(0.9f, teammate.m_playerDeath.health, 3);
        Assert.False(teammate.m_playerDeath.isDown);

        teammate.playerEffects.CallNetworkedMiscEffect(PlayerEffectType.Fire, 500f, 1f);
        Frames(60);
        Assert.True(teammate.m_playerDeath.dead);

        other.playerEffects.CallNetworkedMiscEffect(PlayerEffectType.Storm, 0.6f, 0f);
        Frames(1);
        Assert.Equal(100f, other.m_playerDeath.health);
        other.playerEffects.CallNetworkedMiscEffect(PlayerEffectType.Storm, 0.6f, 0f);
        Assert.Equal(75f, other.m_playerDeath.health, 3);
        Assert.Equal(0f, other.GetComponentInChildren<PlayerChargedEffectHandler>().zapCharge.chargeAmount);
    }

    [Fact]
    public void AimingDownSightsMovesTheCameraOntoTheSightExceptWhileProne()
    {
        Player player = Spawn(true, Vector3.zero);
        Transform sight = Child("Sight", player.m_rightHand.transform, new Vector3(0f, 0.1f, 0.3f)).transform;
        player.m_weaponHandler.gunADS = sight;
        player.m_weaponHandler.ADSFOV = 40f;
        Camera camera = player.m_playerCamera.GetComponent<Camera>();
        Frames(2);

        Input.SetKey(KeyCode.Mouse1, true);
        Frames(30);
        Assert.True(player.input.IsADS);
        Assert.True(Vector3.Distance(camera.transform.position, sight.position) < 0.05f);
        Assert.Equal(40f, camera.fieldOfView, 1);

        Key(KeyCode.Z);
        Frames(30);
        Assert.False(player.input.IsADS);
        Assert.True(camera.transform.localPosition.magnitude < 0.01f);
        Assert.Equal(60f, camera.fieldOfView, 1);
    }

    [Fact]
    public void StatsThatAddHealthGrowTheBodyAndItsMassesAndCutItsKnockback()
    {
        Player player = Spawn(true, Vector3.zero);
        player.gameObject.AddComponent<RigidbodyToggler>();
        Frames(1);
        Blessing_CharacterStats blessing = Child("Blessing", player.transform, Vector3.zero).AddComponent<Blessing_CharacterStats>();
        blessing.stats = new CharacterStatMods { healthAdd = 1f };
        Frames(1);

        float scale = 1f + (Mathf.Pow(2f, 0.7f) - 1f) * 0.5f;
        Assert.Equal(scale, player.transform.localScale.x, 3);
        Assert.Equal(scale, HipOf(player).mass, 3);
        Assert.Equal(0.5f, player.stats.selfKnockbackMultiplier, 3);

        Object.Destroy(blessing.gameObject);
        Frames(1);
        Assert.Equal(1f, player.transform.localScale.x, 3);
        Assert.Equal(1f, HipOf(player).mass, 3);
    }

    [Fact]
    public void StepAnimationPushesALimbForwardOnItsStepAndBackOnTheOther()
    {
        Make<GlobalAnimationObject>();
        Player player = Spawn(true, Vector3.zero);
        Frames(2);
        GameObject leg = Child("Leg", player.transform, new Vector3(0f, 0.5f, 0f));
        Rigidbody legRig = leg.AddComponent<Rigidbody>();
        legRig.useGravity = false;
        AnimationObject animation = leg.AddComponent<AnimationObject>();
        animation.isLeft = true;
        animation.animations = new AnimationObject.StepForce[3];
        animation.animations[0] = new AnimationObject.StepForce();
        animation.animations[2] = new AnimationObject.StepForce { forwardForce = new Vector3(0f, 0f, 10f), backForce = new Vector3(0f, 0f, -10f) };
        Frames(5);
        Assert.Equal(Vector3.zero, legRig.velocity);

        StepHandler step = player.GetComponent<StepHandler>();
        Input.SetKey(KeyCode.W, true);
        Frames(2);
        int forward = 0;
        int back = 0;
        for (int i = 0; i < 60; i++)
        {
            bool left = step.isLeft;
            float before = legRig.velocity.z;
            Frames(1);
            Assert.Equal(left, legRig.velocity.z > before);
            forward += left ? 1 : 0;
            back += left ? 0 : 1;
        }
        Assert.True(forward > 10 && back > 10);
    }

    [Fact]
    public void ALaunchedPlayerSkydivesSteeredByTheKeysUntilItLands()
    {
        Player player = Spawn(true, new Vector3(0f, 20f, 0f));
        Frames(1);
        player.gameObject.AddComponent<Jump>();
        Input.SetKey(KeyCode.D, true);
        Frames(20);
        Assert.True(player.skyDiving.isSkydiving);
        Assert.True(HipOf(player).velocity.x > 1f);

        Frames(300);
        Assert.False(player.skyDiving.isSkydiving);
        Assert.False(player.skyDiving.enabled);
        Assert.InRange(player.m_hip.transform.position.y, 0.5f, 1.2f);
    }
}
