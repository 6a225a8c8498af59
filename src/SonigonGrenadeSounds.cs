/*
 * Plays the FMOD sounds of a grenade's life at this object's position. The explosion instance is
 * kept so it can be stopped later, while the shrink, remove and particle-stop sounds are
 * one-shots. GrenadeSpawn can chain straight into explode and remove. The kept explosion fades out
 * on shrink, on remove, at the end of particle emission or on destruction, depending on
 * stopOnShrink and useParticleSystem.
 */
using UnityEngine;
using FMODUnity;

public class SonigonGrenadeSounds : MonoBehaviour
{
    [Header("--- Shrink SFX settings---")]
    [Tooltip("The shrink sound will be played this amount of seconds before it is removed")]
    public float shrinkSFXSecondsBeforeRemove = 1.2f;
    public bool playShrinkSFX = false;

    /// <summary>
    /// When true, GrenadeSFXShrink fades out the explosion; when false, GrenadeSFXRemove does.
    /// </summary>
    [SerializeField] private bool stopOnShrink = true;

    [Header("--- FMOD Events---")]
    [SerializeField] [EventRef] private string grenadeExplodeEvent;
    [SerializeField] private bool explodeFromSpawn = false;
    [SerializeField] [EventRef] private string grenadeShrinkEvent;
    [SerializeField] [EventRef] private string grenadeRemoveEvent;
    [SerializeField] private bool removeFromSpawn = false;

    [Header("--- Particle Systems---")]
    [SerializeField] private bool useParticleSystem = false;
    [SerializeField] private GameObject particleSystemObject;
    [SerializeField] [EventRef] private string particlesStopEvent;

    private ParticleSystem particleSystem;
    /// <summary>
    /// Only the latest explosion is held: a second GrenadeExplode replaces the handle without
    /// stopping the first sound.
    /// </summary>
    private FMOD.Studio.EventInstance grenadeExplodeInstance;
    private bool particlesHaveEmitted;
    private bool particlesHaveStopped;

    private void Start()
    {
        if (useParticleSystem)
            particleSystem = particleSystemObject.GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if(useParticleSystem)
        {
            // The particles must have emitted at least once, and the stop handler then runs a
            // single time.
            if (particleSystem.isEmitting == true)
                particlesHaveEmitted = true;
            else if (particleSystem.isEmitting == false && particlesHaveStopped == false && particlesHaveEmitted == true)
            {
                GrenadeParticlesStop();
                particlesHaveStopped = true;
            }
        }
    }

    public void GrenadeExplode()
    {
        // An empty event path skips the explosion entirely.
        if (string.IsNullOrEmpty(grenadeExplodeEvent))
        { return; }
        grenadeExplodeInstance = FMODUnity.RuntimeManager.CreateInstance(grenadeExplodeEvent);
        grenadeExplodeInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
        // Released straight after start, so FMOD frees it when it ends; the handle can still stop
        // it until then.
        grenadeExplodeInstance.start(); grenadeExplodeInstance.release();
    }

    public void GrenadeSFXShrink()
    {
        if (!string.IsNullOrEmpty(grenadeShrinkEvent))
        {
            FMOD.Studio.EventInstance shrinkInstance = FMODUnity.RuntimeManager.CreateInstance(grenadeShrinkEvent);
            shrinkInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
            shrinkInstance.start(); shrinkInstance.release();
        }
        // This fade happens even when no shrink event is set.
        if (stopOnShrink)
            grenadeExplodeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void GrenadeSpawn()
    {
        if (explodeFromSpawn)
            GrenadeExplode();
        if (removeFromSpawn)
            GrenadeSFXRemove();
    }

    public void GrenadeSFXRemove()
    {
        // Either no particle system or stopOnShrink being off is enough to fade the explosion
        // here.
        if (!useParticleSystem)
            grenadeExplodeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if (!stopOnShrink)
            grenadeExplodeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        if (!string.IsNullOrEmpty(grenadeRemoveEvent))
        {
            FMOD.Studio.EventInstance removeInstance = FMODUnity.RuntimeManager.CreateInstance(grenadeRemoveEvent);
            removeInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
            removeInstance.start(); removeInstance.release();
        }
    }

    private void GrenadeParticlesStop()
    {
        // The end of particle emission always fades the explosion, then plays the stop one-shot if
        // one is set.
        grenadeExplodeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        if (string.IsNullOrEmpty(particlesStopEvent))
        { return; }
        FMOD.Studio.EventInstance particlesStopInstance = FMODUnity.RuntimeManager.CreateInstance(particlesStopEvent);
        particlesStopInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
        particlesStopInstance.start(); particlesStopInstance.release();
    }

    public void DummyFly()
    { }

    private void OnDestroy()
    {
        // Destroying the object fades any held explosion, so it does not keep playing after the
        // grenade is gone.
        grenadeExplodeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
