/*
 * At Start, invokes randomEvent with probability chance; 0.5 means about half of the instances
 * fire.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class RandomEvent : MonoBehaviour
{
	private void Start()
	{
		if (UnityEngine.Random.value < this.chance)
		{
			this.randomEvent.Invoke();
		}
	}

	public float chance = 0.5f;

	public UnityEvent randomEvent;
}
