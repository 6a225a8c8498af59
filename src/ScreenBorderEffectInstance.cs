/*
 * A serializable pair of events. DoEvents fires startEvent, waits duration seconds of scaled time,
 * then fires endEvent. It has to run as a coroutine started by a MonoBehaviour.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ScreenBorderEffectInstance
{
	public IEnumerator DoEvents(float duration)
	{
		this.startEvent.Invoke();
		yield return new WaitForSeconds(duration);
		this.endEvent.Invoke();
		yield break;
	}

	public string title;

	public UnityEvent startEvent;

	public UnityEvent endEvent;
}
