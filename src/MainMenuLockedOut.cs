/*
 * On menu start, checks the static door flags set by LockedOutScreen. If either is raised, it
 * spawns the matching door prefab under this object, clears that flag, skips the camera and UI
 * intros and fires the input event. After m_openDoorsAfterTime unscaled seconds, or at once on
 * Escape, it enables every PhysicsLerpToLocalScale found under this object and then stops
 * updating.
 */
using System;
using UnityEngine;

public class MainMenuLockedOut : MonoBehaviour
{
	private void Start()
	{
		this.m_ui = this.m_introEffect.GetComponentInChildren<EnableUIAfterTime>();
		this.m_inputEvent = this.m_ui.GetComponent<InputEvent>();
		if (LockedOutScreen.m_startMenuWithClosedDeathDoors || LockedOutScreen.m_startMenuWithClosedWinDoors)
		{
			// Hides the menu cursor for as long as the doors stay closed.
			CursorManager.Instance.HideMainMenuMouseForSecounds(this.m_openDoorsAfterTime);
			this.Spawn();
		}
	}

	private void Spawn()
	{
		this.m_counter = 0f;
		// Death doors take priority when both flags are set, and the win flag then stays raised.
		if (LockedOutScreen.m_startMenuWithClosedDeathDoors)
		{
			this.m_ref = UnityEngine.Object.Instantiate<GameObject>(this.m_prefDeathDoors, base.transform);
			LockedOutScreen.m_startMenuWithClosedDeathDoors = false;
		}
		else if (LockedOutScreen.m_startMenuWithClosedWinDoors)
		{
			this.m_ref = UnityEngine.Object.Instantiate<GameObject>(this.m_prefWinDoors, base.transform);
			LockedOutScreen.m_startMenuWithClosedWinDoors = false;
		}
		this.m_ref.transform.localPosition = Vector3.zero;
		this.m_ref.transform.localRotation = Quaternion.identity;
		this.m_ref.transform.localScale = Vector3.one;
		// Collected after instantiating so the new doors' components are included, inactive ones
		// as well.
		this.m_lerps = base.GetComponentsInChildren<PhysicsLerpToLocalScale>(true);
		this.m_introEffect.SkipIntro();
		this.m_ui.SkipUiIntro();
		this.m_inputEvent.Call();
		this.m_playing = true;
	}

	private void Toggle()
	{
		if (this.m_ref)
		{
			UnityEngine.Object.Destroy(this.m_ref);
			return;
		}
		this.Spawn();
	}

	private void Update()
	{
		if (this.m_once || !this.m_playing)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CursorManager.Instance.HideMainMenuMouseForSecounds(0f);
			// Pushes the counter past the threshold so the doors open on this same frame.
			this.m_counter = this.m_openDoorsAfterTime + 1f;
		}
		this.m_counter += Time.unscaledDeltaTime;
		if (this.m_counter > this.m_openDoorsAfterTime)
		{
			for (int i = 0; i < this.m_lerps.Length; i++)
			{
				this.m_lerps[i].enabled = true;
				// m_once is set inside the loop, so when no lerp components were found Update
				// keeps running.
				this.m_once = true;
			}
		}
	}

	public MenuCamSequence m_introEffect;

	public GameObject m_prefDeathDoors;

	public GameObject m_prefWinDoors;

	public float m_openDoorsAfterTime = 2f;

	private GameObject m_ref;

	private PhysicsLerpToLocalScale[] m_lerps;

	private InputEvent m_inputEvent;

	private EnableUIAfterTime m_ui;

	private float m_counter;

	private bool m_once;

	private bool m_playing;
}
