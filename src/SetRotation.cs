/*
 * Sets the world rotation from targetEuler, in degrees, whenever Go is called.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour
{
	public Vector3 targetEuler;

	public void Go()
	{
		transform.rotation = Quaternion.Euler(targetEuler);
	}
}
