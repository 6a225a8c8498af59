/*
 * Multiplies the Animator's speed by speed, on Start when playOnStart is set or whenever Go is
 * called.
 */
using UnityEngine;

public class SetAnimatorSpeed : MonoBehaviour
{
	public float speed;
	public bool playOnStart = true;

	private void Start()
	{
		if (playOnStart)
		{
			Go();
		}
	}

	public void Go()
	{
		// Multiplies rather than assigns, so each call compounds.
		GetComponent<Animator>().speed *= speed;
	}
}
