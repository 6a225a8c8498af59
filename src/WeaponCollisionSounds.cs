/*
 * Plays impact sounds from collisions of the nearest parent rigidbody. Start adds a
 * CollisionAction to that body and subscribes Enter and Stay. Each enter maps the impulse
 * magnitude to a volume, then plays a random collision clip at a random pitch on this object's
 * AudioSource.
 */
using UnityEngine;

public class WeaponCollisionSounds : MonoBehaviour
{
    private AudioSource au;
    public AudioClip[] collisionClips;
    public Vector2 enterValues;
    public Vector2 endValues;
    public AudioClip[] dragClips;
    public Vector2 enterValuesDrag;
    public Vector2 endValuesDrag;
    public float pitchMin = 0.9f;
    public float pitchMax = 1.1f;
    private float cd = 0.1f;

	void Start () 
    {
        au = GetComponent<AudioSource>();
        CollisionAction towerCollisions = GetComponentInParent<Rigidbody>().gameObject.AddComponent<CollisionAction>();
        towerCollisions.enterAction += Enter;
        towerCollisions.stayAction += Stay;
    }
	void Stay (Collision collsion)
    {
    }
    void Enter (Collision collsion)
    {
        PlayImpact(collsion);
    }
    void Update ()
    {

    }

    void PlayImpact(Collision collsion)
    {
        float value = collsion.impulse.magnitude;
        // InverseLerp clamps its result, so an impulse at or below enterValues.x gives 0 and no
        // sound. With a range of 2 to 10 and an impulse of 6 it gives 0.5, and the volume lands
        // halfway between endValues.x and endValues.y.
        float inverse = Mathf.InverseLerp(enterValues.x, enterValues.y, value);
        if (inverse == 0)
            return;

        float volume = Mathf.Lerp(endValues.x, endValues.y, inverse);
        au.pitch = Random.Range(pitchMin, pitchMax);
        au.PlayOneShot(collisionClips[Random.Range(0, collisionClips.Length)], volume);
    }
}
