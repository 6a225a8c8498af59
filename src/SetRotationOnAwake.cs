/*
 * Sets the world rotation from targetEuler, in degrees, during Awake.
 */
using UnityEngine;

public class SetRotationOnAwake : MonoBehaviour
{
	public Vector3 targetEuler;

	private void Awake()
	{
		transform.rotation = Quaternion.Euler(targetEuler);
	}
}
