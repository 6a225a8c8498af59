/*
 * Checks the game's sound components against the FMOD runtime. Each fact builds its objects, then
 * drives them with direct calls, engine frames, program waits or key input. It then checks one of
 * four things: the event paths recorded in RuntimeManager.PlayedOneShots, the parameters of
 * emitters and event instances, the bank table read by reflection, or the live instance table read
 * by reflection. The constructor empties the shared one-shot list, so the ordered path asserts see
 * only the current fact's sounds. The private helpers build what the facts share: inactive
 * components, child emitters, area tags, falling weapons, feet, bullets and a bare local player.
 * The facts that enter a match call ProgramTests.LeaveRun before they end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using Landfall.Network;
using Sonigon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class AudioTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance for every fact, so this runs before each one. PlayedOneShots is
    /// static and outlives instances. Without the Clear, Played() would also hold earlier facts'
    /// paths, and every exact-sequence assert would fail.
    /// </summary>
    public AudioTests()
    {
        RuntimeManager.PlayedOneShots.Clear();
    }

    /// <summary>
    /// The GameObject is deactivated before AddComponent, so Unity holds back the component's Awake
    /// and OnEnable until SetActive(true). Callers use that gap to set private fields first, for
    /// example the bank list or the grenade event paths.
    /// </summary>
    private static T MakeInactive<T>(string name) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Keeps the order in which the one-shots were played, which the Assert.Equal sequence checks
    /// depend on.
    /// </summary>
    private static List<string> Played()
    {
        return RuntimeManager.PlayedOneShots.Select(o => o.Path).ToList();
    }

    /// <summary>
    /// Creates a separate child GameObject named after the event path. Parenting it under the
    /// tested component makes the emitter move with it. Its Event is the path the parameter asserts
    /// later read back.
    /// </summary>
    private static StudioEventEmitter Emitter(Component parent, string path)
    {
        StudioEventEmitter emitter = new GameObject(path).AddComponent<StudioEventEmitter>();
        emitter.transform.SetParent(parent.transform);
        emitter.Event = path;
        return emitter;
    }

    /// <summary>
    /// The same input of 5 reads back differently per method: PlayStep stores an Intensity of 0.8,
    /// while PlayLand stores 0.5. With 2.5 and no sprint, the last PlayStep gives an Intensity of
    /// 0.4 and an IsSprinting of 0.
    /// </summary>
    [Fact]
    public void FootstepJumpAndLandingPlayTheirEmittersWithSurfaceIntensityAndSprint()
    {
        SonigonPlayerSounds sounds = Make<SonigonPlayerSounds>("Player");
        sounds.soundStep = Emitter(sounds, "event:/Player/Step");
        sounds.soundJump = Emitter(sounds, "event:/Player/Jump");
        sounds.soundLand = Emitter(sounds, "event:/Player/Land");
        sounds.soundFalling = Emitter(sounds, "event:/Player/Falling");
        Frames(1);

        // The surface tag "Metal_Thin" turns into the MaterialTag code 9 expected on the step
        // emitter.
        sounds.PlayStep(SonigonStaticTagConversion.TagNameToTagInt("Metal_Thin"), 5f, true);
        sounds.PlayJump();
        // The terrain layer "Snow_Cliff" turns into the code 5 that the land emitter is expected
        // to carry.
        sounds.PlayLand(SonigonStaticTagConversion.TerrainLayerNameToTagInt("Snow_Cliff"), 5f);

        Assert.True(sounds.soundStep.IsPlaying());
        Assert.Equal(1f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "IsSprinting"));
        Assert.Equal(0.8f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "Intensity"), 4);
        Assert.Equal(9f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "MaterialTag"));
        Assert.True(sounds.soundJump.IsPlaying());
        Assert.True(sounds.soundLand.IsPlaying());
        Assert.Equal(0.5f, SonigonFmodHelper.GetParameterValue(sounds.soundLand, "Intensity"), 4);
        Assert.Equal(5f, SonigonFmodHelper.GetParameterValue(sounds.soundLand, "MaterialTag"));
        // None of the three calls touches the falling emitter, so it stays stopped.
        Assert.False(sounds.soundFalling.IsPlaying());

        sounds.PlayStep(0, 2.5f, false);
        Assert.Equal(0f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "IsSprinting"));
        Assert.Equal(0.4f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "Intensity"), 4);
    }

    /// <summary>
    /// Only fixes the mapping tables by example. Note that the code 0 is shared by a lower-case
    /// "stone", a null tag, several layer names and unknown tags, so 0 cannot tell a miss from a
    /// real match.
    /// </summary>
    [Fact]
    public void SurfaceTagsAndTerrainLayersMapToMaterialCodesAndOldGroundIds()
    {
        Assert.Equal(3, SonigonStaticTagConversion.TagNameToTagInt("Asphalt"));
        Assert.Equal(11, SonigonStaticTagConversion.TagNameToTagInt("Wood"));
        Assert.Equal(7, SonigonStaticTagConversion.TagNameToTagInt("Metal"));
        Assert.Equal(13, SonigonStaticTagConversion.TagNameToTagInt("Meat"));
        Assert.Equal(0, SonigonStaticTagConversion.TagNameToTagInt("stone"));
        Assert.Equal(0, SonigonStaticTagConversion.TagNameToTagInt(null));

        Assert.Equal(0, SonigonStaticTagConversion.TerrainLayerNameToTagInt("GrassSand"));
        Assert.Equal(6, SonigonStaticTagConversion.TerrainLayerNameToTagInt("SandStone"));
        Assert.Equal(5, SonigonStaticTagConversion.TerrainLayerNameToTagInt("Snow_Stone"));
        // An upper-case "STONE" part still maps here (to 3), while "SandStone" and "Snow_Stone"
        // map to 6 and 5. The layer name as a whole decides the code, not just its stone part.
        Assert.Equal(3, SonigonStaticTagConversion.TerrainLayerNameToTagInt("Cliff_STONE"));
        Assert.Equal(0, SonigonStaticTagConversion.TerrainLayerNameToTagInt("Dirt"));

        Assert.Equal(6, TagToGroundID.GetGroundID("Asphalt"));
        Assert.Equal(5, TagToGroundID.GetGroundID("Water"));
        Assert.Equal(3, TagToGroundID.GetGroundID("Metal_Fence"));
        Assert.Equal(2, TagToGroundID.GetGroundID("Wood"));
        Assert.Equal(4, TagToGroundID.GetGroundID("Meat"));
        // "Sand" and "Unknown" both give ground id 0, just as a miss would.
        Assert.Equal(0, TagToGroundID.GetGroundID("Sand"));
        Assert.Equal(0, TagToGroundID.GetGroundID("Unknown"));
    }

    [Fact]
    public void BankManagerLoadsItsBanksWhileEnabledAndUnloadsThemWhenDisabled()
    {
        // Reaches the public static LoadedBanks dictionary of the StudioState type in
        // RuntimeManager's assembly by name. Assembly.GetType returns null for an unknown name, so
        // renaming that type makes this line throw a NullReferenceException.
        Dictionary<string, int> loaded = (Dictionary<string, int>)typeof(RuntimeManager).Assembly
            .GetType("FMOD.StandIn.StudioState").GetField("LoadedBanks").GetValue(null);
        SonigonFmodBankManager manager = MakeInactive<SonigonFmodBankManager>("Banks");
        // The bank names are unique to this fact, so banks loaded by other facts cannot already be
        // in the shared dictionary.
        SetField(manager, "banksToPreload", new[] { "AudioTests.Voices", "AudioTests.Voices.assets" });
        Assert.False(loaded.ContainsKey("AudioTests.Voices"));

        manager.gameObject.SetActive(true);
        // Each preloaded bank is expected once, with a value of 1, as soon as the object becomes
        // active.
        Assert.Equal(1, loaded["AudioTests.Voices"]);
        Assert.Equal(1, loaded["AudioTests.Voices.assets"]);

        // Disabling only the component, not its GameObject, is enough to drop both entries from
        // the table.
        manager.enabled = false;
        Assert.False(loaded.ContainsKey("AudioTests.Voices"));
        Assert.False(loaded.ContainsKey("AudioTests.Voices.assets"));
    }

    [Fact]
    public void FmodHelperClampsAttenuationAndReadsAndStopsPlayback()
    {
        StudioEventEmitter emitter = Make<StudioEventEmitter>("Emitter");
        emitter.Event = "event:/Ambience/Water";

        // The emitter overload is applied before Play, and its values are read back from the
        // instance that Play creates. A minimum of 30 against a maximum of 10 comes out as 10 and
        // 10, so the minimum is capped by the maximum.
        SonigonFmodHelper.Set3DAttenuationSettings(emitter, 30f, 10f);
        emitter.Play();
        EventInstance instance = emitter.EventInstance;
        float min;
        float max;
        instance.getProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, out min);
        instance.getProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, out max);
        Assert.Equal(10f, min);
        Assert.Equal(10f, max);

        // The instance overload clamps a negative minimum of -3 up to 0 and leaves the maximum of
        // 10 as given.
        SonigonFmodHelper.Set3DAttenuationSettings(instance, -3f, 10f);
        instance.getProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, out min);
        instance.getProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, out max);
        Assert.Equal(0f, min);
        Assert.Equal(10f, max);

        Assert.True(SonigonFmodHelper.IsEventInstancePlaying(instance));
        SonigonFmodHelper.StopEventInstance(instance);
        Assert.False(SonigonFmodHelper.IsEventInstancePlaying(instance));
    }

    /// <summary>
    /// Both AudioVolumes start with a foreign collider in cachedBoxCollider. On activation that
    /// value is replaced by the BoxCollider on the volume's own object. If the object has none, the
    /// field ends up null, so a preset value never survives.
    /// </summary>
    [Fact]
    public void AudioVolumeTakesTheBoxColliderOfItsOwnObject()
    {
        BoxCollider other = Make<BoxCollider>("Other");
        AudioVolume volume = MakeInactive<AudioVolume>("Volume");
        BoxCollider own = volume.gameObject.AddComponent<BoxCollider>();
        volume.cachedBoxCollider = other;
        AudioVolume bare = MakeInactive<AudioVolume>("Bare");
        bare.cachedBoxCollider = other;

        volume.gameObject.SetActive(true);
        bare.gameObject.SetActive(true);

        Assert.Same(own, volume.cachedBoxCollider);
        // Assert.True with == uses Unity's overloaded equality, which is also true for a destroyed
        // object.
        Assert.True(bare.cachedBoxCollider == null);
    }

    /// <summary>
    /// The silent emitter has no event path. Its PlaySound and StopSound are expected to play
    /// nothing and to not throw. Only the shore event is played, at the emitter's world position.
    /// </summary>
    [Fact]
    public void VolumeEmitterPlaysItsEventAtItsObjectAndNothingWithoutAPath()
    {
        AudioVolumeEmitter emitter = Make<AudioVolumeEmitter>("Water Emitter");
        emitter.transform.position = new Vector3(4f, 0f, -2f);
        AudioVolumeEmitter silent = Make<AudioVolumeEmitter>("Silent Emitter");
        emitter.emitterEvent = "event:/Ambience/Water_Shore";
        Frames(1);

        emitter.PlaySound();
        silent.PlaySound();
        silent.StopSound();

        Assert.Equal(new[] { "event:/Ambience/Water_Shore" }, Played());
        Assert.Equal(new Vector3(4f, 0f, -2f), RuntimeManager.PlayedOneShots[0].Position);
    }

    /// <summary>
    /// Two colliderless spheres are expected to share one Mesh instance, not copies. The assert on
    /// FindObjectsOfType finds exactly one SphereCollider in the scene: the one from the call with
    /// a collider. So the colliderless copies keep a MeshRenderer but no collider.
    /// </summary>
    [Fact]
    public void PrimitiveHelperSharesOneMeshForColliderlessCopies()
    {
        GameObject first = SonigonPrimitiveHelper.CreatePrimitive(PrimitiveType.Sphere, false);
        GameObject second = SonigonPrimitiveHelper.CreatePrimitive(PrimitiveType.Sphere, false);
        GameObject withCollider = SonigonPrimitiveHelper.CreatePrimitive(PrimitiveType.Sphere, true);
        Frames(1);

        Assert.Equal("Sphere", first.name);
        Assert.Same(first.GetComponent<MeshFilter>().sharedMesh, second.GetComponent<MeshFilter>().sharedMesh);
        Assert.NotNull(first.GetComponent<MeshRenderer>());
        Assert.Null(first.GetComponent<Collider>());
        Assert.NotNull(withCollider.GetComponent<SphereCollider>());
        Assert.Single(Object.FindObjectsOfType<SphereCollider>());
    }

    /// <summary>
    /// The second ShrinkTreeStart adds nothing, so the component plays its shrink event at most
    /// once per object.
    /// </summary>
    [Fact]
    public void TreeShrinkSoundPlaysOnlyOnce()
    {
        SonigonVegetationDestroySound tree = Make<SonigonVegetationDestroySound>("Tree");
        tree.transform.position = new Vector3(1f, 2f, 3f);
        SetField(tree, "treeShrinkEvent", "event:/Vegetation/TreeShrink");

        tree.ShrinkTreeStart();
        tree.ShrinkTreeStart();

        Assert.Equal(new[] { "event:/Vegetation/TreeShrink" }, Played());
        Assert.Equal(new Vector3(1f, 2f, 3f), RuntimeManager.PlayedOneShots[0].Position);
    }

    /// <summary>
    /// Returns the grenade inactive, with its three event paths set. Each fact can then add
    /// particles, a remover or spawn settings before activating it.
    /// </summary>
    private static SonigonGrenadeSounds GrenadeSounds(string name)
    {
        SonigonGrenadeSounds sounds = MakeInactive<SonigonGrenadeSounds>(name);
        SetField(sounds, "grenadeExplodeEvent", "event:/Grenade/Explode");
        SetField(sounds, "grenadeShrinkEvent", "event:/Grenade/Shrink");
        SetField(sounds, "grenadeRemoveEvent", "event:/Grenade/Remove");
        return sounds;
    }

    /// <summary>
    /// With explodeFromSpawn set, GrenadeSpawn plays the explode event. Shrink and remove follow in
    /// call order, all at the grenade's position (0, 5, 0).
    /// </summary>
    [Fact]
    public void GrenadeSoundsPlayExplodeShrinkAndRemoveAtTheGrenade()
    {
        SonigonGrenadeSounds sounds = GrenadeSounds("Grenade");
        SetField(sounds, "explodeFromSpawn", true);
        sounds.transform.position = new Vector3(0f, 5f, 0f);
        sounds.gameObject.SetActive(true);
        Frames(1);

        sounds.GrenadeSpawn();
        sounds.GrenadeSFXShrink();
        sounds.GrenadeSFXRemove();

        Assert.Equal(new[] { "event:/Grenade/Explode", "event:/Grenade/Shrink", "event:/Grenade/Remove" }, Played());
        Assert.All(RuntimeManager.PlayedOneShots, o => Assert.Equal(new Vector3(0f, 5f, 0f), o.Position));
    }

    /// <summary>
    /// Both components watch their particle objects over frames rather than being called. Stopping
    /// only the taser's center particles plays nothing. The taser's event waits for its pillar
    /// particles, while the grenade plays its smoke stop as soon as its own particles end. The
    /// final list still holds a single SmokeStop after three more frames, so each stop sound plays
    /// once.
    /// </summary>
    [Fact]
    public void GrenadeAndOrbitalTaserPlayTheirStopSoundOnceWhenTheirParticlesEnd()
    {
        SonigonGrenadeSounds grenade = GrenadeSounds("Grenade");
        ParticleSystem grenadeParticles = new GameObject("Smoke").AddComponent<ParticleSystem>();
        SetField(grenade, "useParticleSystem", true);
        SetField(grenade, "particleSystemObject", grenadeParticles.gameObject);
        SetField(grenade, "particlesStopEvent", "event:/Grenade/SmokeStop");
        grenade.gameObject.SetActive(true);

        SonigonGrenadeOrbitalTaser taser = MakeInactive<SonigonGrenadeOrbitalTaser>("Orbital Taser");
        ParticleSystem pillars = new GameObject("Pillars").AddComponent<ParticleSystem>();
        ParticleSystem center = new GameObject("Center").AddComponent<ParticleSystem>();
        SetField(taser, "pillarParticleObject", pillars.gameObject);
        SetField(taser, "centerParticleObject", center.gameObject);
        SetField(taser, "pillarDoneSFX", "event:/Grenade/PillarsDone");
        taser.gameObject.SetActive(true);
        Frames(3);
        Assert.Empty(Played());

        center.Stop();
        grenadeParticles.Stop();
        Frames(3);
        Assert.Equal(new[] { "event:/Grenade/SmokeStop" }, Played());

        pillars.Stop();
        Frames(3);
        Assert.Equal(new[] { "event:/Grenade/SmokeStop", "event:/Grenade/PillarsDone" }, Played());
    }

    [Fact]
    public void RemoveAfterSecondsPlaysTheGrenadeShrinkBeforeRemovalThenRemovesTheObject()
    {
        SonigonGrenadeSounds sounds = GrenadeSounds("Grenade");
        // The remover is due at 1 second and asks for the shrink sound 0.5 seconds before that.
        // The asserts expect the shrink sound between frame 20 and frame 30, and the grenade's
        // remove sound and the object's destruction by frame 55.
        sounds.playShrinkSFX = true;
        sounds.shrinkSFXSecondsBeforeRemove = 0.5f;
        RemoveAfterSeconds remover = sounds.gameObject.AddComponent<RemoveAfterSeconds>();
        remover.seconds = 1f;
        sounds.gameObject.SetActive(true);

        Frames(20);
        Assert.Empty(Played());
        Frames(10);
        Assert.Equal(new[] { "event:/Grenade/Shrink" }, Played());
        // These checks use Unity's overloaded ==, which turns true once the object has been
        // destroyed.
        Assert.True(sounds != null);

        Frames(25);
        Assert.Equal(new[] { "event:/Grenade/Shrink", "event:/Grenade/Remove" }, Played());
        Assert.True(sounds == null);
    }

    /// <summary>
    /// The branch remover sits under the tree and shrinks over 0.1 seconds. After 7 frames its
    /// scale is between the start and the end. By frame 27 the branch is gone, but its parent tree
    /// is not. The expected list puts the tree's shrink sound before the branch's own shrink and
    /// remove events.
    /// </summary>
    [Fact]
    public void RemoveAfterSecondsShrinksTheObjectAwayWithTheTreeSound()
    {
        SonigonVegetationDestroySound tree = Make<SonigonVegetationDestroySound>("Tree");
        SetField(tree, "treeShrinkEvent", "event:/Vegetation/TreeShrink");
        RemoveAfterSeconds remover = MakeInactive<RemoveAfterSeconds>("Branch");
        remover.transform.SetParent(tree.transform);
        remover.seconds = 0.1f;
        remover.shrink = true;
        SetField(remover, "shrinkFMODEvent", "event:/Vegetation/BranchShrink");
        SetField(remover, "removeFMODEvent", "event:/Vegetation/BranchRemove");
        remover.gameObject.SetActive(true);

        Frames(7);
        Assert.InRange(remover.transform.localScale.x, 0.01f, 0.99f);

        Frames(20);
        Assert.True(remover == null);
        Assert.True(tree != null);
        Assert.Equal(new[] { "event:/Vegetation/TreeShrink", "event:/Vegetation/BranchShrink", "event:/Vegetation/BranchRemove" }, Played());
    }

    [Fact]
    public void InterfaceSoundsEachPlayTheirOwnEventAtTheHandler()
    {
        InterfaceSoundHandler handler = Make<InterfaceSoundHandler>("Interface Sounds");
        handler.transform.position = new Vector3(0f, 1f, 0f);
        // Every public instance field gets a path built from its name. SetValue throws
        // ArgumentException if any such field is not a string.
        FieldInfo[] events = typeof(InterfaceSoundHandler).GetFields(BindingFlags.Instance | BindingFlags.Public);
        foreach (FieldInfo field in events)
        {
            field.SetValue(handler, "event:/UI/" + field.Name);
        }

        // Every public method declared on the handler is invoked with no arguments, so a method
        // with parameters makes Invoke throw a TargetParameterCountException.
        foreach (MethodInfo method in typeof(InterfaceSoundHandler).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            method.Invoke(handler, null);
        }

        // The lists are sorted before comparing, so the call order does not matter. Across all the
        // methods, each field's event must play exactly once, and nothing else may play.
        Assert.Equal(events.Select(f => "event:/UI/" + f.Name).OrderBy(p => p), Played().OrderBy(p => p));
        Assert.All(RuntimeManager.PlayedOneShots, o => Assert.Equal(new Vector3(0f, 1f, 0f), o.Position));
    }

    [Fact]
    public void MeleeSoundsPlaySwingHitSurfaceAndSpecialAttackEvents()
    {
        MeleeSFX melee = Make<MeleeSFX>("Sword");
        melee.transform.position = new Vector3(2f, 1f, 0f);
        melee.swingSound = "event:/Melee/Swing";
        melee.hitSound = "event:/Melee/Hit";
        melee.hitOther = "event:/Melee/Hitmark";
        melee.Ground = "event:/Melee/Ground";
        melee.Asphalt = "event:/Melee/Asphalt";
        melee.specialChargeStart = "event:/Melee/Charge";
        melee.specialFullyCharged = "event:/Melee/Charged";
        melee.specialRelease = "event:/Melee/Release";
        melee.specialLand = "event:/Melee/Land";
        Frames(1);

        // PlayHitSound(true) adds two entries: the hit-mark at Vector3.zero, then the hit at the
        // weapon. PlayHitWallSound maps 0 to Ground and 6 to Asphalt. 7 adds nothing, which makes
        // ten entries in total.
        melee.PlaySwingSound();
        melee.PlayHitSound(true);
        melee.PlayHitSound(false);
        melee.PlayHitWallSound(0);
        melee.PlayHitWallSound(6);
        melee.PlayHitWallSound(7);
        melee.SpecialAttackCharge();
        melee.SpecialAttackFullyCharged();
        melee.SpecialAttackRelease();
        melee.SpecialAttackLand();

        Assert.Equal(new[]
        {
            "event:/Melee/Swing", "event:/Melee/Hitmark", "event:/Melee/Hit", "event:/Melee/Hit",
            "event:/Melee/Ground", "event:/Melee/Asphalt",
            "event:/Melee/Charge", "event:/Melee/Charged", "event:/Melee/Release", "event:/Melee/Land"
        }, Played());
        Assert.Equal(Vector3.zero, RuntimeManager.PlayedOneShots[1].Position);
        Assert.Equal(new Vector3(2f, 1f, 0f), RuntimeManager.PlayedOneShots[2].Position);
    }

    /// <summary>
    /// A 0.2-unit box with a non-kinematic Rigidbody at height 0.6 falls under physics onto
    /// whatever is below its x. The hand flag adds HandRight to the same object as the MeleeSFX.
    /// </summary>
    private static MeleeSFX FallingWeapon(string name, float x, bool hand)
    {
        GameObject weapon = new GameObject(name);
        weapon.transform.position = new Vector3(x, 0.6f, 0f);
        weapon.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        weapon.AddComponent<Rigidbody>();
        if (hand)
        {
            weapon.AddComponent<HandRight>();
        }
        return weapon.AddComponent<MeleeSFX>();
    }

    /// <summary>
    /// The ground box is 4 × 1 × 4 at the origin, so its top is at y 0.5 between x -2 and 2. The
    /// sword (x 0) and the fist (x 1) both land on it, and the axe (x 10) lands on the
    /// Player-tagged box. Only the sword's impact is expected. So a HandRight weapon stays silent,
    /// and so does a player hit. The sound's position lies between the box top and the start
    /// height.
    /// </summary>
    [Fact]
    public void WeaponImpactSoundPlaysOnlyForWeaponsHittingSomethingOtherThanAPlayer()
    {
        BoxCollider ground = Make<BoxCollider>("Ground");
        ground.size = new Vector3(4f, 1f, 4f);
        BoxCollider player = Make<BoxCollider>("Player Body");
        player.gameObject.tag = "Player";
        player.transform.position = new Vector3(10f, 0f, 0f);
        FallingWeapon("Sword", 0f, false);
        FallingWeapon("Fist", 1f, true);
        FallingWeapon("Axe", 10f, false);

        Frames(30);

        Assert.Equal(new[] { "{305c631d-6460-4fe8-a5fa-4ab93a1d8bbb}" }, Played());
        Assert.InRange(RuntimeManager.PlayedOneShots[0].Position.x, -0.01f, 0.01f);
        Assert.InRange(RuntimeManager.PlayedOneShots[0].Position.y, 0.3f, 0.6f);
    }

    private static StudioEventEmitter[] AreaSwitchers(SonigonSoundAreaManager manager)
    {
        // The order of these names must match the tuple order in AreaValues, which reads the same
        // four fields.
        string[] fields = { "reverbSnapshotSwitcher_Indoor", "reverbSnapshotSwitcher_Outdoor", "ambSwitcher_Indoor", "ambSwitcher_Outdoor" };
        // Each switcher is an emitter parented under the manager and named after the field it
        // fills.
        StudioEventEmitter[] switchers = fields.Select(f => Emitter(manager, "event:/Areas/" + f)).ToArray();
        for (int i = 0; i < fields.Length; i++)
        {
            SetField(manager, fields[i], switchers[i]);
        }
        return switchers;
    }

    /// <summary>
    /// Creates a tag of the given type with its value field and indoor flag. A reflection of -1,
    /// the default, attaches no SoundReflectionData. Any value of 0 or more attaches one with that
    /// reflectionType.
    /// </summary>
    private static T AreaTag<T>(string valueField, int value, bool indoor, int reflection = -1) where T : SoundTagBase
    {
        T tag = ScriptableObject.CreateInstance<T>();
        SetField(tag, valueField, value);
        SetField(tag, "isIndoor", indoor);
        if (reflection >= 0)
        {
            SoundReflectionData data = ScriptableObject.CreateInstance<SoundReflectionData>();
            SetField(data, "reflectionType", reflection);
            SetField(tag, "soundReflectionData", data);
        }
        return tag;
    }

    /// <summary>The parameters of the manager's playing reverb and ambience switchers (indoor, outdoor), then the global indoor and reflection parameters.</summary>
    private static float[] AreaValues(SonigonSoundAreaManager manager)
    {
        float indoor;
        float reflection;
        // These two globals come from the studio system, not from a switcher, and are appended
        // after the four switcher values.
        RuntimeManager.StudioSystem.getParameterByName("GlobalIndoor", out indoor);
        RuntimeManager.StudioSystem.getParameterByName("GlobalReflectionType", out reflection);
        return new[] { ("reverbSnapshotSwitcher_Indoor", "ReverbZone_Indoor"), ("reverbSnapshotSwitcher_Outdoor", "ReverbZone_Outdoor"), ("ambSwitcher_Indoor", "Ambience_Indoor"),
            ("ambSwitcher_Outdoor", "Ambience_Outdoor") }.Select(s =>
            {
                float value;
                // Requires RESULT.OK, so a parameter missing on a switcher's instance fails the
                // fact instead of returning an unread 0.
                Assert.Equal(FMOD.RESULT.OK, GetField<StudioEventEmitter>(manager, s.Item1).EventInstance.getParameterByName(s.Item2, out value));
                return value;
            }).Concat(new[] { indoor, reflection }).ToArray();
    }

    /// <summary>
    /// The match provides SonigonSoundAreaManager.Instance. The hall box spans x 15 to 25 and lies
    /// inside the town box, which spans -50 to 50. So at x 20 the player is in both areas.
    /// </summary>
    [Fact]
    public void SoundAreasHoldingTheLocalPlayerSetReverbAmbienceAndReflection()
    {
        ProgramTests.StartAndEnterMatch();
        SonigonSoundAreaManager manager = SonigonSoundAreaManager.Instance;
        SonigonSoundAreaTrigger town = Make<BoxCollider>("Town").gameObject.AddComponent<SonigonSoundAreaTrigger>();
        town.GetComponent<BoxCollider>().size = new Vector3(100f, 20f, 100f);
        town.GetComponent<BoxCollider>().isTrigger = true;
        SetField(town, "reverbTag", AreaTag<SoundTagReverbOutdoor>("reverbType", 2, false, 1));
        SetField(town, "ambienceTag", AreaTag<SoundTagAmbOutdoor>("ambienceZone", 4, false));
        SonigonSoundAreaTrigger hall = Make<BoxCollider>("Hall").gameObject.AddComponent<SonigonSoundAreaTrigger>();
        hall.transform.position = new Vector3(20f, 0f, 0f);
        hall.GetComponent<BoxCollider>().size = new Vector3(10f, 20f, 10f);
        hall.GetComponent<BoxCollider>().isTrigger = true;
        SetField(hall, "reverbTag", AreaTag<SoundTagReverbIndoor>("reverbType", 3, true));
        SetField(hall, "ambienceTag", AreaTag<SoundTagAmbIndoor>("ambienceZone", 2, true));

        Player.localPlayer.MovePlayer(Vector3.zero);
        Program.Execute("wait 5");
        // Inside the town only, the values read [0, 2, 0, 4, 0, 2]. The outdoor reverb switcher
        // carries 2, the outdoor ambience 4, GlobalIndoor 0 and GlobalReflectionType 2.
        Assert.Equal(new[] { 0f, 2f, 0f, 4f, 0f, 2f }, AreaValues(manager));

        Player.localPlayer.MovePlayer(new Vector3(20f, 0f, 0f));
        Program.Execute("wait 5");
        // Inside the hall, the indoor reverb and ambience take 3 and 2, and the outdoor reverb
        // drops to 0. The outdoor ambience keeps 4, and GlobalIndoor becomes 1. The hall's tag has
        // no reflection data, and the reflection value is expected to be 0 here.
        Assert.Equal(new[] { 3f, 0f, 2f, 4f, 1f, 1f }, AreaValues(manager));
        Assert.Equal(0, manager.GetCurrentReflectionParamVal());

        Player.localPlayer.MovePlayer(Vector3.zero);
        Program.Execute("wait 5");
        Assert.Equal(new[] { 0f, 2f, 0f, 4f, 0f, 2f }, AreaValues(manager));
        // Leaving the hall restores the town values, and the reflection value reads 1, the town
        // tag's reflection type.
        Assert.Equal(1, manager.GetCurrentReflectionParamVal());
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void GunShotsCutThePreviousShotAndLayerTheAreasReflectionOnlyWithReflectionData()
    {
        // The manager stays inactive until its four switcher fields are filled, then becomes
        // active. After that the outdoor reverb tag with reflection type 3 is added.
        SonigonSoundAreaManager manager = MakeInactive<SonigonSoundAreaManager>("Sound Areas");
        AreaSwitchers(manager);
        manager.gameObject.SetActive(true);
        manager.AddReverb(AreaTag<SoundTagReverbOutdoor>("reverbType", 2, false, 3));
        WeaponReflectionData reflection = ScriptableObject.CreateInstance<WeaponReflectionData>();
        SetField(reflection, "reflectionEvent", "event:/Gun/Reflection");
        SetField(reflection, "reflectionVolumeDB", -6f);
        SetField(reflection, "reflectionDistortion", 0.5f);
        GunSFX rifle = Make<GunSFX>("Rifle");
        rifle.shootSound = "event:/Gun/RifleShot";
        SetField(rifle, "reflectionData", reflection);
        GunSFX pistol = Make<GunSFX>("Pistol");
        pistol.shootSound = "event:/Gun/PistolShot";
        pistol.supressedSound = "event:/Gun/Suppressed";
        GameObject muzzle = new GameObject("Muzzle");
        muzzle.transform.position = new Vector3(1f, 2f, 3f);

        // Two rifle shots each add the shot and the reflection layer to the one-shot list. Only
        // one live instance of each is expected afterwards, so each shot ends the previous shot
        // and its layer. The pistol has no reflection data and adds no layer.
        rifle.PlayShootSound(muzzle);
        rifle.PlayShootSound(muzzle);
        pistol.PlayShootSound(muzzle);
        pistol.PlaySupressedSound(muzzle);

        Assert.Equal(new[] { "event:/Gun/RifleShot", "event:/Gun/Reflection", "event:/Gun/RifleShot", "event:/Gun/Reflection", "event:/Gun/PistolShot", "event:/Gun/Suppressed" }, Played());
        Assert.All(RuntimeManager.PlayedOneShots, o => Assert.Equal(new Vector3(1f, 2f, 3f), o.Position));
        Assert.Single(Instances("event:/Gun/RifleShot"));
        EventInstance layer = Instances("event:/Gun/Reflection").Single();
        // The layer takes ReflectionType 3 from the area's reverb tag. The volume of -6 dB and the
        // distortion of 0.5 come from the rifle's WeaponReflectionData.
        Assert.Equal(3f, SonigonFmodHelper.GetParameterValue(layer, "ReflectionType"));
        Assert.Equal(-6f, SonigonFmodHelper.GetParameterValue(layer, "ReflectionVolume"));
        Assert.Equal(0.5f, SonigonFmodHelper.GetParameterValue(layer, "ReflectionDistortion"));
    }

    [Fact]
    public void WaterEmitterStartsAtTheNearestVolumePointAndFollowsTheListenerIntoTheWater()
    {
        Player player = PlayerTests.EnterMatchAt(new Vector3(0f, 140f, 0f));
        Transform listener = player.m_playerCamera.transform;
        AudioVolumeManager water = MakeInactive<AudioVolumeManager>("Water");
        water.audioVolumeEmitter = Make<AudioVolumeEmitter>("Water Emitter");
        water.audioVolumeEmitter.emitterEvent = "event:/Ambience/Lake";
        // Two 4 × 8 × 4 trigger lakes at heights 136 to 144: one centred at x 10, 8 units from the
        // listener's x of 0, and one at x -40, 38 units away.
        BoxCollider[] lakes = new[] { 10f, -40f }.Select(x =>
        {
            GameObject lake = new GameObject("Lake", typeof(BoxCollider), typeof(AudioVolume));
            lake.transform.SetParent(water.transform);
            lake.transform.position = new Vector3(x, 140f, 0f);
            lake.GetComponent<BoxCollider>().isTrigger = true;
            lake.GetComponent<BoxCollider>().size = new Vector3(4f, 8f, 4f);
            return lake.GetComponent<BoxCollider>();
        }).ToArray();
        // Drops whatever was played while entering the match and building the lakes, so only the
        // manager's own one-shot is counted.
        RuntimeManager.PlayedOneShots.Clear();
        water.gameObject.SetActive(true);

        Program.Execute("wait 1");
        Assert.Equal(new[] { "event:/Ambience/Lake" }, Played());
        // The single play is expected at the point on the nearer lake (x 10) closest to the
        // listener, not at the lake's centre.
        Assert.Equal(lakes[0].ClosestPoint(listener.position), RuntimeManager.PlayedOneShots[0].Position);

        // The point (-40, 142, 0) lies inside the far lake. After 40 waits the emitter sits on the
        // listener within 0.01, and Lake is still the only played event. The emitter follows the
        // listener without starting the sound again.
        player.MovePlayer(new Vector3(-40f, 142f, 0f));
        Program.Execute("wait 40");
        Assert.True(Vector3.Distance(water.audioVolumeEmitter.transform.position, listener.position) < 0.01f);
        Assert.Single(Played(), "event:/Ambience/Lake");
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void HighWindFollowsTheHeightAboveGroundAndRisesInTallStructures()
    {
        // The tower trigger spans y 90 to 190 at x 0, and the player starts outside it at x 30.
        // The wind instance is found by its event id, and Last() picks the latest one created.
        Player player = PlayerTests.EnterMatchAt(new Vector3(30f, 140f, 0f), started: true);
        BoxCollider tower = Make<BoxCollider>("Tower");
        tower.isTrigger = true;
        tower.transform.position = new Vector3(0f, 140f, 0f);
        tower.size = new Vector3(10f, 100f, 10f);
        SetField(tower.gameObject.AddComponent<SonigonTallStructure>(), "offsetToPlayerHeight", 10f);
        Transform listener = player.m_playerCamera.transform;

        Program.Execute("wait 3");
        EventInstance wind = Instances("{2b0f3076-abed-43e0-87e4-9838e548e380}").Last();
        Assert.True(SonigonFmodHelper.IsEventInstancePlaying(wind));
        // With a precision of 1, xUnit rounds both sides to one decimal. The expected value is the
        // listener's height minus 140.
        Assert.Equal(listener.position.y - 140f, SonigonFmodHelper.GetParameterValue(wind, "PlayerPositionY"), 1);

        player.MovePlayer(new Vector3(0f, 141f, 0f));
        Program.Execute("wait 3");
        Assert.Equal(1f, SonigonFmodHelper.GetParameterValue(wind, "InTallStructure"));
        // Inside the tower, InTallStructure is 1, and the value gains the structure's offset of 10
        // on top of the listener's height minus 140.
        Assert.Equal(listener.position.y + 10f - 140f, SonigonFmodHelper.GetParameterValue(wind, "PlayerPositionY"), 1);

        player.MovePlayer(new Vector3(30f, 141f, 0f));
        Program.Execute("wait 3");
        Assert.Equal(0f, SonigonFmodHelper.GetParameterValue(wind, "InTallStructure"));
        Assert.Equal(listener.position.y - 140f, SonigonFmodHelper.GetParameterValue(wind, "PlayerPositionY"), 1);

        // A countdown state from the server brings PlayerPositionY down to 0, whatever the
        // player's height.
        NetworkTests.ServerSends(TABGPhoton.Common.EventCode.GAME_STATE_CHANGED, w =>
        {
            w.Write((byte)GameState.CountDown);
            w.Write(10f);
        });
        Assert.Equal(0f, SonigonFmodHelper.GetParameterValue(wind, "PlayerPositionY"));
        ProgramTests.LeaveRun();
    }

    [Fact]
    public void GModeKeyPlaysTheEquippedMusicKitAtThePlayersHipUntilToggledOff()
    {
        EditorToolTests.EnterOfflineScene();
        // The equipped kit is looked up from the PlayFab title data, so the fact follows whatever
        // music key the offline scene holds.
        MusicKit equipped = (MusicKit)EquipableDatabase.GetItem(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY), EquipableType.Music);
        Player player = Object.FindObjectOfType<Player>();
        Program.Execute("wait 1");
        // One instance of the kit's event exists a frame after entering, and it is not playing
        // yet.
        EventInstance music = Instances(equipped.soundEvent).Single();
        Assert.False(SonigonFmodHelper.IsEventInstancePlaying(music));

        Program.Execute("key F down");
        Program.Execute("wait 2");
        Program.Execute("key F up");
        Program.Execute("wait 2");
        FMOD.ATTRIBUTES_3D at;
        music.get3DAttributes(out at);
        Assert.True(SonigonFmodHelper.IsEventInstancePlaying(music));
        // While it plays, the instance's 3D position is expected to equal the player's hip
        // position.
        Assert.Equal(player.m_hip.transform.position, new Vector3(at.position.x, at.position.y, at.position.z));

        Program.Execute("key F down");
        Program.Execute("wait 2");
        Assert.False(SonigonFmodHelper.IsEventInstancePlaying(music));
        Object.Destroy(player.gameObject);
        Program.Execute("wait 1");
        // Destroying the player is expected to release the instance, which isValid then reports.
        Assert.False(music.isValid());
    }

    [Fact]
    public void DeathSoundsFollowTheGameStateAndBossFightAndHitsPassTheHitmarkOn()
    {
        Player2dSFX sfx = MakeInactive<Player2dSFX>("2D Sounds");
        sfx.death = "event:/Player/Death";
        sfx.PlayerHit = "event:/Player/Hit";
        sfx.hpToPitchCurve = AnimationCurve.Linear(0f, 2f, 100f, 1f);
        float marked = 0f;
        sfx.hitmarkAction += (position, damage, multiplier, target, healing, effect) => marked += damage;
        // The current state is saved and written back at the end, so later facts find the game
        // state as before.
        GameState state = ClientGameHandler.CurrentGameState;
        ClientGameHandler game = new ClientGameHandler(null);

        // The death path is played only by the first Die, with the state found at the start. In
        // Started outside a boss fight, Die plays nothing. Inside one, Die plays the event given
        // by id, so the list holds three entries.
        sfx.Die();
        game.ForceGameState(GameState.Started);
        sfx.Die();
        BossFightHandler.IN_BOSS_FIGHT = true;
        sfx.Die();
        BossFightHandler.IN_BOSS_FIGHT = false;
        sfx.Die();
        // PlayHit plays the hit path and passes its damage of 25 to hitmarkAction, which the
        // handler adds to marked.
        sfx.PlayHit(Vector3.one, 25f, 1f, null);
        game.ForceGameState(state);

        Assert.Equal(new[] { "event:/Player/Death", "{c0168803-8c5c-4b2e-a130-e1dd066e7819}", "event:/Player/Hit" }, Played());
        Assert.Equal(25f, marked);
    }

    /// <summary>
    /// The foot's CollisionAction calls the given PlayerSounds method on contact, so the physics
    /// collision is what starts the step or landing.
    /// </summary>
    private static Rigidbody Foot(string name, Vector3 position, Action<Collision> touch)
    {
        GameObject foot = new GameObject(name, typeof(BoxCollider), typeof(Rigidbody), typeof(CollisionAction));
        foot.transform.position = position;
        foot.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        foot.GetComponent<CollisionAction>().enterAction = touch;
        return foot.GetComponent<Rigidbody>();
    }

    [Fact]
    public void StepsAndLandingsTakeTheirMaterialFromWaterTerrainLayerOrSurfaceTag()
    {
        // The water height of -10 keeps the ground dry until the TempWaterHeight below is
        // activated.
        MapSettings map = MakeInactive<MapSettings>("Map");
        map.waterHeight = -10f;
        map.gameObject.SetActive(true);
        TerrainData data = new TerrainData();
        // The terrain's first layer is "Snow_Cliff", which gives the step's MaterialTag of 5. The
        // roof's "Metal_Thin" tag gives the landing's 9.
        data.terrainLayers = new[] { new TerrainLayer { name = "Snow_Cliff" }, new TerrainLayer { name = "Grass" } };
        Terrain terrain = Make<Terrain>("Terrain");
        terrain.terrainData = data;
        terrain.gameObject.AddComponent<TerrainCollider>().terrainData = data;
        terrain.gameObject.AddComponent<SonigonTerrainToTextureName>();
        terrain.gameObject.layer = 12;
        BoxCollider roof = Make<BoxCollider>("Roof");
        roof.transform.position = new Vector3(50f, 0f, 0f);
        roof.gameObject.tag = "Metal_Thin";
        Player player = LocalPlayer(new Vector3(5f, 2f, 5f));
        SonigonPlayerSounds sonigon = new GameObject("Footsteps").AddComponent<SonigonPlayerSounds>();
        sonigon.transform.SetParent(player.transform);
        sonigon.soundStep = Emitter(sonigon, "event:/Player/Step");
        sonigon.soundLand = Emitter(sonigon, "event:/Player/Land");
        PlayerSounds sounds = player.gameObject.AddComponent<PlayerSounds>();
        sounds.transformFootLeft = Foot("Left Foot", new Vector3(5f, 1.5f, 5f), sounds.Step).transform;
        Foot("Right Foot", new Vector3(50f, 0.8f, 0f), sounds.Land);

        Frames(20);
        Assert.Equal(5f, SonigonFmodHelper.GetParameterValue(sonigon.soundStep, "MaterialTag"));
        Assert.Equal(9f, SonigonFmodHelper.GetParameterValue(sonigon.soundLand, "MaterialTag"));
        Assert.InRange(SonigonFmodHelper.GetParameterValue(sonigon.soundLand, "Intensity"), 0.1f, 0.3f);

        // The TempWaterHeight is placed at y 100 under the map and activated. After that a step on
        // the same metal roof reports MaterialTag 4, so water takes priority over the surface tag.
        TempWaterHeight flood = MakeInactive<TempWaterHeight>("Flood");
        flood.transform.SetParent(map.transform);
        flood.transform.position = new Vector3(0f, 100f, 0f);
        flood.gameObject.SetActive(true);
        Foot("Other Foot", new Vector3(50f, 0.8f, 0f), sounds.Step);
        Frames(20);
        Assert.Equal(4f, SonigonFmodHelper.GetParameterValue(sonigon.soundStep, "MaterialTag"));
    }

    private static BulletHitSfx Bullet(string name, float yaw)
    {
        BulletHitSfx bullet = MakeInactive<BulletHitSfx>(name);
        foreach (FieldInfo field in typeof(BulletHitSfx).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            field.SetValue(bullet, "event:/Bullet/" + field.Name);
        }
        bullet.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        // The force points along local z, with no gravity, so the yaw decides the direction. At 0°
        // the bullet flies toward the player at z 50, and at 180° toward the wall at z -10.
        MoveTransform move = bullet.gameObject.AddComponent<MoveTransform>();
        move.startForce = new Vector3(0f, 0f, 100f);
        move.gravity = 0f;
        // ~0 sets every bit, so the trail's raycasts hit colliders on all layers.
        bullet.gameObject.AddComponent<BouncyRayCastTrail>().mask = ~0;
        bullet.gameObject.SetActive(true);
        return bullet;
    }

    [Fact]
    public void BulletsSwooshPastTheLocalCameraAndSoundTheSurfaceTheyBounceOff()
    {
        LocalPlayer(new Vector3(0f, 0f, 50f));
        BoxCollider wall = Make<BoxCollider>("Wall");
        wall.transform.position = new Vector3(0f, 0f, -10f);
        wall.gameObject.tag = "Wood";
        Bullet("Toward", 0f);
        BulletHitSfx away = Bullet("Away", 180f);

        Frames(30);
        // The unit wall at z -10 has its front face at z -9.5, where the wood hit is played. That
        // is 10 units away from the start, against 50 units for the pass by the camera at (0, 0,
        // 50). So the hit comes first.
        Assert.Equal(new[] { "event:/Bullet/Wood", "event:/Bullet/Swosh" }, Played());
        Assert.True(RuntimeManager.PlayedOneShots[0].Position == new Vector3(0f, 0f, -9.5f));
        Assert.True(RuntimeManager.PlayedOneShots[1].Position == new Vector3(0f, 0f, 50f));

        RuntimeManager.PlayedOneShots.Clear();
        for (int id = 0; id < 8; id++)
        {
            away.PlaySound(id, Vector3.zero);
        }
        // Ids 0 to 7 give seven sounds in this order, so one of the eight ids plays nothing.
        Assert.Equal(new[] { "Ground", "Stone", "Wood", "Metal", "Meat", "Water", "Asphalt" }.Select(n => "event:/Bullet/" + n), Played());
    }

    [Fact]
    public void SpaceRebuildsTheCatchphraseButtonTreeAndShownWordsGiveTheWordKey()
    {
        CatchphraseCategoryData greet = ScriptableObject.CreateInstance<CatchphraseCategoryData>();
        greet.categoryName = "Greet";
        greet.words = new[] { "hello", "hi" };
        CatchphraseCharacterData hero = ScriptableObject.CreateInstance<CatchphraseCharacterData>();
        hero.characterName = "Hero";
        hero.categoryDatas = new[] { greet };
        CatchphraseSoundManager manager = Make<CatchphraseSoundManager>("Catchphrases");
        manager.catchphraseBank = ScriptableObject.CreateInstance<CatchphraseBankData>();
        manager.catchphraseBank.catchphraseCharacters = new[] { hero };
        Button prefab = Make<Button>("Button");
        new GameObject("Label", typeof(Text)).transform.SetParent(prefab.transform);
        SetField(manager, "buttonPrefab", prefab.gameObject);

        // Each press holds Space for one frame and releases it for one. After two presses the
        // manager still has a single child, so the second build replaces the first tree rather
        // than adding to it.
        for (int press = 0; press < 2; press++)
        {
            Input.SetKey(KeyCode.Space, true);
            Frames(1);
            Input.SetKey(KeyCode.Space, false);
            Frames(1);
        }

        Assert.Equal(1, manager.transform.childCount);
        // Button names nest as
        // CharButton_<character>/CategoryButton_<character>-<category>/CategoryButton_<character>-<category>-<word>.
        // Each carries its word or category in a child Text.
        Transform word = manager.transform.Find("CharButton_Hero/CategoryButton_Hero-Greet/CategoryButton_Hero-Greet-hi");
        Assert.Equal("hi", word.GetComponentInChildren<Text>().text);
        Assert.Equal("Greet", word.parent.GetComponentInChildren<Text>().text);
        manager.ShowWords("Hero", "Greet");
        // After ShowWords, the key is built from the character, the category and the first word,
        // "hello", joined by hyphens.
        Assert.Equal("Hero-Greet-hello", manager.GetWordKey());
        // Asking for the categories of a character that is not in the bank throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => manager.ShowCategories("Villain"));
    }

    /// <summary>The live FMOD instances of an event, read from the stand-in's table.</summary>
    private static List<EventInstance> Instances(string path)
    {
        // Reads the private static s_instances table, whose keys are the integer handles of the
        // live instances.
        IDictionary table = (IDictionary)typeof(RuntimeManager).Assembly.GetType("FMOD.StandIn.StudioState")
            .GetField("s_instances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // Each matching handle is wrapped by EventInstance's first non-public constructor. The
        // returned values then address the same instances the game holds, so parameters and 3D
        // attributes can be read from them.
        ConstructorInfo handle = typeof(EventInstance).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
        return table.Keys.Cast<int>().Where(k => (string)table[k].GetType().GetField("Path").GetValue(table[k]) == path)
            .Select(k => (EventInstance)handle.Invoke(new object[] { k })).ToList();
    }

    /// <summary>A local player as its prefab carries it: the parts that its components look up, and the music kits on offer.</summary>
    private static Player LocalPlayer(Vector3 position, params MusicKit[] kits)
    {
        // Registers a database holding only the given kits, which is empty when none are passed,
        // so music kit lookups during the fact see only these.
        EquipableDatabase equipables = ScriptableObject.CreateInstance<EquipableDatabase>();
        equipables.MusicKits = kits;
        Resources.Register("EquipableDatabase", equipables);
        GameObject root = new GameObject("Player");
        // The root stays inactive until every part, the camera and the inventory prefab exist.
        // Only then do the components' Awake and OnEnable run.
        root.SetActive(false);
        root.transform.position = position;
        foreach (Type component in new[] { typeof(HasControl), typeof(Player), typeof(Holding), typeof(PlayerDeath), typeof(Sitting), typeof(InputHandler) })
        {
            root.AddComponent(component);
        }
        foreach (Type part in new[] { typeof(Hip), typeof(Torso), typeof(Head), typeof(TABG.RotateByMouseInput), typeof(TABG.MouseYLook), typeof(HoldingBaseTransform), typeof(GrabbingBaseTransform), typeof(RotationTarget), typeof(HandLeft), typeof(HandRight) })
        {
            // Each part is named after its component type and made kinematic, so physics does not
            // pull the body apart or down.
            GameObject body = new GameObject(part.Name, part, typeof(Rigidbody));
            body.GetComponent<Rigidbody>().isKinematic = true;
            body.transform.SetParent(root.transform, false);
        }
        new GameObject("TabsUnit").transform.SetParent(root.transform, false);
        GameObject cameraRig = new GameObject("Camera Rig");
        cameraRig.transform.SetParent(root.transform, false);
        // The camera with its StudioListener sits at the rig's local origin, so its world position
        // equals the player's position. The bullet fact's swoosh at (0, 0, 50) relies on this.
        new GameObject("Camera", typeof(Camera), typeof(PlayerCamera), typeof(StudioListener), typeof(UICharacterCamera)).transform.SetParent(cameraRig.transform, false);
        cameraRig.AddComponent<CameraMovement>();
        // The inventory prefab field is set before activation, so it is already filled when the
        // Player component starts up.
        SetField(root.GetComponent<Player>(), "m_inventoryPrefab", new GameObject("Inventory"));
        root.SetActive(true);
        return root.GetComponent<Player>();
    }
}
