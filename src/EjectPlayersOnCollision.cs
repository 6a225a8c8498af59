/*
 * Holds an inspector-set list of seats; Eject does nothing with them.
 */
using UnityEngine;

public class EjectPlayersOnCollision : MonoBehaviour
{
	public Seat[] seats;

	public void Eject()
	{
	}
}
