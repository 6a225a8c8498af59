/*
 * Plays FMOD Studio sounds for a weapon. Shots and suppressed shots each keep one live event
 * instance, attached to a GameObject the caller passes in, and stop the previous instance before
 * starting a new one. A normal shot also starts a reflection event, whose parameters come from
 * reflectionData and the current sound area. Reload, pickup, empty, drop and holster sounds are
 * one-shots attached to this object, so they can overlap.
 */
using UnityEngine;
using UnityEngine.Serialization;
using FMODUnity;
using FMOD.Studio;
using Sonigon;

public class GunSFX : MonoBehaviour
{
    public enum weaponMaterials
    {
        GunMetal,
        GunWood,
        MeleeHand,
        MeleeMetal
    }

    [Header("--- Reflection Settings ---")]
    [SerializeField] private WeaponReflectionData reflectionData;

    [Header("--- Weapon Material Settings ---")]
    [SerializeField, FormerlySerializedAs("weaponmaterial")] private weaponMaterials weaponMaterial;

    [Header("--- Fmod Events ---")]
    [EventRef] public string shootSound;
    [EventRef] public string reloadSound;
    [EventRef] public string pickupSound;
    [EventRef] public string emptySound;
    [EventRef] public string dropSound;
    [EventRef] public string holsterSound;
    [EventRef] public string supressedSound;

    /// <summary>
    /// Parameter names are looked up by string on the reflection event, so they must match the
    /// names defined in the FMOD event exactly or the values are not applied.
    /// </summary>
    private readonly string reflectionTypeParam = "ReflectionType";
    private readonly string reflectionVolumeParam = "ReflectionVolume";
    private readonly string reflectionDistortionParam = "ReflectionDistortion";

    private readonly string velocityParameter = "WeaponVelocity";
    private readonly string materialParameter = "WeaponMaterial";

    private readonly string impactEvent = "{305c631d-6460-4fe8-a5fa-4ab93a1d8bbb}";

    /// <summary>
    /// Handles are kept between calls so that a later shot can stop one that is still sounding; a
    /// handle that was never set reports isValid() as false.
    /// </summary>
    private EventInstance shootEventInstance;
    private EventInstance supressedEventInstance;
    private EventInstance reflectionsEventInstance;
    private EventInstance impactEventInstance;

    private Rigidbody m_Rigidbody;

    private void Start()
    {
        m_Rigidbody = GetComponentInParent<Rigidbody>();
    }

    public void PlayShootSound(GameObject gameObjectShootPosition)
    {
        // A released instance stays valid only until FMOD destroys it after it stops, so this cuts
        // off a previous shot that is still playing; rapid fire never stacks shot events.
        if (shootEventInstance.isValid())
        {
            SonigonFmodHelper.StopEventInstance(shootEventInstance, true);
        }

        shootEventInstance = FMODUnity.RuntimeManager.CreateInstance(shootSound);
        // Attaching makes the 3D position follow the muzzle object while the event plays.
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(shootEventInstance, gameObjectShootPosition);

        shootEventInstance.start();
        // Releasing right after start lets FMOD free the instance once playback ends, and the
        // handle stays usable for the stop check above until then.
        shootEventInstance.release();

        // Only normal shots add reflections; PlaySupressedSound does not call this.
        PlayShootReflectionSound(gameObjectShootPosition);
    }

    private void PlayShootReflectionSound(GameObject gameObject)
    {
        if (reflectionData == null)
        {
            return;
        }

        // The area manager gives the reflection type as an int, but FMOD parameters take floats,
        // hence the cast below.
        int reflectionType = SonigonSoundAreaManager.Instance.GetCurrentReflectionParamVal();

        if (reflectionsEventInstance.isValid())
        {
            SonigonFmodHelper.StopEventInstance(reflectionsEventInstance, true);
        }

        reflectionsEventInstance = FMODUnity.RuntimeManager.CreateInstance(reflectionData.GetFmodEventPath());
        // Parameters are set before start, so the first audible frame already uses them.
        reflectionsEventInstance.setParameterByName(reflectionTypeParam, (float)reflectionType);
        reflectionsEventInstance.setParameterByName(reflectionVolumeParam, reflectionData.ReflectionVolumeDB);
        reflectionsEventInstance.setParameterByName(reflectionDistortionParam, reflectionData.ReflectionDistortion);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(reflectionsEventInstance, gameObject);

        reflectionsEventInstance.start();
        reflectionsEventInstance.release();
    }

    public void PlayReloadSound()
    {
        // PlayOneShotAttached creates, attaches, starts and releases an instance in one call and
        // keeps no handle, so repeated calls overlap instead of restarting.
        FMODUnity.RuntimeManager.PlayOneShotAttached(reloadSound, transform.gameObject);
    }

    public void PlayPickupSound()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(pickupSound, transform.gameObject);
    }

    public void PlayEmptySound()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(emptySound, transform.gameObject);
    }

    public void PlayDropSound()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(dropSound, transform.gameObject);
    }

    public void PlayHolsterSound()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(holsterSound, transform.gameObject);
    }

    public void PlaySupressedSound(GameObject gameObjectShootPosition)
    {
        // Same single-instance rule as the normal shot: a suppressed shot that is still playing is
        // stopped first.
        if (supressedEventInstance.isValid())
        {
            SonigonFmodHelper.StopEventInstance(supressedEventInstance, true);
        }

        supressedEventInstance = FMODUnity.RuntimeManager.CreateInstance(supressedSound);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(supressedEventInstance, gameObjectShootPosition);
        supressedEventInstance.start();
        supressedEventInstance.release();
    }

    private void OnCollisionEnter(Collision collision)
    {
    }
}
