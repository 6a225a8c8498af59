/*
 * Adds no behaviour at runtime; it exists as a component type to place on objects.
 */
using UnityEngine;

public class VehiclePivot : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
