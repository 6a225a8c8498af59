/*
 * A vehicle seat that the local player interacts with to sit down. Sit records the occupant and
 * its rigidbody holder, gives the input handler control only if the occupant has control, closes
 * the door, and raises the enter event. LeaveSeat reverses these steps. Eject ragdolls the
 * occupant and gets it out toward the front exit. Update ejects automatically once the exit point
 * drops below water height.
 */
using UnityEngine;
using UnityEngine.Events;

public class Seat : Interactable
{
	public int NetworkIndex { get; private set; }

	[HideInInspector]
	public SeatExit exit;

	public FrontExit frontExit;

	public GenericInputHandler inputHandler;

	public Rigidbody hipConnectionRig;

	public Rigidbody inheritVelocityFromRig;

	[HideInInspector]
	public Transform occupant;

	[HideInInspector]
	public RigidbodyHolder rigidbodyHolderOfOccupant;

	public CarDoor door;

	public UnityEvent leaveSeatEvent;

	public UnityEvent enterSeatEvent;

	private VehicleSoundHandler vehicleSoundHandler;

	public bool freeY;

	private Car car;

	private Vector3 lastPos;

	private float forceMultiplier = 7f;

	public override void Awake()
	{
		vehicleSoundHandler = base.transform.GetComponentInParent<VehicleSoundHandler>();
		exit = GetComponentInChildren<SeatExit>();
		frontExit = GetComponentInChildren<FrontExit>();
		car = GetComponent<Car>();
		// The bound key is read once at Awake, so the prompt does not follow later rebinding.
		PromptText = $"PRESS [ {TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact)} ] TO ENTER VEHICLE";
	}

	public void SetNetworkIndex(int newIndex)
	{
		NetworkIndex = newIndex;
	}

	private void Update()
	{
		// Uses the SeatExit found at Awake. Nothing is checked while the seat is empty.
		if (occupant && exit.transform.position.y < MapSettings.currentWaterHeight)
		{
			if (car)
			{
				// Car is looked up on this same object, so it is null unless the seat shares an
				// object with the Car.
				car.RemoveColliders();
			}
			Eject();
		}
	}

	public void Sit(Transform sitterRoot, GameObject listenerGameObject)
	{
		occupant = sitterRoot;
		// Stored so AddForceToAllRigs can reach the occupant's current rigidbodies.
		rigidbodyHolderOfOccupant = occupant.GetComponent<RigidbodyHolder>();
		// Only an occupant with control gets input and the engine sound. Any occupant still closes
		// the door and fires the event.
		if (inputHandler && occupant.GetComponent<HasControl>().hasControl)
		{
			inputHandler.hasControl = true;
			if (vehicleSoundHandler)
			{
				vehicleSoundHandler.StartSound(occupant.gameObject);
			}
		}
		if (door)
		{
			door.CloseDoor();
		}
		enterSeatEvent.Invoke();
		if (vehicleSoundHandler)
		{
			vehicleSoundHandler.Enter(listenerGameObject);
		}
	}

	public void Eject()
	{
		if (occupant)
		{
			Transform target = null;
			// Eject itself leaves occupant set. Within this class, only LeaveSeat clears it.
			occupant.transform.root.GetComponent<RagdollHandler>().Fall(2f, sound: false);
			if (frontExit)
			{
				// Without a FrontExit, target stays null when passed to GetOut.
				target = frontExit.transform;
			}
			occupant.GetComponent<Sitting>().GetOut(target, 1f, makePlayerRagdoll: false);
			if (vehicleSoundHandler)
			{
				vehicleSoundHandler.Eject();
			}
		}
	}

	public void LeaveSeat(GameObject listenerGameObject)
	{
		if (inputHandler)
		{
			inputHandler.hasControl = false;
			inputHandler.ResetInput();
		}
		occupant = null;
		rigidbodyHolderOfOccupant = null;
		if (door)
		{
			door.OpenDoor();
		}
		leaveSeatEvent.Invoke();
		if (vehicleSoundHandler)
		{
			vehicleSoundHandler.Exit(listenerGameObject);
		}
	}

	private void LateUpdate()
	{
		_ = (bool)occupant;
	}

	private void FixedUpdate()
	{
		_ = (bool)occupant;
	}

	public void AddForceToAllRigs(Vector3 force)
	{
		if (!rigidbodyHolderOfOccupant)
		{
			return;
		}
		foreach (Rigidbody allRig in rigidbodyHolderOfOccupant.AllRigs)
		{
			// Only rigidbodies with drag above 5 are pushed, and they are pushed harder the more
			// drag they have. Drag 25 gives a factor of 1 + 125 × 0.02 = 3.5.
			if (allRig != null && allRig.drag > 5f)
			{
				allRig.AddForce(force * (1f + Mathf.Pow(allRig.drag, 1.5f) * 0.02f), ForceMode.Acceleration);
			}
		}
	}

	public override void Interact()
	{
		// Both timers must pass, over 0.5 since sitting and over 0.25 since leaving, before
		// switching to this seat.
		if (Player.localPlayer.m_sitting.sinceSit > 0.5f && Player.localPlayer.m_sitting.sinceLeftSeat > 0.25f)
		{
			Player.localPlayer.m_sitting.SetNewSeat(this);
		}
	}
}
