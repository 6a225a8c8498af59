/*
 * Moves a transport body in a straight line from a start point to an end point, and launches the
 * local player out of it. Offline, Start picks a random path itself. In a network match the path
 * and a drop-request callback arrive through ClientInit, and SyncProgress can overwrite how far
 * along the path the body is. Pressing Interact either jumps at once (offline) or sends a drop
 * request (networked), after which ClientDropped takes the player out of the seat and jumps.
 * hasDropped and hasJumped make each of these steps run only once.
 */
using Landfall.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dropper : MonoBehaviour
{
	/// <summary>
	/// Seconds for progress to go from 0 to 1 while flying: LateUpdate adds deltaTime / 45 each
	/// frame, so after 22.5 s the body is halfway along the path.
	/// </summary>
	private float totalFlyingTime = 45f;

	private float m_Tick;

	/// <summary>
	/// True while the local player is riding the transport; Jump clears it.
	/// </summary>
	public bool hasNotDropped;

	[HideInInspector]
	public Transform dropperObject;

	private Vector3 startPos;

	private Vector3 endPos;

	private float progress;

	private bool isFlying;

	private Vector3 pathToTravel;

	private Vector3 velocity;

	private bool hasDropped;

	private bool hasJumped;

	/// <summary>
	/// Callback that sends a drop request with a direction. ClientInit appends to it with
	/// Delegate.Combine, so each call adds another handler, and every handler runs on each request.
	/// </summary>
	private Action<Vector3> m_RequestDropAction;

	public static Dropper Instance;

	private const float SEND_INTERVAL = 1f;

	/// <summary>
	/// Time.time of the last drop request. It starts at 0, so no request can go out before one
	/// second of game time has passed.
	/// </summary>
	private float m_LastSentTime;

	public Seat PlayerSeat
	{
		get;
		private set;
	}

	public Vector3 StartPosition => startPos;

	public Vector3 EndPosition => endPos;

	public float TimeAlive
	{
		get;
		private set;
	}

	/// <summary>
	/// The first child is the moving body, and its Seat is where the local player is placed.
	/// Instance points to the Dropper that woke most recently.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		dropperObject = base.transform.GetChild(0);
		PlayerSeat = GetComponentInChildren<Seat>();
	}

	private void Start()
	{
		if (!PhotonServerConnector.IsNetworkMatch)
		{
			StartFlying();
			ClientSet(startPos, endPos);
		}
	}

	/// <summary>
	/// Stores the path, draws it on the map, turns the body and the player's camera rigs to face
	/// along it, and seats the local player. Offline, Start calls this after GetPositions has
	/// already filled startPos and endPos, so it repeats that setup with the same values.
	/// </summary>
	private void ClientSet(Vector3 start, Vector3 end)
	{
		startPos = start;
		endPos = end;
		InventoryUI.instance.GetComponentInChildren<MapHandler>(includeInactive: true).DrawTruck(start, end);
		pathToTravel = endPos - startPos;
		dropperObject.position = startPos;
		dropperObject.transform.rotation = Quaternion.LookRotation(pathToTravel);
		Player.localPlayer.transform.root.GetComponent<Sitting>().currentSeat = PlayerSeat;
		Player.localPlayer.GetComponentInChildren<VisualEffects>().AddVisualEffect(VisualEffect.CamShake, 1f, 10f);
		if (Player.localPlayer)
		{
			Player.localPlayer.GetComponentInChildren<CameraMovement>().transform.GetChild(0).rotation = Quaternion.LookRotation(pathToTravel);
			Player.localPlayer.GetComponentInChildren<CameraMovement>().transform.GetChild(0).GetChild(0)
				.rotation = Quaternion.LookRotation(pathToTravel);
			Player.localPlayer.GetComponent<Skydiving>().isOnTruck = true;
			hasNotDropped = true;
		}
	}

	public float GetProgress()
	{
		return progress;
	}

	public void ClientInit(Vector3 start, Vector3 end, Action<Vector3> a)
	{
		m_RequestDropAction = (Action<Vector3>)Delegate.Combine(m_RequestDropAction, a);
		ClientSet(start, end);
		isFlying = true;
	}

	public void Destroy()
	{
	}

	public void SyncProgress(float newPlaneProgress)
	{
		progress = newPlaneProgress;
	}

	public void RemoteClientDropped(bool teamMate)
	{
	}

	/// <summary>
	/// Handles the reply to a drop request. hasDropped stops Update from sending more requests, and
	/// the player leaves the seat before Jump launches them.
	/// </summary>
	public void ClientDropped()
	{
		if (!hasDropped)
		{
			hasDropped = true;
			Player.localPlayer.transform.root.GetComponent<Sitting>().GetOut();
			Jump();
		}
	}

	/// <summary>
	/// hasJumped makes this run once, whether it is reached from Update offline or from
	/// ClientDropped. It restores the normal camera culling mask, starts skydiving along the
	/// camera's forward direction, and adds a velocity change of 100 in that direction to every
	/// rigidbody of the player.
	/// </summary>
	private void Jump()
	{
		if (hasJumped)
		{
			return;
		}
		hasJumped = true;
		if (Player.localPlayer)
		{
			hasNotDropped = false;
			Player.localPlayer.m_cameraMovement.m_Camera.cam.cullingMask = Player.localPlayer.m_cameraMovement.m_normalMask;
			List<Rigidbody> allRigs = Player.localPlayer.GetComponent<RigidbodyHolder>().AllRigs;
			Player.localPlayer.GetComponent<Skydiving>().Launch(Player.localPlayer.m_playerCamera.transform.forward);
			for (int i = 0; i < allRigs.Count; i++)
			{
				allRigs[i].AddForce(Player.localPlayer.m_playerCamera.transform.forward * 100f, ForceMode.VelocityChange);
			}
		}
	}

	private IEnumerator DisableAfterDelay()
	{
		yield return new WaitForSeconds(20f);
	}

	private void Update()
	{
		if (!hasDropped && TABGInput.PlayerActions.Instance.Interact.WasPressed)
		{
			if (PhotonServerConnector.IsNetworkMatch)
			{
				if (m_RequestDropAction != null)
				{
					// Sends only when at least one second has passed since the last request. With
					// a request at 10.0 s, a press at 10.6 s is ignored and a press at 11.0 s is
					// sent.
					if (!(Time.time - 1f < m_LastSentTime))
					{
						m_LastSentTime = Time.time;
						Vector3 obj = Player.localPlayer.m_playerCamera.transform.forward;
						m_RequestDropAction(obj);
					}
				}
			}
			else
			{
				hasDropped = true;
				Jump();
			}
		}
	}

	private void LateUpdate()
	{
		float deltaTime = Time.deltaTime;
		if (isFlying)
		{
			// SyncProgress only replaces the value; between syncs, local frames keep adding to it.
			progress += deltaTime / totalFlyingTime;
		}
		// The position is a linear blend of start and end. At progress 0.25 on a path from (-1200,
		// 200, 0) to (1200, 200, 0), x is -600.
		Vector3 position = startPos + pathToTravel * progress;
		dropperObject.position = position;
		// Both timers use unscaled time, so they keep counting at real speed when the time scale
		// changes.
		TimeAlive += Time.unscaledDeltaTime;
		m_Tick += Time.unscaledDeltaTime;
	}

	public Vector3 GetDropPosition()
	{
		return dropperObject.position - Vector3.down * 5f;
	}

	public void StartFlying()
	{
		GetPositions();
		isFlying = true;
		hasNotDropped = true;
	}

	/// <summary>
	/// The first random draw picks a path along x or along z, and the second picks its direction,
	/// so each of the four cases has about even odds. The path runs from -1200 to 1200 on its main
	/// axis at a y of 200. The other coordinate is random within ±1000 at each end, and then both
	/// ends are shifted on that axis by the white ring's position.
	/// </summary>
	private void GetPositions()
	{
		float num = 200f;
		float num2 = 1200f;
		float num3 = 1000f;
		float num4 = 1000f;
		if (UnityEngine.Random.value > 0.5f)
		{
			if (UnityEngine.Random.value > 0.5f)
			{
				startPos = new Vector3(0f - num2, num, UnityEngine.Random.Range(0f - num3, num3));
				endPos = new Vector3(num2, num, UnityEngine.Random.Range(0f - num4, num4));
				startPos += Vector3.forward * TheRing.Instance.currentWhiteRingPosition.z;
				endPos += Vector3.forward * TheRing.Instance.currentWhiteRingPosition.z;
			}
			else
			{
				startPos = new Vector3(num2, num, UnityEngine.Random.Range(0f - num3, num3));
				endPos = new Vector3(0f - num2, num, UnityEngine.Random.Range(0f - num4, num4));
				startPos += Vector3.forward * TheRing.Instance.currentWhiteRingPosition.z;
				endPos += Vector3.forward * TheRing.Instance.currentWhiteRingPosition.z;
			}
		}
		else if (UnityEngine.Random.value > 0.5f)
		{
			startPos = new Vector3(UnityEngine.Random.Range(0f - num3, num3), num, num2);
			endPos = new Vector3(UnityEngine.Random.Range(0f - num4, num4), num, 0f - num2);
			startPos += Vector3.right * TheRing.Instance.currentWhiteRingPosition.x;
			endPos += Vector3.right * TheRing.Instance.currentWhiteRingPosition.x;
		}
		else
		{
			startPos = new Vector3(UnityEngine.Random.Range(0f - num3, num3), num, 0f - num2);
			endPos = new Vector3(UnityEngine.Random.Range(0f - num4, num4), num, num2);
			startPos += Vector3.right * TheRing.Instance.currentWhiteRingPosition.x;
			endPos += Vector3.right * TheRing.Instance.currentWhiteRingPosition.x;
		}
		pathToTravel = endPos - startPos;
		dropperObject.position = startPos;
		dropperObject.transform.rotation = Quaternion.LookRotation(pathToTravel);
	}
}
