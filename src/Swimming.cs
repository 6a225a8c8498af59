/*
 * Keeps a ragdoll's rigidbodies afloat and drives the swim sound. Start caches the body parts
 * once. Each physics step, FixedUpdate compares the hip with the water height and switches
 * isSwimming on entering or leaving the water, playing matching FMOD sounds. While swimming, it
 * pushes every rigidbody in the holder's list upward by an amount read from curve at that body's
 * depth. Dead players get a different, damped push, and OnDestroy stops any looping swim sound.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;

public class Swimming : MonoBehaviour
{
    public bool isSwimming;

    public float forceMultiplier = 25;
    public float torsoMultiplier = 2;

    private Gravity gravity;
    private StandingDataHandler standing;
    RigidbodyHolder rigs;

    public AnimationCurve curve;

    Rigidbody torso;
    Rigidbody hip;

    public ParticleSystem part;

    /// <summary>
    /// When set, Start skips every lookup, so FixedUpdate must also return at once before it
    /// touches the null references.
    /// </summary>
    public bool neverSwim;

    PlayerDeath death;

    private List<Rigidbody> m_rigidbodies;

    private string swimmingFMODEvent = "{83f5a99d-865c-4fec-9dc3-c3d5b15f0800}";
    private string leaverWaterFMODEvent = "{8379d659-1456-49d6-bddd-c639336752b1}";

    /// <summary>
    /// A new instance is created each time the player enters the water; the same handle is then
    /// updated while swimming, stopped on leaving and stopped again in OnDestroy.
    /// </summary>
    FMOD.Studio.EventInstance swimmingEventInstance;

    GameObject headGameObject;
    Rigidbody headRigidBody;

    

    void Start()
    {
        if (neverSwim) { return; }

        gravity = GetComponent<Gravity>();
        death = GetComponent<PlayerDeath>();
        standing = GetComponent<StandingDataHandler>();
        rigs = GetComponent<RigidbodyHolder>();

        torso = GetComponentInChildren<Torso>().GetComponent<Rigidbody>();
        hip = GetComponentInChildren<Hip>().GetComponent<Rigidbody>();

        m_rigidbodies = rigs.AllRigs;

        headGameObject = GetComponentInChildren<Head>().gameObject;
        headRigidBody = headGameObject.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        //Ignore "neverSwim" objects
        if (neverSwim) { return; }

        //Get the water height
        float w = MapSettings.GetCurrentWaterHeight(hip.transform.position);

        //If we are below the water level.
        if (hip.transform.position.y < w + 1)
        {
            // The hip counts as in the water while it is below w + 1, so up to one unit above the
            // surface. Only the first such step creates and starts the sound; later steps take the
            // else branch.
            if (!isSwimming)
            {
                //Create the splashy noise variable & attatch it to the gameobject
                swimmingEventInstance = RuntimeManager.CreateInstance(swimmingFMODEvent);
                RuntimeManager.AttachInstanceToGameObject(swimmingEventInstance, headGameObject.transform, headRigidBody);

                //Play the sound
                swimmingEventInstance.start();

                // Release will clean it up automatically after playback has stopped
                swimmingEventInstance.release();
            }
            else
            {
                // Feeds the head's current speed into PlayerMoveSpeed every physics step, so the
                // sound tracks how fast the player moves.
                swimmingEventInstance.setParameterByName("PlayerMoveSpeed", headRigidBody.velocity.magnitude, false);
            }

            isSwimming = true;

        }
        else
        {
            

            // isSwimming still holds the previous step's value here, so the leaving sound plays
            // once, on the step the hip rises out.
            if (isSwimming)
            {
                //PLy the leaving sound
                RuntimeManager.PlayOneShotAttached(leaverWaterFMODEvent, headGameObject);
            }


            isSwimming = false;
            // This runs on every dry step, not only the exit step; ALLOWFADEOUT lets the loop fade
            // out instead of cutting off.
            swimmingEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
            
        if (isSwimming)
        {
            // Keeps the time-since-grounded value in the 0 to 0.3 range while in water, e.g. 2.5
            // becomes 0.3.
            standing.sinceGrounded = Mathf.Clamp(standing.sinceGrounded, 0, 0.3f);

            for (int i = 0; i < m_rigidbodies.Count; i++)
            {
                Rigidbody tempRB = m_rigidbodies[i];

                // Null or destroyed entries in the list are skipped.
                if (tempRB != null)
                {
                    // Lift depends on each body's own height relative to the water. For example, a
                    // curve value of 1 with forceMultiplier 25 gives 1 * 25 * 1.3 = 32.5, applied
                    // as acceleration, so mass does not matter.
                    float force = curve.Evaluate(tempRB.transform.position.y - w) * forceMultiplier * 1.3f;


                    // A missing PlayerDeath component counts as alive.
                    if (death && death.dead)
                    {
                        

                        // Only parts below w + 0.3 are lifted; they get four times the force plus
                        // per-step damping that keeps 90 percent of x and z speed and 80 percent
                        // of y. Parts above that line get no push at all.
                        if (m_rigidbodies[i].transform.position.y < w + 0.3f)
                        {
                            force *= 4;
                            tempRB.velocity = new Vector3(tempRB.velocity.x * 0.9f, tempRB.velocity.y * 0.8f, tempRB.velocity.z * 0.9f);

                            //Force
                            tempRB.AddForce(Vector3.up * force, ForceMode.Acceleration);
                        }
                    }
                    else
                    {
                        //Boost Force for the torso, also to look like he's on the surface.
                        if (tempRB == torso)
                        {
                            // With the default of 2, the torso's 32.5 from the example above
                            // becomes 65.
                            force *= torsoMultiplier;
                        }

                        //Force
                        tempRB.AddForce(Vector3.up * force, ForceMode.Acceleration);
                    }

                }
            }
        }
    }

    private void OnDestroy()
    {
        // Stops the swim loop if the component is destroyed while it plays.
        swimmingEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

}
