/*
 * Checks two particle systems each frame. When the pillar particles stop emitting after having
 * emitted, it plays pillarDoneSFX once at this object's position. The centre particles go through
 * the same emitted-then-stopped flags but trigger no sound.
 */
using UnityEngine;
using FMODUnity;

public class SonigonGrenadeOrbitalTaser : MonoBehaviour
{
    [SerializeField] private GameObject pillarParticleObject;
    [EventRef] [SerializeField] private string pillarDoneSFX;

    [SerializeField] private GameObject centerParticleObject;

    private ParticleSystem pillarParticleSystem;
    private bool pillarParticlesHaveEmitted;
    private bool pillarParticlesHaveStopped;

    private ParticleSystem centerParticleSystem;
    private bool centerParticlesHaveEmitted;
    private bool centerParticlesHaveStopped;

    [SerializeField] private GameObject testParticleObject;

    private void Start()
    {
        // Both particle objects must be assigned and carry a ParticleSystem before Start runs.
        pillarParticleSystem = pillarParticleObject.GetComponent<ParticleSystem>();
        centerParticleSystem = centerParticleObject.GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // The emitted flag keeps a system that has not started from counting as stopped. The
        // stopped flag keeps the sound to one play, even if emission resumes later.
        if (pillarParticleSystem.isEmitting == true)
            pillarParticlesHaveEmitted = true;
        else if (pillarParticleSystem.isEmitting == false && pillarParticlesHaveStopped == false && pillarParticlesHaveEmitted == true)
        {
            // The instance is released right after start, so FMOD frees it once the sound finishes
            // and no handle is kept.
            FMOD.Studio.EventInstance pillarsDoneInstance = FMODUnity.RuntimeManager.CreateInstance(pillarDoneSFX);
            pillarsDoneInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject.transform.position));
            pillarsDoneInstance.start(); pillarsDoneInstance.release();
            pillarParticlesHaveStopped = true;
        }
  
        if (centerParticleSystem.isEmitting == true)
            centerParticlesHaveEmitted = true;
        else if (centerParticleSystem.isEmitting == false && centerParticlesHaveStopped == false && centerParticlesHaveEmitted == true)
            centerParticlesHaveStopped = true;
    }



    public void OrbitalTaserExplosion()
    {
    }
}
