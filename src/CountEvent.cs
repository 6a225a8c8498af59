/*
 * Counts down secondsToCount plus up to additionalRandomSeconds of random extra time, scaled by
 * countSpeed, and invokes countEvent when the count drops below zero. It starts in Start if
 * playOnStart is set, otherwise on Play; a repeating counter reloads and fires again, while a
 * one-shot counter destroys itself as it fires.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CountEvent : MonoBehaviour
{
	private void Start()
	{
		this.counter += this.secondsToCount + UnityEngine.Random.Range(0f, this.additionalRandomSeconds);
		if (this.playOnStart)
		{
			this.go = true;
		}
	}

	private void Update()
	{
		if (!this.go)
		{
			return;
		}
		if (this.done)
		{
			return;
		}
		this.counter -= Time.deltaTime * this.countSpeed;
		if (this.counter < 0f)
		{
			if (!this.repeating)
			{
				this.Done();
			}
			// Adding the period instead of assigning it keeps the overshoot below zero, so
			// repeated firings do not drift later.
			this.counter += this.secondsToCount + UnityEngine.Random.Range(0f, this.additionalRandomSeconds);
			this.countEvent.Invoke();
		}
	}

	public void Play()
	{
		this.go = true;
	}

	private void Done()
	{
		this.done = true;
		UnityEngine.Object.Destroy(this);
	}

	public UnityEvent countEvent;

	public float secondsToCount = 1f;

	private float counter;

	public float additionalRandomSeconds;

	private bool done;

	public bool repeating;

	[HideInInspector]
	public float countSpeed = 1f;

	public bool playOnStart = true;

	private bool go;
}
