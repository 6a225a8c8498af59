using System;
using FMODUnity;
using UnityEngine;

/// <summary>
/// The shrinking safe zone. The blue circle is the current zone and the white circle the next
/// one. For each stage the server gives the white circle (SyncRing) and then starts the move
/// (StartMoving): the blue circle moves and shrinks from where it was onto the white one over the
/// stage's move time, which is the base time scaled by that stage's entry in ringSpeeds. The
/// move sound plays when a move starts and counts as playing until the move ends. The
/// server keeps the time travelled in the move in sync. When KillPlayersOutside runs, a local
/// player outside the blue circle dies to the ring, which the ring death actions report.
/// </summary>
public class TheRing : MonoBehaviour
{
	public static TheRing Instance;

	public float[] ringSizes;

	public float[] ringSpeeds;

	public Transform whiteRing;

	public Transform blueRing;

	[EventRef]
	public string moveSound;

	public Vector3 currentWhiteRingPosition;

	public Vector3 currentBluePosition;

	public float currentWhiteSize;

	public float currentBlueSize;

	public int currentRingID;

	public bool isPlayingMoveSound;

	private float baseTime;

	private float timeTravelled;

	private bool isMoving;

	private Vector3 startBluePosition;

	private float startBlueSize;

	private Action onRingDeath;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		if (ringSizes.Length > 0)
		{
			currentBlueSize = ringSizes[0];
			currentWhiteSize = ringSizes[0];
		}
	}

	public void SetBaseTime(float time)
	{
		baseTime = time;
	}

	public void AddOnRingDeathAction(Action action)
	{
		onRingDeath += action;
	}

	public void SyncTime(float time)
	{
		timeTravelled = time;
	}

	public void SyncRing(byte state, Vector3 centre, float size)
	{
		currentRingID = state;
		startBluePosition = currentBluePosition;
		startBlueSize = currentBlueSize;
		currentWhiteRingPosition = centre;
		currentWhiteSize = size;
		isMoving = false;
		isPlayingMoveSound = false;
		timeTravelled = 0f;
	}

	public void StartMoving()
	{
		isMoving = true;
		timeTravelled = 0f;
		if (!isPlayingMoveSound)
		{
			isPlayingMoveSound = true;
			RuntimeManager.PlayOneShot(moveSound, currentBluePosition);
		}
	}

	private void Update()
	{
		if (isMoving)
		{
			timeTravelled += Time.deltaTime;
			float speed = (currentRingID < ringSpeeds.Length) ? ringSpeeds[currentRingID] : 1f;
			float progress = Mathf.Clamp01(timeTravelled / (baseTime * speed));
			currentBluePosition = Vector3.Lerp(startBluePosition, currentWhiteRingPosition, progress);
			currentBlueSize = Mathf.Lerp(startBlueSize, currentWhiteSize, progress);
			isMoving = progress < 1f;
			if (!isMoving)
			{
				isPlayingMoveSound = false;
			}
		}
		whiteRing.position = currentWhiteRingPosition;
		whiteRing.localScale = new Vector3(currentWhiteSize, whiteRing.localScale.y, currentWhiteSize);
		blueRing.position = currentBluePosition;
		blueRing.localScale = new Vector3(currentBlueSize, blueRing.localScale.y, currentBlueSize);
	}

	public void KillPlayersOutside()
	{
		Player player = Player.localPlayer;
		if (!player || player.m_playerDeath.dead)
		{
			return;
		}
		Vector3 offset = player.m_torso.transform.position - currentBluePosition;
		offset.y = 0f;
		if (offset.magnitude > currentBlueSize)
		{
			onRingDeath?.Invoke();
		}
	}

	public void ToggleLayers(int layer)
	{
		gameObject.SetLayerRecursively(layer);
	}
}
