using UnityEngine;

/// <summary>
/// Turns toward the segment ahead and eases its up axis onto that segment's up axis, so a chain of
/// segments bends after its head.
/// </summary>
public class FollowUpNormal : MonoBehaviour
{
	public Transform target;

	public float speed = 5f;

	private void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		Quaternion look = Quaternion.LookRotation(target.position - transform.position, target.up);
		transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.deltaTime * speed);
	}
}
