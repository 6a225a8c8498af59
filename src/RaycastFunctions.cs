/*
 * Casts a ray straight down up to 100 units, hitting only the Map layer. On a miss it returns an
 * empty hit whose transform is null.
 */
using UnityEngine;

public class RaycastFunctions
{
	public static RaycastHit CheckForGround(Vector3 pos)
	{
		LayerMask mask = default(LayerMask);
		mask = LayerMask.GetMask("Map");
		RaycastHit hitInfo = default(RaycastHit);
		Physics.Raycast(new Ray(pos, Vector3.down), out hitInfo, 100f, mask);
		return hitInfo;
	}
}
