/*
 * Each LateUpdate sets local X rotation to (root X angle + offset) times -multiplier; with
 * multiplier -2, root 10 and offset 0 that gives 20 degrees.
 */
using UnityEngine;

public class LugerRotationFix : MonoBehaviour
{
	private void Start()
	{
	}

	private void LateUpdate()
	{
		base.transform.localEulerAngles = new Vector3((this.root.localEulerAngles.x + this.offset) * -this.multiplier, 0f, 0f);
	}

	public Transform root;

	public float offset;

	public float multiplier = -2f;
}
