using System;
using UnityEngine;

public class ProjectileHitSticky : ProjectileHitEffect
{
	/// <summary>
	/// Stops the projectile and its hit detection, then keeps it on the hit spot of whatever it hit.
	/// stickRigAction gets the hit body when there is one.
	/// </summary>
	public override HitEffect Hit(RaycastHit hit, GameObject gameObject)
	{
		base.GetComponent<MoveTransform>().enabled = false;
		base.GetComponent<ProjectileHit>().enabled = false;
		base.transform.position = hit.point;
		this.target = hit.transform;
		this.localPosition = this.target.InverseTransformPoint(hit.point);
		this.localRotation = Quaternion.Inverse(this.target.rotation) * base.transform.rotation;
		if (hit.rigidbody && this.stickRigAction != null)
		{
			this.stickRigAction(hit.rigidbody);
		}
		return HitEffect.MustReturn;
	}

	private void LateUpdate()
	{
		if (this.target)
		{
			base.transform.position = this.target.TransformPoint(this.localPosition);
			base.transform.rotation = this.target.rotation * this.localRotation;
		}
	}

	public Action<Rigidbody> stickRigAction;

	private Transform target;

	private Vector3 localPosition;

	private Quaternion localRotation;
}
