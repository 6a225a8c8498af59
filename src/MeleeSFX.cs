/*
 * Plays FMOD sounds for a melee weapon or hand. Swing, hit and surface sounds are one-shots chosen
 * from inspector event paths, with surfaces picked by a numeric material ID. Collisions with
 * anything outside a Player-tagged root start an impact event whose parameters come from the
 * weapon material and the parent rigidbody's speed. The special-attack methods are called in
 * sequence: charge starts a stored looping instance, which the stop and release methods fade out,
 * and fully-charged and land fire independent events. Start must run first so isHand and the
 * rigidbody are set before any collision.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class MeleeSFX : MonoBehaviour
{
    /// <summary>
    /// Not sent in declaration order: OnCollisionEnter maps GunMetal to 0, GunWood to 1, MeleeHand
    /// to 2 and MeleeMetal to 3.
    /// </summary>
    public enum weaponMaterials
    {
        MeleeMetal,
        MeleeHand,
        GunMetal,
        GunWood
    }

    [SerializeField]
    weaponMaterials weaponmateral;

    /// <summary>
    /// Event paths chosen in the inspector; an empty one has nothing to play.
    /// </summary>
    [EventRef]
    public string swingSound;

    [EventRef]
    public string hitSound;

    [EventRef]
    public string Ground;
    [EventRef]
    public string Stone;
    [EventRef]
    public string Wood;
    [EventRef]
    public string Metal;
    [EventRef]
    public string Meat;
    [EventRef]
    public string Water;
    [EventRef]
    public string Asphalt;

    [EventRef]
    public string hitOther;

    [EventRef]
    public string specialChargeStart;

    [EventRef]
    public string specialFullyCharged;

    [EventRef]
    public string specialRelease;

    [EventRef]
    public string specialLand;

    private Rigidbody m_Rigidbody;

    private EventInstance specialStartInstance;
    private EventInstance specialReleaseInstance;
    private EventInstance specialLandInstance;
    private EventInstance impactEventInstance;

    private HandLeft handLeftComponent;
    private HandRight handRightComponent;

    /// <summary>
    /// True when HandLeft or HandRight sits on this same object; hands never create impact sounds.
    /// </summary>
    private bool isHand;
    /// <summary>
    /// These parameter names must match the parameters defined on the impact event.
    /// </summary>
    private string velocityParameter = "WeaponVelocity";
    private string materialParameter = "WeaponMaterial";
    /// <summary>
    /// Fixed event used for every collision impact, independent of the inspector fields.
    /// </summary>
    private string impactEvent = "{305c631d-6460-4fe8-a5fa-4ab93a1d8bbb}";

    void Start()
    {
        if (gameObject.GetComponent<HandLeft>() != null)
        {
            isHand = true;
        }
        if (gameObject.GetComponent<HandRight>() != null)
        {
            isHand = true;
        }
        // GetComponentInParent also checks this object, so a rigidbody here is found first; the
        // collision code reads it without a null check.
        m_Rigidbody = GetComponentInParent<Rigidbody>();
    }

    public void PlaySwingSound()
    {
        RuntimeManager.PlayOneShot(swingSound, this.transform.position);
    }

    public void PlayHitSound(bool hitmark)
    {
        // A hit on another target adds a non-positional one-shot before the positioned hit sound.
        if (hitmark)
        {
            RuntimeManager.PlayOneShot(hitOther);
        }
        RuntimeManager.PlayOneShot(hitSound, this.transform.position);
    }

    public void PlayHitWallSound(int materialID)
    {
        // IDs 0 to 6 map to the surface events in field order; any other ID plays nothing.
        switch (materialID)
        {
            case 0:
                RuntimeManager.PlayOneShot(Ground, this.transform.position);
                break;
            case 1:
                RuntimeManager.PlayOneShot(Stone, this.transform.position);
                break;
            case 2:
                RuntimeManager.PlayOneShot(Wood, this.transform.position);
                break;
            case 3:
                RuntimeManager.PlayOneShot(Metal, this.transform.position);
                break;
            case 4:
                RuntimeManager.PlayOneShot(Meat, this.transform.position);
                break;
            case 5:
                RuntimeManager.PlayOneShot(Water, this.transform.position);
                break;
            case 6:
                RuntimeManager.PlayOneShot(Asphalt, this.transform.position);
                break;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // The root tag is checked, so touching any part of a Player-tagged hierarchy makes no
        // sound.
        if (isHand == false && collision.gameObject.transform.root.gameObject.tag != "Player")
        {
            impactEventInstance = RuntimeManager.CreateInstance(impactEvent);

            // Each weapon material sets its own parameter value before the event starts.
            switch (weaponmateral)
            {
                case weaponMaterials.GunMetal:
                    impactEventInstance.setParameterByName(materialParameter, 0);
                    break;
                case weaponMaterials.GunWood:
                    impactEventInstance.setParameterByName(materialParameter, 1);
                    break;
                case weaponMaterials.MeleeHand:
                    impactEventInstance.setParameterByName(materialParameter, 2);
                    break;
                case weaponMaterials.MeleeMetal:
                    impactEventInstance.setParameterByName(materialParameter, 3);
                    break;
            }
            // Louder or different impacts follow from the rigidbody's speed magnitude at the
            // moment of the callback.
            impactEventInstance.setParameterByName(velocityParameter, m_Rigidbody.velocity.magnitude);
            impactEventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(m_Rigidbody.transform));
            impactEventInstance.start();
            // Releasing right after start frees the instance once it finishes playing, so nothing
            // has to be kept or cleaned up.
            impactEventInstance.release();
        }
    }

    public void SpecialAttackCharge()
    {
        // Kept in a field and attached to this object so the charge sound follows it and can later
        // be faded out by the stop or release methods.
        specialStartInstance = RuntimeManager.CreateInstance(specialChargeStart);
        specialStartInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject.transform.position));
        RuntimeManager.AttachInstanceToGameObject(specialStartInstance, this.gameObject);
        specialStartInstance.start();
        specialStartInstance.release();
    }

    public void SpecialAttackChargeStop()
    {
        // Fades out the charge instance saved by SpecialAttackCharge.
        specialStartInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void SpecialAttackFullyCharged()
    {
        // Held only in a local variable, so this sound cannot be stopped once started.
        EventInstance specialInstance = RuntimeManager.CreateInstance(specialFullyCharged);
        specialInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject.transform.position));
        specialInstance.start();
        specialInstance.release();
    }

    public void SpecialAttackRelease()
    {
        // The charge sound is faded first so it does not overlap the release sound, which follows
        // this object.
        specialStartInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        specialReleaseInstance = RuntimeManager.CreateInstance(specialRelease);
        RuntimeManager.AttachInstanceToGameObject(specialReleaseInstance, this.gameObject);
        specialReleaseInstance.start();
        specialReleaseInstance.release();
    }

    public void SpecialAttackLand()
    {
        // Positioned once at the call point and not attached, so it stays where the landing
        // happened.
        specialLandInstance = RuntimeManager.CreateInstance(specialLand);
        specialLandInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject.transform.position));
        specialLandInstance.start();
        specialLandInstance.release();
    }
}
