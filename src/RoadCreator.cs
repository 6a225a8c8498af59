/*
 * Builds a physical road at start. Each child RoadPoint gets a rigidbody segment cloned from
 * ballSource. Every listed connection is then filled with a chain of segments joined by limited
 * configurable joints. CreateChain groups each chain under a new object named Road that carries a
 * Road component. CreateSegment joins each new segment to the previous one, so a chain runs from
 * the start point's segment to the end point's segment. GenerateRoads walks those Road children
 * and casts a ray down from each segment.
 */
using UnityEngine;

public class RoadCreator : MonoBehaviour
{
	public GameObject ballSource;

	public LayerMask mask;

	private void Start()
	{
		RoadPoint[] componentsInChildren = GetComponentsInChildren<RoadPoint>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].mySegment = CreateSegment(componentsInChildren[i].transform.position);
			// Point segments get TryToStayInPlace and 1.2 times their scale. Chain segments
			// between them get neither.
			componentsInChildren[i].mySegment.AddComponent<TryToStayInPlace>();
			componentsInChildren[i].mySegment.transform.localScale *= 1.2f;
		}
		// Chains are built in a second pass so every point's mySegment exists before any chain
		// connects to it.
		for (int j = 0; j < componentsInChildren.Length; j++)
		{
			for (int k = 0; k < componentsInChildren[j].connections.Length; k++)
			{
				CreateChain(componentsInChildren[j], componentsInChildren[j].connections[k]);
			}
		}
	}

	public void GenerateRoads()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			// Only direct children with this exact name are processed, which matches the
			// containers CreateChain makes.
			if (base.transform.GetChild(i).transform.name == "Road")
			{
				GenerateRoad(base.transform.GetChild(i));
			}
		}
	}

	private void GenerateRoad(Transform target)
	{
		for (int i = 0; i < target.childCount; i++)
		{
			RaycastHit raycastHit = RaycastFunctions.CheckForGround(target.GetChild(i).position);
			if (raycastHit.transform)
			{
				_ = raycastHit.point;
			}
		}
	}

	private void CreateChain(RoadPoint from, RoadPoint to)
	{
		float num = 30f;
		Vector3 normalized = (to.transform.position - from.transform.position).normalized;
		Vector3 vector = from.transform.position;
		// The segment count is the distance divided by the 30-unit spacing, rounded, minus one.
		// Points 100 apart give round(3.33) − 1 = 2 segments, at 30 and 60. Points under 45 apart
		// give none, so the two point segments are joined directly.
		int num2 = Mathf.RoundToInt(Vector3.Distance(to.transform.position, from.transform.position) / num) - 1;
		GameObject gameObject = from.mySegment;
		GameObject gameObject2 = new GameObject("Road");
		Road road = gameObject2.AddComponent<Road>();
		road.firstPoint = from.gameObject;
		road.lastPoint = to.gameObject;
		gameObject2.transform.SetParent(base.transform);
		for (int i = 0; i < num2; i++)
		{
			// Each new segment is jointed to the one made before it, starting from the start
			// point's segment.
			gameObject = CreateSegment(vector + normalized * ((float)(1 + i) * num), gameObject);
			gameObject.transform.SetParent(gameObject2.transform);
		}
		// Closes the chain by joining the last segment to the end point's segment. If no segments
		// were made, the start point's segment is joined instead.
		ConnectObjects(gameObject, to.mySegment);
	}

	private GameObject CreateSegment(Vector3 pos, GameObject connectedTo = null)
	{
		GameObject gameObject = Object.Instantiate(ballSource);
		gameObject.transform.position = pos;
		gameObject.transform.SetParent(base.transform);
		// Added here so that the joints made later have a body to connect to.
		gameObject.AddComponent<Rigidbody>();
		if (connectedTo)
		{
			ConnectObjects(gameObject, connectedTo);
		}
		return gameObject;
	}

	private void ConnectObjects(GameObject from, GameObject to)
	{
		// The joint sits on from and connects to the Rigidbody on to. It allows up to 2 units of
		// linear travel and limits rotation to 35 degrees on each axis.
		ConfigurableJoint configurableJoint = from.AddComponent<ConfigurableJoint>();
		configurableJoint.connectedBody = to.GetComponent<Rigidbody>();
		configurableJoint.xMotion = ConfigurableJointMotion.Limited;
		configurableJoint.yMotion = ConfigurableJointMotion.Limited;
		configurableJoint.zMotion = ConfigurableJointMotion.Limited;
		configurableJoint.angularXMotion = ConfigurableJointMotion.Limited;
		configurableJoint.angularYMotion = ConfigurableJointMotion.Limited;
		configurableJoint.angularZMotion = ConfigurableJointMotion.Limited;
		configurableJoint.anchor = Vector3.zero;
		SoftJointLimit linearLimit = configurableJoint.linearLimit;
		linearLimit.limit = 2f;
		configurableJoint.linearLimit = linearLimit;
		SoftJointLimit lowAngularXLimit = configurableJoint.lowAngularXLimit;
		// One limit struct is reused. It is set to −35 for the low X limit, then to 35 for the
		// high X, Y and Z limits.
		lowAngularXLimit.limit = -35f;
		configurableJoint.lowAngularXLimit = lowAngularXLimit;
		lowAngularXLimit.limit = 35f;
		configurableJoint.highAngularXLimit = lowAngularXLimit;
		configurableJoint.angularYLimit = lowAngularXLimit;
		configurableJoint.angularZLimit = lowAngularXLimit;
	}
}
