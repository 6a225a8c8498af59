/*
 * Fires eventToCall each time the local player's torso has gained more than metersNeeded of new
 * ground along +z.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerZProgressEvent : MonoBehaviour
{
	public UnityEvent eventToCall;

	private float currentBest = float.NegativeInfinity;

	public float metersNeeded;

	private float currentCounter;

	private void Update()
	{
		// Only progress past the best z so far counts. From a best of 10, moving to 12 adds 2,
		// falling back to 8 adds nothing, and reaching 13 adds 1. The counter resets after the
		// event, but the best is kept.
		float num = Player.localPlayer.Torso.transform.position.z - currentBest;
		if (num > 0f)
		{
			currentCounter += num;
			currentBest = Player.localPlayer.Torso.transform.position.z;
		}
		if (currentCounter > metersNeeded)
		{
			eventToCall.Invoke();
			currentCounter = 0f;
		}
	}
}
