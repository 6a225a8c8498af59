using Landfall.Network;
using System;
using UnityEngine;

/// <summary>
/// A drivable vehicle. The client that drives it (after LocalDrive, or any client outside a
/// network match) simulates its main body: throttle pushes it forward and steering turns it, as
/// far as its wheels touch the ground, and sideways sliding is held back by grip, less while
/// drifting. After the local driver gets out, that client keeps simulating the car for a while
/// and sends its pose to the others, until another client's update takes over. On every other
/// client the body is kinematic, counts as grounded and eases to the pose received from the
/// network, with the received input on its input handler; updates for a car driven here are
/// ignored. A frozen car stays where it is until it is driven or updated.
/// </summary>
public class Car : MonoBehaviour
{
	public bool DONT_DELETE_ME;

	public Rigidbody mainRig;

	public float driveForce = 15f;

	public float turnForce = 3f;

	public float grip = 5f;

	public float driftGrip = 1f;

	public float topSpeed = 30f;

	public float networkLerpSpeed = 10f;

	[HideInInspector]
	public GenericInputHandler input;

	[HideInInspector]
	public Seat driverSeat;

	[HideInInspector]
	public float groundMultiplier;

	[HideInInspector]
	public bool isFrozen;

	[HideInInspector]
	public float drivePitch;

	[HideInInspector]
	public float driveVolume;

	[HideInInspector]
	public Vector3 recievedPosition;

	[HideInInspector]
	public Quaternion recievedRotation;

	private const float SEND_RATE = 0.1f;

	private Wheel[] wheels;

	private VehicleSoundHandler sound;

	private int carIndex;

	private bool isLocal;

	private PhotonServerHandler temporaryOwner;

	private float temporaryOwnerTime;

	private float sendCounter;

	private bool wasHonking;

	private Vector3 lastPosition;

	private void Awake()
	{
		wheels = GetComponentsInChildren<Wheel>();
		sound = GetComponent<VehicleSoundHandler>();
		input = GetComponentInChildren<GenericInputHandler>();
		Seat[] seats = GetComponentsInChildren<Seat>();
		for (int i = 0; i < seats.Length; i++)
		{
			if (seats[i].inputHandler)
			{
				driverSeat = seats[i];
			}
		}
		isLocal = !PhotonServerConnector.IsNetworkMatch;
		mainRig.isKinematic = !isLocal;
		recievedPosition = mainRig.position;
		recievedRotation = mainRig.rotation;
		lastPosition = mainRig.position;
	}

	private void FixedUpdate()
	{
		if (isFrozen)
		{
			return;
		}
		if (isLocal)
		{
			Drive();
		}
		else
		{
			groundMultiplier = 1f;
			mainRig.position = Vector3.Lerp(mainRig.position, recievedPosition, Time.fixedDeltaTime * networkLerpSpeed);
			mainRig.rotation = Quaternion.Slerp(mainRig.rotation, recievedRotation, Time.fixedDeltaTime * networkLerpSpeed);
		}
		Vector3 velocity = (mainRig.position - lastPosition) / Time.fixedDeltaTime;
		lastPosition = mainRig.position;
		drivePitch = Mathf.Clamp01(velocity.magnitude / topSpeed);
		driveVolume = Mathf.Clamp01(Mathf.Abs(Vector3.Dot(velocity, mainRig.transform.right)) / topSpeed * 3f) * groundMultiplier;
	}

	private void Drive()
	{
		int grounded = 0;
		for (int i = 0; i < wheels.Length; i++)
		{
			if (wheels[i].isActive)
			{
				grounded++;
			}
		}
		groundMultiplier = (wheels.Length > 0) ? ((float)grounded / wheels.Length) : 0f;
		Transform body = mainRig.transform;
		float forwardSpeed = Vector3.Dot(mainRig.velocity, body.forward);
		float sidewaysSpeed = Vector3.Dot(mainRig.velocity, body.right);
		mainRig.AddForce(body.forward * input.inputDirection.z * driveForce * groundMultiplier, ForceMode.Acceleration);
		mainRig.AddTorque(body.up * input.inputDirection.x * turnForce * groundMultiplier * Mathf.Clamp(forwardSpeed * 0.2f, -1f, 1f), ForceMode.Acceleration);
		mainRig.AddForce(-body.right * sidewaysSpeed * (input.space ? driftGrip : grip) * groundMultiplier, ForceMode.Acceleration);
	}

	private void Update()
	{
		if (temporaryOwner)
		{
			temporaryOwnerTime -= Time.deltaTime;
			sendCounter += Time.deltaTime;
			if (sendCounter >= SEND_RATE)
			{
				sendCounter = 0f;
				temporaryOwner.SendCarTempUpdate(mainRig.position, mainRig.rotation, carIndex);
			}
			if (temporaryOwnerTime <= 0f)
			{
				temporaryOwner = null;
				StopLocalDrive();
			}
		}
		if (!sound || isFrozen)
		{
			return;
		}
		if (driverSeat && driverSeat.occupant)
		{
			sound.Drive();
		}
		else
		{
			sound.StopDrive();
		}
		if (input.space && groundMultiplier > 0f)
		{
			sound.Skid();
		}
		else
		{
			sound.StopSkid();
		}
		if (input.pressedH && !wasHonking)
		{
			sound.Honk();
		}
		wasHonking = input.pressedH;
	}

	private void StopLocalDrive()
	{
		isLocal = false;
		mainRig.isKinematic = true;
		recievedPosition = mainRig.position;
		recievedRotation = mainRig.rotation;
	}

	public void LocalDrive()
	{
		isLocal = true;
		isFrozen = false;
		temporaryOwner = null;
		mainRig.isKinematic = false;
	}

	public void AssignLocalTemporaryOwner(PhotonServerHandler handler, float time)
	{
		temporaryOwner = handler;
		temporaryOwnerTime = time;
		sendCounter = 0f;
	}

	public void NetworkUpdate(Vector3 pos, Quaternion rot, Vector3 inputDirection, CarDrivingState state)
	{
		if (temporaryOwner)
		{
			temporaryOwner = null;
			StopLocalDrive();
		}
		else if (isLocal)
		{
			return;
		}
		isFrozen = false;
		recievedPosition = pos;
		recievedRotation = rot;
		input.inputDirection = inputDirection;
		input.space = (state & CarDrivingState.TokyoDrift) != 0;
		input.pressedH = (state & CarDrivingState.Honking) != 0;
	}

	public void Freeze()
	{
		isFrozen = true;
		mainRig.isKinematic = true;
	}

	public void AssignIndex(int index)
	{
		carIndex = index;
	}

	public void RemoveColliders()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			Destroy(colliders[i]);
		}
	}

	public Damagable ApplyNetworkDamagable(byte partIndex, float health, string partName, int carIndex, Action<int, byte, float> onDamage)
	{
		Damagable[] parts = GetComponentsInChildren<Damagable>(true);
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i].name == partName)
			{
				parts[i].NetworkInit(partIndex, health, carIndex, onDamage);
				return parts[i];
			}
		}
		return null;
	}
}
