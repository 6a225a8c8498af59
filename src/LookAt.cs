/*
 * Turns this object each LateUpdate so its forward axis points at target.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
	private void Start()
	{
	}

	private void LateUpdate()
	{
		base.transform.LookAt(this.target);
	}

	public Transform target;
}
