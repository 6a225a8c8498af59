/*
 * Marker component whose position RotationHandler steers the body toward.
 */
using UnityEngine;

public class RotationTarget : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
