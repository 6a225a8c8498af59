/*
 * Moves the object onto Map or Terrain below it, on Start when auto is set or whenever Go is
 * called.
 */
using UnityEngine;

public class SnapToGround : MonoBehaviour
{
	public bool auto;
	// Start is called before the first frame update
	private void Start()
    {
        if (auto)
		{
			Go();
		}
    }

	public void Go()
    {
		LayerMask layerMask = LayerMask.GetMask("Map", "Terrain");
		RaycastHit hit = new RaycastHit();
		// Casts up to 5000 units straight down; on a miss, nothing changes.
		if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 5000f, layerMask))
		{
			transform.position = hit.point;
			// LookRotation points the object's forward axis along the surface normal, not its up
			// axis.
			transform.rotation = Quaternion.LookRotation(hit.normal);
		}
	}
}
