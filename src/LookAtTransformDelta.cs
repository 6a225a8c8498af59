/*
 * Faces this object along the direction from the position recorded at Start to its current
 * position.
 */
using UnityEngine;

public class LookAtTransformDelta : MonoBehaviour
{
	private void Start()
	{
		this.lastPos = base.transform.position;
	}

	private void LateUpdate()
	{
		// Skips the zero vector, which LookRotation cannot turn into a direction.
		if (base.transform.position == this.lastPos)
		{
			return;
		}
		base.transform.rotation = Quaternion.LookRotation(base.transform.position - this.lastPos);
	}

	private Vector3 lastPos;
}
