/*
 * Places compounds by trying random spots on a square area and cloning this object onto the first
 * spot that is high, flat and clear of earlier compounds. Each try casts 20 downward rays around
 * the spot. Any single bad hit rejects the spot; otherwise the average slope and the height spread
 * decide. A placed clone loses its spawner, is passed to CompoundPlacer, and gets a sphere
 * collider on the compound layer, which later rays hit and reject.
 */
using UnityEngine;

public class CompundSpawner : MonoBehaviour
{
	/// <summary>
	/// Layer of the spacing colliders; a ray that hits this layer rejects the candidate spot.
	/// </summary>
	private const int compoundColliderLayer = 26;

	public int instances = 25;
	public float compoundRadius = 20;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, compoundRadius);
	}

	private void StartFind()
	{
		for (int i = 0; i < instances; i++)
		{
			FindPlacement();
		}
	}

	private void FindPlacement()
	{
		// This is the int overload of Random.Range, whose maximum is exclusive, so x and z fall in
		// -824 to 823.
		int isleRadius = 1024 - 200;

		// At most 40 candidate spots are tried; if every one fails, nothing is placed.
		int loops = 40;

		while (loops > 0)
		{
			loops--;
			//get random pos
			Vector3 pos = new Vector3(Random.Range(-isleRadius, isleRadius), 1000, Random.Range(-isleRadius, isleRadius));

			RaycastHit hit = new RaycastHit();

			float slopeAmount = 0;
			Vector3 center = Vector3.zero;

			int checks = 20;

			// Despite the names, highest ends up holding the smallest hit height and lowest the
			// largest; only their absolute difference is used.
			float highest = 10000;
			float lowest = -10000;

			bool failed = false;

			for (int i = 0; i < checks; i++)
			{
				Physics.Raycast(new Ray(pos + Random.onUnitSphere * compoundRadius, Vector3.down),
					out hit, 1500);

				if (hit.transform)
				{
					if (hit.point.y < 13 || hit.collider.gameObject.layer == compoundColliderLayer) //Y check  and compound check
					{
						failed = true;
						break;
					}

					if (hit.point.y < highest)
					{
						highest = hit.point.y; //find lowest
					}
					if(hit.point.y > lowest)
					{
						lowest = hit.point.y; //find heighest
					}

					//Slope check
					Vector3 normal = Vector3.zero;
					normal += hit.normal;
					slopeAmount += Vector3.Angle(Vector3.up, normal) / checks;

					//get average.
					center += (hit.point / checks);
				}
			}

			if (failed)
				continue;

			// Example: 20 hits averaging 12 degrees of slope with heights from 40 to 48 pass. A
			// spread of 10 or more fails.
			if (slopeAmount < 15 && Mathf.Abs(lowest - highest) < 10) //max slope check
			{
				//Success!
				Vector3 forward = Random.insideUnitSphere;
				forward.y = 0;
				// LookRotation needs a non-zero direction, and a vertical random vector flattens
				// to zero.
				if (forward == Vector3.zero)
					forward = Vector3.forward;

				GameObject compoundObj = Instantiate(gameObject, pos, Quaternion.LookRotation(forward));

				//Adjust so it's on ground
				DestroyImmediate(compoundObj.GetComponent<CompundSpawner>());
				compoundObj.GetComponent<CompoundPlacer>().Go();

				GameObject colObj = new GameObject("Compound collider");
				colObj.transform.SetParent(compoundObj.transform);
				//Set y to the average of all the checks

				colObj.transform.position = new Vector3(compoundObj.transform.position.x, center.y, compoundObj.transform.position.z);

				var sphereCollider = colObj.AddComponent<SphereCollider>();

				sphereCollider.radius = compoundRadius;

				colObj.layer = compoundColliderLayer;

				//Done
				return;
			}
		}
	}
}
