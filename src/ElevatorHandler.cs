/*
 * Coordinates the sibling Elevator cars so that only one is open at a time. A request for the
 * current floor, or any request during a move, is ignored. Otherwise the open car carries its
 * players, and the target car opens after globalCD seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorHandler : MonoBehaviour
{
	public float globalCD = 5f;

	/// <summary>
	/// Start opens this index, so with the default of 1 there must be at least two cars.
	/// </summary>
	public int currentOpenElevator = 1;

	private Elevator[] elevators;

	private bool isMoving;

	public void GoToFloor(int newFloor)
	{
		if (newFloor != currentOpenElevator && !isMoving)
		{
			elevators[currentOpenElevator].GoToFloor(newFloor);
			isMoving = true;
			currentOpenElevator = newFloor;
			StartCoroutine(DoElevatorTransition());
		}
	}

	private IEnumerator DoElevatorTransition()
	{
		yield return new WaitForSeconds(globalCD);
		isMoving = false;
		elevators[currentOpenElevator].OpenElevator();
	}

	private void Start()
	{
		elevators = GetComponentsInChildren<Elevator>();
		elevators[currentOpenElevator].OpenElevator();
	}
}
