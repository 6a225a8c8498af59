using UnityEngine;

/// <summary>
/// Detaches an effect, such as a bullet trail, from its projectile so it outlives it, and keeps it on
/// the projectile while that exists. target defaults to the original parent.
/// </summary>
public class UnparentAndFollow : MonoBehaviour
{
	public Transform target;

	private void Awake()
	{
		if (!this.target)
		{
			this.target = base.transform.parent;
		}
		base.transform.SetParent(null, true);
	}

	private void LateUpdate()
	{
		if (this.target)
		{
			base.transform.position = this.target.position;
		}
	}
}
