/*
 * Every frame sets this Rigidbody's constraints to lock X and Z position, replacing any others, so
 * it can only move vertically.
 */
using UnityEngine;

public class TryToStayInPlace : MonoBehaviour
{
	private Rigidbody rig;

	public void Start()
	{
		rig = GetComponent<Rigidbody>();
	}

	private void Update()
	{
		rig.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
	}
}
