using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using Sonigon;
using UnityEngine;
using Xunit;

public class AudioTests : EngineTest
{
    public AudioTests()
    {
        RuntimeManager.PlayedOneShots.Clear();
    }

    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static T MakeInactive<T>(string name) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject.AddComponent<T>();
    }

    private static List<string> Played()
    {
        return RuntimeManager.PlayedOneShots.Select(o => o.Path).ToList();
    }

    private static StudioEventEmitter Emitter(Component parent, string path)
    {
        StudioEventEmitter emitter = new GameObject(path).AddComponent<StudioEventEmitter>();
        emitter.transform.SetParent(parent.transform);
        emitter.Event = path;
        return emitter;
    }

    [Fact]
    public void FootstepJumpAndLandingPlayTheirEmittersWithSurfaceIntensityAndSprint()
    {
        SonigonPlayerSounds sounds = Make<SonigonPlayerSounds>("Player");
        sounds.soundStep = Emitter(sounds, "event:/Player/Step");
        sounds.soundJump = Emitter(sounds, "event:/Player/Jump");
        sounds.soundLand = Emitter(sounds, "event:/Player/Land");
        sounds.soundFalling = Emitter(sounds, "event:/Player/Falling");
        Frames(1);

        sounds.PlayStep(SonigonStaticTagConversion.TagNameToTagInt("Metal_Thin"), 5f, true);
        sounds.PlayJump();
        sounds.PlayLand(SonigonStaticTagConversion.TerrainLayerNameToTagInt("Snow_Cliff"), 5f);

        Assert.True(sounds.soundStep.IsPlaying());
        Assert.Equal(1f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "IsSprinting"));
        Assert.Equal(0.8f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "Intensity"), 4);
        Assert.Equal(9f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "MaterialTag"));
        Assert.True(sounds.soundJump.IsPlaying());
        Assert.True(sounds.soundLand.IsPlaying());
        Assert.Equal(0.5f, SonigonFmodHelper.GetParameterValue(sounds.soundLand, "Intensity"), 4);
        Assert.Equal(5f, SonigonFmodHelper.GetParameterValue(sounds.soundLand, "MaterialTag"));
        Assert.False(sounds.soundFalling.IsPlaying());

        sounds.PlayStep(0, 2.5f, false);
        Assert.Equal(0f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "IsSprinting"));
        Assert.Equal(0.4f, SonigonFmodHelper.GetParameterValue(sounds.soundStep, "Intensity"), 4);
    }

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
        Assert.Equal(3, SonigonStaticTagConversion.TerrainLayerNameToTagInt("Cliff_STONE"));
        Assert.Equal(0, SonigonStaticTagConversion.TerrainLayerNameToTagInt("Dirt"));

        Assert.Equal(6, TagToGroundID.GetGroundID("Asphalt"));
        Assert.Equal(5, TagToGroundID.GetGroundID("Water"));
        Assert.Equal(3, TagToGroundID.GetGroundID("Metal_Fence"));
        Assert.Equal(2, TagToGroundID.GetGroundID("Wood"));
        Assert.Equal(4, TagToGroundID.GetGroundID("Meat"));
        Assert.Equal(0, TagToGroundID.GetGroundID("Sand"));
        Assert.Equal(0, TagToGroundID.GetGroundID("Unknown"));
    }

    [Fact]
    public void BankManagerLoadsItsBanksWhileEnabledAndUnloadsThemWhenDisabled()
    {
        Dictionary<string, int> loaded = (Dictionary<string, int>)typeof(RuntimeManager).Assembly
            .GetType("FMOD.StandIn.StudioState").GetField("LoadedBanks").GetValue(null);
        SonigonFmodBankManager manager = MakeInactive<SonigonFmodBankManager>("Banks");
        SetField(manager, "banksToPreload", new[] { "AudioTests.Voices", "AudioTests.Voices.assets" });
        Assert.False(loaded.ContainsKey("AudioTests.Voices"));

        manager.gameObject.SetActive(true);
        Assert.Equal(1, loaded["AudioTests.Voices"]);
        Assert.Equal(1, loaded["AudioTests.Voices.assets"]);

        manager.enabled = false;
        Assert.False(loaded.ContainsKey("AudioTests.Voices"));
        Assert.False(loaded.ContainsKey("AudioTests.Voices.assets"));
    }

    [Fact]
    public void FmodHelperClampsAttenuationAndReadsAndStopsPlayback()
    {
        StudioEventEmitter emitter = Make<StudioEventEmitter>("Emitter");
        emitter.Event = "event:/Ambience/Water";

        SonigonFmodHelper.Set3DAttenuationSettings(emitter, 30f, 10f);
        emitter.Play();
        EventInstance instance = emitter.EventInstance;
        float min;
        float max;
        instance.getProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, out min);
        instance.getProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, out max);
        Assert.Equal(10f, min);
        Assert.Equal(10f, max);

        SonigonFmodHelper.Set3DAttenuationSettings(instance, -3f, 10f);
        instance.getProperty(EVENT_PROPERTY.MINIMUM_DISTANCE, out min);
        instance.getProperty(EVENT_PROPERTY.MAXIMUM_DISTANCE, out max);
        Assert.Equal(0f, min);
        Assert.Equal(10f, max);

        Assert.True(SonigonFmodHelper.IsEventInstancePlaying(instance));
        SonigonFmodHelper.StopEventInstance(instance);
        Assert.False(SonigonFmodHelper.IsEventInstancePlaying(instance));
    }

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
        Assert.True(bare.cachedBoxCollider == null);
    }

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

    private static SonigonGrenadeSounds GrenadeSounds(string name)
    {
        SonigonGrenadeSounds sounds = MakeInactive<SonigonGrenadeSounds>(name);
        SetField(sounds, "grenadeExplodeEvent", "event:/Grenade/Explode");
        SetField(sounds, "grenadeShrinkEvent", "event:/Grenade/Shrink");
        SetField(sounds, "grenadeRemoveEvent", "event:/Grenade/Remove");
        return sounds;
    }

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
        sounds.playShrinkSFX = true;
        sounds.shrinkSFXSecondsBeforeRemove = 0.5f;
        RemoveAfterSeconds remover = sounds.gameObject.AddComponent<RemoveAfterSeconds>();
        remover.seconds = 1f;
        sounds.gameObject.SetActive(true);

        Frames(20);
        Assert.Empty(Played());
        Frames(10);
        Assert.Equal(new[] { "event:/Grenade/Shrink" }, Played());
        Assert.True(sounds != null);

        Frames(25);
        Assert.Equal(new[] { "event:/Grenade/Shrink", "event:/Grenade/Remove" }, Played());
        Assert.True(sounds == null);
    }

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
        FieldInfo[] events = typeof(InterfaceSoundHandler).GetFields(BindingFlags.Instance | BindingFlags.Public);
        foreach (FieldInfo field in events)
        {
            field.SetValue(handler, "event:/UI/" + field.Name);
        }

        foreach (MethodInfo method in typeof(InterfaceSoundHandler).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            method.Invoke(handler, null);
        }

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
}
