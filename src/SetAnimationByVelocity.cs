/*
 * Declares a component whose Start and Update are both empty.
 */
using UnityEngine;

public class SetAnimationByVelocity : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
