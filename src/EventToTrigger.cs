/*
 * Invokes the configured UnityEvent every frame in Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventToTrigger : MonoBehaviour
{
	public UnityEvent eventsToTrigger;

	private void start()
	{
	}

	private void Update()
	{
		eventsToTrigger.Invoke();
	}
}
