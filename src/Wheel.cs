/*
 * Tracks whether a car wheel counts as grounded and which way its first child faces, and tears the
 * wheel down when it is destroyed. Start caches the wheel's own components and the main body of
 * the parent Car, and Update relies on them. KillWheel disables this component, switches off the
 * collision and raycast checkers, shrinks the collider, hides the tire and plays the debris
 * particles.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public ParticleSystem[] destroyParts;

    public float sinceGrounded;

    public float groundAmount;

    public Rigidbody rig;

    public Rigidbody carRig;

    public bool isActive;

    private WheelCollisionChecker collisionChecker;

    private HoverRaycaster raycastChecker;

    public Vector3 forward;

    private ConfigurableJoint joint;

    public SphereCollider collider;

    public GameObject tire;

    private void Start()
    {
        rig = GetComponent<Rigidbody>();
        collisionChecker = GetComponent<WheelCollisionChecker>();
        raycastChecker = GetComponent<HoverRaycaster>();
        joint = GetComponent<ConfigurableJoint>();
        collider = GetComponentInChildren<SphereCollider>();
        carRig = GetComponentInParent<Car>().mainRig;
    }

    private void Update()
    {
        // While the car body is kinematic the whole update is skipped, so sinceGrounded stops
        // counting and isActive keeps its last value.
        if (!carRig.isKinematic)
        {
            // sinceGrounded only grows in this class, and it is read before this frame's
            // increment, so isActive is true only while the value is still under 0.1 seconds.
            isActive = (sinceGrounded < 0.1f);
            forward = transform.GetChild(0).forward;
            sinceGrounded += Time.deltaTime;
        }
    }

    public void KillWheel()
    {
        base.enabled = false;
        isActive = false;
        if (collisionChecker)
        {
            collisionChecker.active = false;
        }
        if (raycastChecker)
        {
            raycastChecker.active = false;
        }
        if (collider)
        {
            // Keeps a small collider after the tire is gone, for example a radius of 0.4 becomes
            // 0.1.
            collider.radius *= 0.25f;
        }
        if (tire)
        {
            tire.SetActive(value: false);
        }
        for (int i = 0; i < destroyParts.Length; i++)
        {
            // Each debris system is moved to the wheel before playing, so it can sit anywhere
            // beforehand.
            destroyParts[i].transform.position = transform.position;
            destroyParts[i].Play();
        }
    }
}
