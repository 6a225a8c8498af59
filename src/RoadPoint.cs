/*
 * Manages a graph of road points under one parent, each listing the points it links to.
 * RoadCreator turns these links into chains. ConnectToClosest merges this point into its nearest
 * sibling: it hands over this point's links, repoints the other siblings' links to that sibling,
 * and destroys this object. CreateNewRoad spawns a copy linked back to this point. OnDrawGizmos
 * draws the links.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadPoint : MonoBehaviour
{
	[HideInInspector]
	public GameObject mySegment;

	public RoadPoint[] connections;

	public void ConnectToClosest()
	{
		RoadPoint[] componentsInChildren = base.transform.parent.GetComponentsInChildren<RoadPoint>();
		// Only points closer than 1000 units qualify. If none do, nothing changes and this point
		// remains.
		float num = 1000f;
		RoadPoint roadPoint = null;
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (!(componentsInChildren[i] == this))
			{
				float num2 = Vector3.Distance(base.transform.position, componentsInChildren[i].transform.position);
				if (num2 < num)
				{
					roadPoint = componentsInChildren[i];
					num = num2;
				}
			}
		}
		if (roadPoint != null)
		{
			List<RoadPoint> list = new List<RoadPoint>();
			// The nearest point keeps its own links except those back to this point.
			for (int j = 0; j < roadPoint.connections.Length; j++)
			{
				if (roadPoint.connections[j] != this)
				{
					list.Add(roadPoint.connections[j]);
				}
			}
			// It then gains this point's links, skipping any to itself or to this point, so it
			// never links to itself.
			for (int k = 0; k < connections.Length; k++)
			{
				if (connections[k] != roadPoint && connections[k] != this)
				{
					list.Add(connections[k]);
				}
			}
			roadPoint.connections = list.ToArray();
			for (int m = 0; m < componentsInChildren.Length; m++)
			{
				RoadPoint other = componentsInChildren[m];
				if (other != this && other != roadPoint)
				{
					for (int n = 0; n < other.connections.Length; n++)
					{
						if (other.connections[n] == this)
						{
							// Other points' links to this point are rewritten in place so they no
							// longer refer to the destroyed object.
							other.connections[n] = roadPoint;
						}
					}
				}
			}
			Object.DestroyImmediate(base.gameObject);
		}
	}

	public void CreateNewRoad()
	{
		// The clone copies this point's fields. Its links are then replaced with a single link
		// back to this point, and it takes the same parent and name.
		GameObject gameObject = Object.Instantiate(base.gameObject, base.transform.position, base.transform.rotation);
		gameObject.GetComponent<RoadPoint>().connections = new RoadPoint[1];
		gameObject.GetComponent<RoadPoint>().connections[0] = this;
		gameObject.transform.SetParent(base.transform.parent);
		gameObject.name = base.gameObject.name;
	}

	private void OnDrawGizmos()
	{
		// Each link is drawn from this end, so a link listed on both points is drawn twice.
		for (int i = 0; i < connections.Length; i++)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(base.transform.position, connections[i].transform.position);
		}
		Gizmos.DrawWireSphere(base.transform.position, 26f);
	}
}
