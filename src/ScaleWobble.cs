/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class ScaleWobble : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
