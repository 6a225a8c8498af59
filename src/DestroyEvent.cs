/*
 * Fires its UnityEvent when this component is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

public class DestroyEvent : MonoBehaviour
{
	private void OnDestroy()
	{
		this.destroyEvent.Invoke();
	}

	public UnityEvent destroyEvent;
}
