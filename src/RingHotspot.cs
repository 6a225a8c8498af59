/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class RingHotspot : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
