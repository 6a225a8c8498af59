using UnityEngine;

/// <summary>
/// While enabled, casts straight down from high above this object each physics step and keeps the
/// height of the terrain below it.
/// </summary>
public class Raycast : MonoBehaviour
{
	public float groundHeight;

	private LayerMask mask;

	private void Awake()
	{
		mask = LayerMask.GetMask("Terrain");
	}

	private void FixedUpdate()
	{
		if (Physics.Raycast(new Ray(transform.position + Vector3.up * 1000f, Vector3.down), out RaycastHit hit, 2000f, mask))
		{
			groundHeight = hit.point.y;
		}
	}
}
