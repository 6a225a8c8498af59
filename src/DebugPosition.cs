/*
 * Every frame, draws a red line one unit long straight up from the object; each line lasts five
 * seconds.
 */
using UnityEngine;

public class DebugPosition : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		Debug.DrawLine(base.transform.position, base.transform.position + Vector3.up, Color.red, 5f);
	}
}
