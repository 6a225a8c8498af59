/*
 * At Start, scales the local position by a random factor between 1 and max.
 */
using System;
using UnityEngine;

public class RandomLocalPositionMultiplier : MonoBehaviour
{
	private void Start()
	{
		base.transform.localPosition *= global::UnityEngine.Random.Range(1f, this.max);
	}

	public float max = 5f;
}
