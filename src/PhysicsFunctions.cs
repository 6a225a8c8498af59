/*
 * Provides static physics queries. Line of sight and ground position are found by raycasting
 * against the Terrain and Map layers. Other methods gather components whose colliders overlap a
 * box built from a BoxCollider's transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysicsFunctions
{
	public static bool CanSee(Vector3 from, Vector3 to)
	{
		RaycastHit hit = new RaycastHit();

		Physics.Raycast(new Ray(from, to - from), out hit, Vector3.Distance(from, to), LayerMask.GetMask("Terrain", "Map"));

		// hit.transform stays null when nothing was hit, and the bool cast tests it that way, so
		// true means no terrain or map lies between the points.
		return !hit.transform;
	}

	public static List<T> GetObjectsInBox<T>(BoxCollider box) where T : UnityEngine.Object
	{
		// The box comes from the transform alone: centred at its position, with half extents of
		// half its lossy scale and no rotation. The collider's own centre and size are not used.
		Collider[] hitColliders = Physics.OverlapBox(box.transform.position, box.transform.lossyScale / 2.0f);

		List<T> objects = new List<T>();
		for (int i = 0; i < hitColliders.Length; i++)
		{
			T player = hitColliders[i].GetComponentInParent<T>();
			// A component found through several colliders is added once, so a player with many
			// colliders appears once.
			if (player && !objects.Contains(player))
			{
				objects.Add(player);
			}

		}

		return objects;
	}

    internal static float DragMultiplier(Rigidbody rigidbody)
    {
        // For example, drag 0.8 gives 0.1, which is clamped to 0.15; drag 4 gives 0.5; any drag of
        // 8 or more gives 1.
        return Mathf.Clamp(rigidbody.drag / 8f, 0.15f, 1f);
    }

    public static List<Player> GetPlayersInBox(BoxCollider box)
	{
		return GetObjectsInBox<Player>(box);
	}

	public static bool PlayerIsInBox(Player player, BoxCollider box)
	{
		List<Player> objects = new List<Player>();
		Collider[] hitColliders = Physics.OverlapBox(box.transform.position, box.transform.localScale / 2.0f);
		for (int i = 0; i < hitColliders.Length; i++)
		{
			if (player && hitColliders[i].GetComponentInParent<Player>() == player)
			{
				return true;
			}
		}

		return false;
	}
	internal static Vector3 GetGroundPos(Vector3 pos)
	{
        RaycastHit hit = new RaycastHit();

        // The ray reaches 100 units down; if nothing is hit within that range, the input position
        // is returned unchanged.
        Physics.Raycast(new Ray(pos, Vector3.down), out hit, 100f, LayerMask.GetMask("Terrain", "Map"));

        if(hit.transform)
        {
            return hit.point;
        }

        return pos;
    }
}
