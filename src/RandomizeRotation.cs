using UnityEngine;

/// <summary>
/// Turns a fresh projectile by a random angle of up to spread degrees on each side, up and down and
/// left and right.
/// </summary>
public class RandomizeRotation : MonoBehaviour
{
	public float spread;

	private void Start()
	{
		base.transform.rotation *= Quaternion.Euler(Random.Range(-this.spread, this.spread), Random.Range(-this.spread, this.spread), 0f);
	}
}
