using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Free fall after leaving the drop transport. The component is enabled exactly while the
/// character skydives: it steers the body with the movement input against air drag, and the
/// controlling client ends it on landing and reports the landing to the server.
/// </summary>
public class Skydiving : MonoBehaviour
{
    public bool isSkydiving;

    public bool isOnTruck;

    public float steerForce = 10f;

    public float airDrag = 1f;

    /// <summary>
    /// Seconds after the launch before ground contact counts as a landing.
    /// </summary>
    public float minFallTime = 1f;

    private float sinceLaunch;

    private RigidbodyHolder rigs;

    private InputHandler input;

    private StandingDataHandler standingData;

    private HasControl hasControl;

    private Sitting sitting;

    private Swimming swimming;

    private Player player;

    private NetworkPlayer netPlayer;

    private void Awake()
    {
        rigs = GetComponent<RigidbodyHolder>();
        input = GetComponent<InputHandler>();
        standingData = GetComponent<StandingDataHandler>();
        hasControl = GetComponent<HasControl>();
        sitting = GetComponent<Sitting>();
        swimming = GetComponent<Swimming>();
        player = GetComponent<Player>();
        netPlayer = GetComponent<NetworkPlayer>();
    }

    private void OnEnable()
    {
        isSkydiving = true;
        sinceLaunch = 0f;
        if (netPlayer)
        {
            netPlayer.StartSkydiving();
        }
    }

    private void OnDisable()
    {
        isSkydiving = false;
        if (netPlayer)
        {
            netPlayer.StopSkydiving();
        }
    }

    private void FixedUpdate()
    {
        sinceLaunch += Time.fixedDeltaTime;
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].AddForce(input.inputMovementDirection * steerForce - allRigs[i].velocity * airDrag, ForceMode.Acceleration);
            }
        }
        if (hasControl.hasControl && sinceLaunch > minFallTime && (standingData.isGrounded || swimming.isSwimming))
        {
            Land(true);
        }
    }

    /// <summary>
    /// Leaves any seat and starts the fall, adding velocity to every body rigidbody.
    /// </summary>
    public void Launch(Vector3 velocity)
    {
        if (sitting.isSeated)
        {
            sitting.GetOut();
        }
        isOnTruck = false;
        enabled = true;
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].AddForce(velocity, ForceMode.VelocityChange);
            }
        }
    }

    public void NetworkLaunch(Vector3 velocity)
    {
        Launch(velocity);
    }

    public void NetworkLand(Vector3 position)
    {
        player.MovePlayer(position);
        Land(false);
    }

    private void Land(bool sendToServer)
    {
        if (sendToServer && PhotonServerConnector.IsNetworkMatch && netPlayer)
        {
            netPlayer.SendSkydivingLand(player.Hip.transform.position);
        }
        enabled = false;
    }
}
