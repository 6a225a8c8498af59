/*
 * At Awake, moves the object by a random offset inside a sphere of radius amount.
 */
using System;
using UnityEngine;

public class RandomPosition : MonoBehaviour
{
	private void Awake()
	{
		base.transform.position += global::UnityEngine.Random.insideUnitSphere * this.amount;
	}

	public float amount;
}
