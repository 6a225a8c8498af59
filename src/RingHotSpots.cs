/*
 * A component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class RingHotSpots : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
