/*
 * Marker component. Seat reads its height to eject an occupant underwater.
 */
using UnityEngine;

public class SeatExit : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
