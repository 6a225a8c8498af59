/*
 * Scrolls the main texture's vertical offset by 0.03 for each unit this object moves, so the
 * texture seems to travel with the movement.
 */
using UnityEngine;

public class ScrollUVByMovement : MonoBehaviour
{
	private void Start()
	{
		// Reading .material gives this renderer its own material instance.
		this.dirtMat = base.GetComponent<Renderer>().material;
	}

	private void LateUpdate()
	{
		// lastPos starts at zero, so the first frame adds the whole distance from the world
		// origin.
		this.currentMovementDelta = base.transform.position - this.lastPos;
		this.lastPos = base.transform.position;
		this.dirtMat.SetTextureOffset("_MainTex", new Vector2(0f, this.dirtMat.GetTextureOffset("_MainTex").y + this.currentMovementDelta.magnitude * 0.03f));
	}

	private Vector3 currentMovementDelta;

	private Vector3 lastPos;

	private Material dirtMat;
}
