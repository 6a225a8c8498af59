/*
 * Fires the assigned UnityEvent once on the frame the configured key goes down, or whenever Call
 * runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class InputEvent : MonoBehaviour
{
	private void Start()
	{
	}

	public void Call()
	{
		this.inputEvent.Invoke();
	}

	private void Update()
	{
		if (Input.GetKeyDown(this.keyCode))
		{
			this.Call();
		}
	}

	public KeyCode keyCode;

	public UnityEvent inputEvent;
}
