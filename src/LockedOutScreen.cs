/*
 * Runs a timed lock-out sequence for the local player. It starts a time-mode change, then after
 * m_closeDoorsAfter unscaled seconds enables every child object. After m_killAfter seconds it
 * kills the player locally and loads the menu scene. The sequence starts in Start when
 * m_playOnStartUp is set, or on the first Update that finds the player dead. Before loading the
 * menu it raises a static flag for the door type, which MainMenuLockedOut reads to show matching
 * doors.
 */
using Landfall.Network;
using UnityEngine;

public class LockedOutScreen : MonoBehaviour
{
	private void Start()
	{
		// Clears a death-door flag left from an earlier run; the win flag is not reset here.
		LockedOutScreen.m_startMenuWithClosedDeathDoors = false;

		// Player.localPlayer must exist when Start runs, since all three lookups go through it.
		this.m_timeHandler = Player.localPlayer.GetComponent<TimeHandler>();
		this.m_death = Player.localPlayer.GetComponent<PlayerDeath>();
		this.m_netPlayer = Player.localPlayer.GetComponent<NetworkPlayer>();
		if (this.m_playOnStartUp)
		{
			this.Play();
		}
	}

	public void Play()
	{
		this.m_timeHandler.ChangeTimeMode(this.m_transition, this.m_duration);
		this.m_play = true;
	}

	private void Update()
	{
		if (this.m_death.dead && !this.m_play)
		{
			this.Play();
		}
		if (!this.m_play)
		{
			return;
		}
		// Unscaled time keeps these timers running even while the time mode slows or stops
		// Time.timeScale; with the defaults, children appear after 2 s and the kill comes after 5
		// s.
		this.m_counter += Time.unscaledDeltaTime;
		if (this.m_counter > this.m_closeDoorsAfter)
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				base.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		if (this.m_counter > this.m_killAfter)
		{
			if (this.m_netPlayer)
			{
				this.m_netPlayer.DieLocal();
			}
			if (this.m_doorType == LockedOutScreen.LockedDoorMode.Death)
			{
				LockedOutScreen.m_startMenuWithClosedDeathDoors = true;
			}
			else if (this.m_doorType == LockedOutScreen.LockedDoorMode.Win)
			{
				LockedOutScreen.m_startMenuWithClosedWinDoors = true;
			}
			ReloadScene.LoadMenuSceneNow();
		}
	}

	public LockedOutScreen.LockedDoorMode m_doorType;

	public TimeHandler.TimeTransition m_transition;

	public float m_duration = 7f;

	private TimeHandler m_timeHandler;

	public float m_closeDoorsAfter = 2f;

	public float m_killAfter = 5f;

	public bool m_playOnStartUp;

	private float m_counter;

	public static bool m_startMenuWithClosedDeathDoors;

	public static bool m_startMenuWithClosedWinDoors;

	private bool m_play;

	private PlayerDeath m_death;

	private NetworkPlayer m_netPlayer;

	public enum LockedDoorMode
	{
		Win,
		Death
	}
}
