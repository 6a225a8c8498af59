using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;

/// <summary>
/// Plays vehicle collision and crash sounds and fires collisionEvent on large impacts.
/// </summary>
public class TakeCollisionDamage : MonoBehaviour
{
    Damagable damagable;

    public UnityEngine.Events.UnityEvent collisionEvent;

    public float multiplier = 1;
    public float eventDamageThreshold = 250;
    public bool ignoreGround;

    VehicleSoundHandler vehicleSoundHandler;

    private Rigidbody m_rigidbody;
    private Seat m_DriverSeat;

    // Start is called before the first frame update
    void Start()
    {
        damagable = GetComponent<Damagable>();
        vehicleSoundHandler = GetComponentInParent<VehicleSoundHandler>();

        List<Seat> seats = new List<Seat>();
        GetComponentsInChildren(seats);
        // The driver seat is the first seat with an input handler; networked matches need one to
        // exist.
        m_DriverSeat = seats.Find((Seat s) => s.inputHandler != null);

        m_rigidbody = GetComponent<Rigidbody>();
    }

    void OnCollisionEnter(Collision collision)
    {
        //Ignore local transform collisions
        //Used for cannon colliders and things
        if (collision.transform.root == transform.root)
        {
            return;
        }

        if (vehicleSoundHandler)
        {
            //Sound
            if (collision.gameObject.transform.root.gameObject.tag != "Player")
            {
                // Collisions slower than 0.05 or with the listed layers make no impact sound.
                if (collision.relativeVelocity.magnitude > 0.05 && (collision.gameObject.layer != 14 && collision.gameObject.layer != 15 && collision.gameObject.layer != 16 && collision.gameObject.layer != 4 && collision.gameObject.layer != 5 && collision.gameObject.layer != 25 && collision.gameObject.layer != 26 && collision.gameObject.layer != 28 && collision.gameObject.layer != 31))
                {
                    vehicleSoundHandler.VehicleColission(collision.relativeVelocity.magnitude, collision.gameObject);
                }
            }
        }

        //If the mass is less than 500 ignore it all together
        if(collision.rigidbody && collision.rigidbody.mass < 500)
        {
            return;
        }

        //If in a networked match, ignore collisions that aren't towards the vehicle driver
        if (PhotonServerConnector.IsNetworkMatch && m_DriverSeat.occupant != Player.localPlayer.transform)
        {
            return;
        }

        if (vehicleSoundHandler)
        {
            //Sound
            if (collision.impulse.magnitude > 50000)
            {
                //Do da crash
                vehicleSoundHandler.Crash();
                collisionEvent.Invoke();
            }
        }
    }
}
