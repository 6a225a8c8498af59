/*
 * Cycles through every region and match-mode pair and measures how long joining a game takes for
 * each. For each pair, PerformCheck points the Photon connector at the pair, reloads the scene,
 * waits for the menu's Ready button to become interactable, starts a game and counts unscaled time
 * until JoinedRoom clears joiningRoom. The elapsed time then goes to the child populator. DoLoop
 * advances currentMode and currentRegion between checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;
using UnityEngine.UI;


public class ServerCheckerBot : MonoBehaviour
{
	public string[] regions;
	public string[] modes;
	public static ServerCheckerBot instance;
	public Button playButton;
	SCB_Populator populator;
	bool joiningRoom;

	public int currentRegion = 0;
	public int currentMode = 0;

	// Start is called before the first frame update
	void Start()
    {
		instance = this;

		// The object must survive the reload in PerformCheck; otherwise it and its running
		// coroutine would be destroyed mid-check.
		DontDestroyOnLoad(this.gameObject);

		populator = GetComponentInChildren<SCB_Populator>();
		Init();

		StartCoroutine(DoLoop());
    }

    // Update is called once per frame
    void Update()
    {
		// Pressing S stops the DoLoop already running and starts a fresh one, so only one loop
		// advances the indices.
		if (Input.GetKeyDown(KeyCode.S))
		{
			StopAllCoroutines();
			StartCoroutine(DoLoop());
		}
    }

	void Init()
	{
		// The button is found by its path under MenuCamSequence, so the check depends on that
		// hierarchy staying as named.
		playButton = MenuCamSequence.instance.transform.Find("MainMenuCam/UICAM/Canvas/MainScreen/LowerLeftButtons/Ready").GetComponent<Button>();
		Populate();
	}

	/// <summary>
	/// Clearing this flag is the only thing that ends the wait loop in PerformCheck.
	/// </summary>
	public void JoinedRoom()
	{
		joiningRoom = false;
		Debug.Log("SUCCESSFULLY JOINED A ROOM");
	}

	void Populate()
	{
		populator.Populate(regions);
	}

	IEnumerator DoLoop()
	{
		// Yielding a plain number waits a single frame.
		yield return 10;
		yield return StartCoroutine(PerformCheck());

		// Mode advances fastest; e.g. with 2 regions and 3 modes, after (0,2) the next check is
		// (1,0), and after (1,2) it wraps to (0,0).
		currentMode++;

		if (currentMode >= modes.Length)
		{
			currentRegion++;
			currentMode = 0;
		}

		if (currentRegion >= regions.Length)
		{
			currentRegion = 0;
		}

		// Each pass starts a fresh DoLoop as a new coroutine instead of looping in place.
		StartCoroutine(DoLoop());
	}

	IEnumerator PerformCheck()
	{
		
		Debug.Log("Permorming check: " + regions[currentRegion] + " : " + modes[currentMode]);

		PhotonServerConnector.Instance.SetRegion(regions[currentRegion]);
		PhotonServerConnector.Instance.SetMatchMode(modes[currentMode]);
		FindObjectOfType<ReloadScene>().Reload();

		yield return 5;

		yield return WaitForConnected();

		PhotonServerConnector.Instance.StartGame();
		joiningRoom = true;

		float timer = 0f;

		// No upper limit is applied; timing continues until JoinedRoom runs. Unscaled time keeps
		// timeScale changes out of the measurement.
		while (joiningRoom)
		{
			timer+= Time.unscaledDeltaTime;
			yield return null;
		}

		populator.EnterData(currentRegion, currentMode, true, timer);

		yield return new WaitForSecondsRealtime(1);
	}

	IEnumerator WaitForConnected()
	{
		// The reload can destroy the button, which then compares as null. Init finds it again and
		// also repopulates the regions.
		if (!playButton)
		{
			Init();
		}

		while (!playButton.interactable)
		{
			yield return null;
		}
	}
}
