/*
 * Plays one of the animator states "Henimation0" to "Henimation7" at random, at a speed read from
 * randomCurve at a random point between 0 and 1.
 */
using System;
using UnityEngine;

public class RandomizeAnimation : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<Animator>().Play("Henimation" + UnityEngine.Random.Range(0, 8).ToString());
		base.GetComponent<Animator>().speed = this.randomCurve.Evaluate(UnityEngine.Random.value);
	}

	public AnimationCurve randomCurve;
}
