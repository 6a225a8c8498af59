/*
 * Plays FMOD sounds for a vehicle that has a Car component. Movement, skid and brake loops are
 * each created once, moved to the car's main rig every frame and stopped with a fade-out. Start,
 * crash, honk, entry, exit and explosion sounds are one-shot events. Collision impulses reported
 * through VehicleColission are buffered, and Update turns them into one impact sound, filtered
 * against the previous collider and magnitude. When enabled, a smoking loop follows the smoke
 * particle system. Start must run first, because every public method that starts a sound returns
 * early until positionTransform is taken from the Car.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class VehicleSoundHandler : MonoBehaviour
{
    [EventRef]
    public string startSound;
    /// <summary>
    /// Set in Start from the Car's main rig; stays null when there is no Car.
    /// </summary>
    private Transform positionTransform;
    [EventRef]
    public string brake;
    [EventRef]
    public string crash;
    [EventRef]
    public string explode;
    [EventRef]
    public string honk;
    [EventRef]
    public string enter;
    [EventRef]
    public string exit;
    [EventRef]
    public string eject;
    [EventRef]
    public string pedal;
    [EventRef]
    public string skidLoopEvent;
    [EventRef]
    public string brakeLoopEvent;
    [EventRef]
    public string smokingEvent;

    [SerializeField]
    private bool enableSmokeParticleSFX = false;
    [SerializeField]
    private GameObject smokeParticlesystemGameobject;
    private ParticleSystem smokeParticleSystem;
    /// <summary>
    /// These two latches mean the smoking loop is started at most once and stopped at most once in
    /// this component's lifetime.
    /// </summary>
    private bool particleSystemHasBeenStarted;
    private bool smokeBeenHasStopped;
    private EventInstance smokingInstance;
    [EventRef]
    public string impactEvent = "event:/Vehicles/SFX_Vehicle_Impact";
    [SerializeField]
    private string ImpactVelocityParameter = "VehicleImpactVelocity";

    [SerializeField]
    private bool debugCollisionMagnitude = false;
    [Tooltip("Threshold for trigging collision sounds. Use to avoid endless collisions when not moving while colliding with object")]
    private float collisionImpulseMagnitudeThreshold = 0.05f; //0.05
    [SerializeField]
    private float magnitudeDifferenceToTrigSFX = 2;
    [Tooltip("Counting the magnitude of collisions withing this number of frames and uses the one with the hightest value. Adds latency to the sound!")]
    [SerializeField]
    private int collisionFrameCount = 2;
    [Tooltip("Allow collision sounds with the same object after no collisions in X seconds")]
    [SerializeField]
    private float allowCollisionWithSameObjectTimer = 0.6f;
    /// <summary>
    /// False plays the impact in the Update after the hit; true gathers magnitudes for
    /// collisionFrameCount Updates first.
    /// </summary>
    private bool findLargestMagnitudeInXFrames;
    private List<float> collisionVelocities = new List<float>();
    /// <summary>
    /// impulseVelocities receives every accepted impulse. magnitudeAndObjectID pairs an impulse
    /// with its collider only in per-frame mode. PlayVehicleCollisionSound clears both.
    /// </summary>
    private List<float> impulseVelocities = new List<float>();
    private List<System.Tuple<float, GameObject>> magnitudeAndObjectID = new List<System.Tuple<float, GameObject>>();
    private bool isPlayingMovementLoop;
    private bool isPlayingSkidLoop;
    private bool isPlayingBrakeLoop;
    private bool collisionFrameCounterActive;
    private bool collisionThisFrame;
    /// <summary>
    /// While true, further hits from the previous collider below magnitude 25 are suppressed, and
    /// each suppressed hit restarts the timer.
    /// </summary>
    private bool countTimeAfterCollision;
    private bool isDead;
    private float previousCollisionMagnitude;
    private GameObject previousColliderGameObject;
    private float sameColliderCounterTime;

    private Car car;
    private EventInstance sfx;
    private EventInstance sfxSkid;
    private float brakeSound;


    private void Start()
    {
        car = GetComponent<Car>();
        if (car)
        {
            positionTransform = car.mainRig.transform;
        }

        if (enableSmokeParticleSFX)
        {
            smokeParticleSystem = smokeParticlesystemGameobject.GetComponent<ParticleSystem>();
        }
    }

    public void Update()
    {
        // A frozen or car-less frame skips everything below, so collisionThisFrame stays set and
        // the buffered hit plays once the car unfreezes.
        if(!car || car.isFrozen)
        {
            return;
        }

        if (isPlayingMovementLoop)
        {
            // The Speed parameter tracks car.drivePitch every frame while the movement loop plays.
            sfx.setParameterByName("Speed", car.drivePitch);
        }

        if (isPlayingSkidLoop)
        {
            // This overwrites any value set through SetSkidVolume on the next frame, because
            // sfxSkid and skidLoopInstance are the same instance.
            sfxSkid.setVolume(car.driveVolume);
        }

        // Everything below needs the rig transform; without a Car in Start the check above
        // already returns every frame.
        if (!positionTransform)
        {
            return;
        }

        if (isPlayingMovementLoop)
        {
            // Create3DSound positions a loop only once, so these calls make the loops follow the
            // rig.
            m_movementLoopInstance.set3DAttributes(RuntimeUtils.To3DAttributes(positionTransform));
        }

        if (isPlayingSkidLoop)
        {
            skidLoopInstance.set3DAttributes(RuntimeUtils.To3DAttributes(positionTransform));
        }


        // Per-frame mode plays once from all hits gathered since the last Update. The flag is
        // cleared afterwards so that only a new hit triggers again.
        if (!findLargestMagnitudeInXFrames && collisionThisFrame)
        {
            PlayVehicleCollisionSound();
        }

        collisionThisFrame = false;

        if (collisionFrameCounterActive)
        {
            CollisionFrameConter();
        }

        if (countTimeAfterCollision)
        {
            SameColliderCounter();
        }

        if (enableSmokeParticleSFX)
        {
            // Starts the smoking event the first time more than one particle is alive, at the
            // rig's position at that moment. Release lets FMOD free the instance after it stops,
            // and the handle stays usable for the later stop.
            if (smokeParticleSystem.particleCount > 1 && !particleSystemHasBeenStarted)
            {
                particleSystemHasBeenStarted = true;

                smokingInstance = RuntimeManager.CreateInstance(smokingEvent);
                smokingInstance.set3DAttributes(RuntimeUtils.To3DAttributes(positionTransform.position));
                smokingInstance.start();
                smokingInstance.release();
            }
            else if (particleSystemHasBeenStarted && smokeParticleSystem.particleCount < 1 && !smokeBeenHasStopped)
            {
                smokingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                smokeBeenHasStopped = true;
            }
        }
    }

    [EventRef]
    public string m_movementLoopEvent;
    private EventInstance m_movementLoopInstance;

    public string MovementLoopEvent
    {
        get { return m_movementLoopEvent; }
        set { m_movementLoopEvent = value; }
    }

    public void Drive()
    {
        if (!positionTransform)
        {
            return;
        }

        // Only one movement loop can exist at a time. After CarDie, no new loop is created.
        if (isPlayingMovementLoop)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        isPlayingMovementLoop = true;
        sfx = Create3DSound(m_movementLoopEvent, positionTransform.position);
        sfx.start();
        // sfx and m_movementLoopInstance hold the same instance. Update sets Speed through sfx,
        // and StopDrive stops the instance through the other field.
        m_movementLoopInstance = sfx;
    }

    private void OnDestroy()
    {
        // StopDrive and StopSkid skip loops that are not playing. stopBrake and the smoke stop run
        // unconditionally.
        StopDrive();
        StopSkid();
        stopBrake();
        smokingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void StopDrive()
    {
        if (!isPlayingMovementLoop)
        {
            return;
        }

        m_movementLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Released after stopping so FMOD frees the instance once the fade ends. Clearing the flag
        // lets Drive create a fresh one.
        m_movementLoopInstance.release();
        isPlayingMovementLoop = false;
    }

    public string SkidLoopEvent
    {
        get { return skidLoopEvent; }
        set { skidLoopEvent = value; }
    }

    private EventInstance skidLoopInstance;

    public void Skid()
    {
        if (!positionTransform)
        {
            return;
        }

        if (isPlayingSkidLoop)
        {
            return;
        }

        isPlayingSkidLoop = true;
        EventInstance skidSound = Create3DSound(skidLoopEvent, positionTransform.position);
        skidSound.start();
        sfxSkid = skidSound;
        // Update drives the volume and position of this single instance through both fields.
        skidLoopInstance = skidSound;
    }

    public void SetSkidVolume(float skidVol)
    {
        if (isPlayingSkidLoop)
        {
            skidLoopInstance.setVolume(skidVol);
        }
    }
    public void StopSkid()
    {
        if (!isPlayingSkidLoop)
        {
            return;
        }

        skidLoopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        skidLoopInstance.release();
        isPlayingSkidLoop = false;
    }


    public string BrakeLoopEvent
    {
        get { return brakeLoopEvent; }
        set { brakeLoopEvent = value; }
    }

    private EventInstance brakeInstance;

    private int frameCounter;
    private int counterTime;

    public void Brake()
    {
        if (!positionTransform)
        {
            return;
        }

        if (isPlayingBrakeLoop)
        {
            return;
        }

        isPlayingBrakeLoop = true;
        EventInstance brakeSound = Create3DSound(brakeLoopEvent, positionTransform.position);
        brakeSound.start();
        brakeInstance = brakeSound;
        // The brake loop starts almost silent, and no method in this class raises its volume.
        brakeInstance.setVolume(0.01f);
    }

    public void stopBrake()
    {
        // Unlike StopDrive and StopSkid, this has no playing check and acts on whatever
        // brakeInstance last held.
        brakeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        brakeInstance.release();
        isPlayingBrakeLoop = false;
    }

    public void StartSound(GameObject occupantGameObject)
    {
        if (!positionTransform)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        // Attached to the rig's GameObject so the sound moves with the vehicle.
        RuntimeManager.PlayOneShotAttached(startSound, positionTransform.gameObject);
    }

    public void Crash()
    {
        // Crash is only heard with a car and a driver in the seat.
        if (!car || !car.driverSeat.occupant)
        {
            return;
        }

        if (!positionTransform)
        {
            return;
        }

        RuntimeManager.PlayOneShot(crash, positionTransform.position);
    }

    public void Explode()
    {
        if (!positionTransform)
        {
            return;
        }

        // After the blast, the smoking event and all loops are faded out.
        RuntimeManager.PlayOneShot(explode, positionTransform.position);

        smokingInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        StopDrive();
        StopSkid();
        stopBrake();
    }

    public void Honk()
    {
        if (!positionTransform)
        {
            return;
        }

        RuntimeManager.PlayOneShot(honk, positionTransform.position);
    }

    public void Enter(GameObject occupantGameObject)
    {
        if (!positionTransform)
        {
            return;
        }

        // The sound is attached to the occupant, not to the vehicle rig.
        RuntimeManager.PlayOneShotAttached(enter, occupantGameObject);
    }

    public void Exit(GameObject listenerGameObject)
    {
        if (!positionTransform)
        {
            return;
        }

        // Plays at the listener's position at the moment of the call and does not follow the
        // listener afterwards.
        RuntimeManager.PlayOneShot(exit, listenerGameObject.transform.position);
    }

    public void Eject()
    {
        if (!positionTransform)
        {
            return;
        }

        RuntimeManager.PlayOneShot(eject, positionTransform.position);
    }

    public void Pedal()
    {
        if (!positionTransform)
        {
            return;
        }

        RuntimeManager.PlayOneShot(pedal, positionTransform.position);
    }

    /// <summary>
    /// Example with the 0.05 threshold: an impulse of 0.04 is dropped and one of 5 is recorded. In
    /// per-frame mode the collider is also stored and the frame is flagged. Otherwise only the
    /// magnitude is collected, and the frame counter is started.
    /// </summary>
    public void VehicleColission(float impulseMagnitude, GameObject colliderInstanceID)
    {
        if (impulseMagnitude > collisionImpulseMagnitudeThreshold)
        {
            if (!findLargestMagnitudeInXFrames)
            {
                impulseVelocities.Add(impulseMagnitude);
                magnitudeAndObjectID.Add(new System.Tuple<float, GameObject>(impulseMagnitude, colliderInstanceID));
                collisionThisFrame = true;
            }
            else if (frameCounter < collisionFrameCount + 1)
            {
                impulseVelocities.Add(impulseMagnitude);
                collisionFrameCounterActive = true;
            }
        }
    }

    /// <summary>
    /// Picks the largest buffered magnitude and its collider. If nothing was paired, magnitude
    /// stays 0 and the collider defaults to this gameObject.
    /// </summary>
    private void PlayVehicleCollisionSound()
    {
        float magnitude = 0;
        GameObject colliderInstanceID = gameObject;

        foreach (var tupple in magnitudeAndObjectID)
        {
            if (tupple.Item1 > magnitude)
            {
                magnitude = tupple.Item1;
                colliderInstanceID = tupple.Item2;
            }
        }
        float largestInFrames = Mathf.Max(impulseVelocities.ToArray());
        impulseVelocities.Clear();
        magnitudeAndObjectID.Clear();

        //Avoid spamming on the same object, mostly sidelift falling over
        if (colliderInstanceID == previousColliderGameObject && magnitude < 25 && countTimeAfterCollision)
        {
            sameColliderCounterTime = 0;
            return;
        }

        //if sidelift is acting up, it could make sounds without stopping when above threshold. This stops the sound from playing when on the same/similar velocity. 
        if (Mathf.Abs(previousCollisionMagnitude - magnitude) < magnitudeDifferenceToTrigSFX && magnitude < 3)
        {
            return;
        }

        EventInstance collisionSound = RuntimeManager.CreateInstance(impactEvent);
        collisionSound.setParameterByName(ImpactVelocityParameter, magnitude);
        collisionSound.set3DAttributes(RuntimeUtils.To3DAttributes(positionTransform.position));
        collisionSound.start();
        collisionSound.release();

        // Stored for the two filters on the next impact.
        previousCollisionMagnitude = magnitude;
        previousColliderGameObject = colliderInstanceID;

        impulseVelocities.Clear();
        magnitudeAndObjectID.Clear();

        // The collider was just stored, so this opens the same-collider window with a fresh timer
        // after every impact that plays.
        if (colliderInstanceID == previousColliderGameObject)
        {
            countTimeAfterCollision = true;
            sameColliderCounterTime = 0;
        }
    }

    /// <summary>
    /// counterTime counts Updates since activation. With collisionFrameCount 2, the sound plays on
    /// the second Update and the counter resets.
    /// </summary>
    private void CollisionFrameConter()
    {
        counterTime++;

        if (counterTime >= collisionFrameCount)
        {
            PlayVehicleCollisionSound();
            collisionFrameCounterActive = false;
            counterTime = 0;
        }
    }

    /// <summary>
    /// Accumulates frame time. Once 0.6 s pass without a suppressed repeat, the window closes.
    /// </summary>
    private void SameColliderCounter()
    {
        sameColliderCounterTime += Time.deltaTime;

        if (sameColliderCounterTime >= allowCollisionWithSameObjectTimer)
        {
            countTimeAfterCollision = false;
        }
    }

    /// <summary>
    /// Blocks Drive and StartSound from now on. Only the movement loop is stopped here.
    /// </summary>
    public void CarDie()
    {
        isDead = true;
        StopDrive();
    }

    /// <summary>
    /// Returns a default instance, without calling FMOD, when the event path is null or empty.
    /// Otherwise the instance is created and positioned but not started, and the caller starts it.
    /// </summary>
    public static EventInstance Create3DSound(string fmodEvent, Vector3 position)
    {
        if (string.IsNullOrEmpty(fmodEvent))
        {
            return default(EventInstance);
        }
        EventInstance instance = RuntimeManager.CreateInstance(fmodEvent);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
        return instance;
    }
}
