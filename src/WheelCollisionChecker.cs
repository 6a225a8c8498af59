/*
 * Marks a wheel as grounded whenever its collider touches something outside its own vehicle, and
 * optionally reports the hit to the vehicle's sound handler. Both enter and stay go through
 * Collide, so while contact lasts each physics step sets groundAmount to 1 and sinceGrounded to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class WheelCollisionChecker : MonoBehaviour
{
    public bool active = true;
    public float collisionMagintudeMultiplier = 2.4f;
    public bool rightWheel = true;
    public bool useForCollisionSounds;
    HasControl hasControl;
    Sitting sitting;
    List<Rigidbody> m_rigidbodies;
    Car car;
    Wheel wheel;
    VehicleSoundHandler vehicleSoundHandler;

    void Start()
    {
        wheel = GetComponent<Wheel>();
        car = transform.root.GetComponentInChildren<Car>();
        sitting = GetComponentInParent<Sitting>();
        hasControl = transform.root.GetComponent<HasControl>();
        vehicleSoundHandler = GetComponentInParent<VehicleSoundHandler>();
    }

    void OnCollisionStay(Collision collision)
    {
         Collide(collision);
    }
    void OnCollisionEnter(Collision collision)
    {
        Collide(collision);
    }
    void Collide(Collision collision)
    {
        // Contacts within the vehicle's own hierarchy are ignored, so the vehicle cannot ground
        // its own wheel.
        if (collision.transform.root == transform.root)
            return;

        if (!active)
            return;
        
        if (vehicleSoundHandler && useForCollisionSounds)
        {
            // No sound comes from hits on anything rooted at a Player-tagged object, from a fixed
            // set of layers, or from contacts at relative speed of 0.05 or less. Stay contacts
            // also pass through here, so a sliding contact above that speed requests a sound every
            // physics step.
            if (collision.gameObject.transform.root.gameObject.tag != "Player")
            {
                if (collision.relativeVelocity.magnitude > 0.05 && collision.gameObject.layer != 12 && collision.gameObject.layer != 14 && collision.gameObject.layer != 15 && collision.gameObject.layer != 16 && collision.gameObject.layer != 4
                    && collision.gameObject.layer != 5 && collision.gameObject.layer != 25 && collision.gameObject.layer != 26 && collision.gameObject.layer != 28 && collision.gameObject.layer != 31)
                {
                    vehicleSoundHandler.VehicleColission(collision.relativeVelocity.magnitude, collision.gameObject);
                }
            }
        }

        // This runs whether or not a sound was requested; only self contacts and active = false
        // skip it.
        wheel.groundAmount = 1;
        wheel.sinceGrounded = 0;
        wheel.isActive = true;
    }
}
