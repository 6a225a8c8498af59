/*
 * In the editor and outside network matches, the mouse wheel nudges Time.timeScale by 0.3 per
 * wheel unit within 0.01 to 20, and T resets it to 1.
 */
using UnityEngine;
using Landfall.Network;

public class SlowMotion : MonoBehaviour
{
	[HeaderAttribute("Just for displaying Time.timeScale")]
	[SerializeField] private float timeScaleCurrent;

	void Update()
	{
		if (!Application.isEditor)
		{
			return;
		}

		if (PhotonServerConnector.IsNetworkMatch)
		{
			return;
		}

		//display only
		timeScaleCurrent = Time.timeScale;

		Time.timeScale += Input.GetAxis("Mouse ScrollWheel") * 0.3f;
		// The lower bound above zero keeps time from stopping completely.
		Time.timeScale = Mathf.Clamp(Time.timeScale, 0.01f, 20);
		if (Input.GetKeyDown(KeyCode.T))
			Time.timeScale = 1f;
	}
}
