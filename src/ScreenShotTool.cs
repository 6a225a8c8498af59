/*
 * Provides a free-camera screenshot mode. Pressing B toggles the mode: it pauses time and shows
 * the movement object 5 units behind the local player's camera. The arrow keys cycle which child
 * camera is active.
 */
using UnityEngine;

public class ScreenShotTool : MonoBehaviour
{
	private void Start()
	{
		this.movementObject = base.transform.GetChild(0).gameObject;
		// Inactive cameras are included, and all of them are switched off before the current one
		// is switched on. At least one child camera is required.
		this.cams = base.GetComponentsInChildren<Camera>(true);
		this.DisableAllCams();
		this.EnableCam();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
			this.isTakingScreenShot = !this.isTakingScreenShot;
			this.ChangeState();
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			this.DisableAllCams();
			// Wraps around, so pressing left on camera 0 selects the last camera.
			this.currentCam--;
			if (this.currentCam < 0)
			{
				this.currentCam = this.cams.Length - 1;
			}
			this.EnableCam();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			this.DisableAllCams();
			this.currentCam++;
			if (this.currentCam >= this.cams.Length)
			{
				this.currentCam = 0;
			}
			this.EnableCam();
		}
	}

	private void ChangeState()
	{
		if (this.isTakingScreenShot)
		{
			// Setting timeScale to 0 freezes scaled-time gameplay, but Update still runs and still
			// reads keys.
			Time.timeScale = 0f;
			this.movementObject.SetActive(true);
			// The object is offset back along its own forward direction, not along the camera's
			// forward direction.
			this.movementObject.transform.position = Player.localPlayer.m_playerCamera.transform.position - this.movementObject.transform.forward * 5f;
			return;
		}
		Time.timeScale = 1f;
		this.movementObject.SetActive(false);
	}

	private void EnableCam()
	{
		this.cams[this.currentCam].gameObject.SetActive(true);
	}

	private void DisableAllCams()
	{
		for (int i = 0; i < this.cams.Length; i++)
		{
			this.cams[i].gameObject.SetActive(false);
		}
	}

	private bool isTakingScreenShot;

	private GameObject movementObject;

	private Camera[] cams;

	private int currentCam;
}
