using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// The seat the player sits in. Seats of a car go through the server in a network match; other
/// seats, such as the drop transport's, are taken and left locally. While seated the body is held
/// at the seat and moves with it.
/// </summary>
public class Sitting : MonoBehaviour
{
    [HideInInspector]
    public Seat currentSeat;

    public float sinceSit = 10f;

    public float sinceLeftSeat = 10f;

    private Player player;

    private HasControl hasControl;

    private RigidbodyHolder rigs;

    private RagdollHandler ragdoll;

    private WeaponHandler weaponHandler;

    private PlayerCamera playerCamera;

    private NetworkPlayer netPlayer;

    public bool isSeated
    {
        get { return currentSeat != null; }
    }

    private void Awake()
    {
        player = GetComponent<Player>();
        hasControl = GetComponent<HasControl>();
        rigs = GetComponent<RigidbodyHolder>();
        ragdoll = GetComponent<RagdollHandler>();
        weaponHandler = GetComponent<WeaponHandler>();
        playerCamera = GetComponentInChildren<PlayerCamera>(true);
        netPlayer = GetComponent<NetworkPlayer>();
    }

    private void Update()
    {
        sinceSit += Time.deltaTime;
        sinceLeftSeat += Time.deltaTime;
        // Only a seat entered through Seat.Sit is left with the interact key; the drop transport
        // is left by dropping.
        if (isSeated && hasControl.hasControl && sinceSit > 0.5f && currentSeat.occupant == transform && TABGInput.PlayerActions.Instance.Interact.WasPressed)
        {
            GetOut();
        }
    }

    private void FixedUpdate()
    {
        if (!isSeated)
        {
            return;
        }
        player.MovePlayer(currentSeat.transform.position);
        SetVelocity(currentSeat.inheritVelocityFromRig ? currentSeat.inheritVelocityFromRig.velocity : Vector3.zero);
    }

    private void SetVelocity(Vector3 velocity)
    {
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].velocity = velocity;
            }
        }
    }

    public void SetNewSeat(Seat seat)
    {
        if (PhotonServerConnector.IsNetworkMatch && seat.GetComponentInParent<Car>())
        {
            netPlayer.RequestSeat(seat, SeatAction.GetIn);
            return;
        }
        Sit(seat);
    }

    public void NetworkForceSit(Seat seat, SeatAction action)
    {
        if (action == SeatAction.GetIn)
        {
            Sit(seat);
        }
        else if (isSeated)
        {
            Leave(null, 1f, false);
        }
    }

    public void GetOut()
    {
        if (!isSeated)
        {
            return;
        }
        if (PhotonServerConnector.IsNetworkMatch && currentSeat.GetComponentInParent<Car>())
        {
            netPlayer.RequestSeat(currentSeat, SeatAction.GetOut);
            return;
        }
        Leave(null, 1f, false);
    }

    /// <summary>
    /// Leaves at once at target (the seat's exit when null), keeping velocityMultiplier times the
    /// vehicle's velocity.
    /// </summary>
    public void GetOut(Transform target, float velocityMultiplier, bool makePlayerRagdoll)
    {
        if (isSeated)
        {
            Leave(target, velocityMultiplier, makePlayerRagdoll);
        }
    }

    private void Sit(Seat seat)
    {
        if (isSeated)
        {
            Leave(null, 0f, false);
        }
        currentSeat = seat;
        sinceSit = 0f;
        seat.Sit(transform, playerCamera.gameObject);
        // Re-equipping lets Holding and WeaponHandler set the held weapon up for the seated pose.
        weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon;
    }

    private void Leave(Transform target, float velocityMultiplier, bool makePlayerRagdoll)
    {
        Seat seat = currentSeat;
        currentSeat = null;
        sinceLeftSeat = 0f;
        if (seat.occupant == transform)
        {
            seat.LeaveSeat(playerCamera.gameObject);
        }
        if (!target)
        {
            target = seat.exit ? seat.exit.transform : seat.transform;
        }
        player.MovePlayer(target.position);
        SetVelocity(seat.inheritVelocityFromRig ? seat.inheritVelocityFromRig.velocity * velocityMultiplier : Vector3.zero);
        if (makePlayerRagdoll)
        {
            ragdoll.Fall(1f, false);
        }
        weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon;
    }
}
