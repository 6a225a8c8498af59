/*
 * Logs a message and fires the inspector-assigned UnityEvent when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

public class StripEvent : MonoBehaviour
{
	public UnityEvent stripEvent;

	private void OnDestroy()
	{
		Debug.Log("BOOM");
		stripEvent.Invoke();
	}
}
