/*
 * There is one elevator car per floor, and all cars are siblings under a single ElevatorHandler. A
 * floor call goes up to the handler, which tells the currently open car to move. That car closes
 * its doors through its CurveAnimations and waits teleportDelay seconds. It then shifts every
 * player inside its box by the offset to the target floor's car, so the ride is a teleport between
 * sibling positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Elevator : MonoBehaviour
{
	public float teleportDelay = 1f;

	private BoxCollider box;

	public bool isOpen;

	private CurveAnimation[] anim;

	private void Awake()
	{
		box = GetComponentInChildren<BoxCollider>();
		anim = GetComponentsInChildren<CurveAnimation>();
	}

	public void ComeHere()
	{
		// The sibling index is used as the floor number, so it must match the handler's
		// GetComponentsInChildren order.
		base.transform.GetComponentInParent<ElevatorHandler>().GoToFloor(base.transform.GetSiblingIndex());
	}

	private void Update()
	{
	}

	public void ButtonPress(int buttonID)
	{
		base.transform.GetComponentInParent<ElevatorHandler>().GoToFloor(buttonID);
	}

	internal void GoToFloor(int newFloor)
	{
		StartCoroutine(DoGoToFloor(newFloor));
	}

	public void OpenElevator()
	{
		for (int i = 0; i < anim.Length; i++)
		{
			anim[i].PlayIn();
		}
		isOpen = true;
	}

	private IEnumerator DoGoToFloor(int newFloor)
	{
		isOpen = false;
		for (int i = 0; i < anim.Length; i++)
		{
			anim[i].PlayOut();
		}
		yield return new WaitForSeconds(teleportDelay);
		DoTeleport(newFloor);
	}

	private void DoTeleport(int newFloor)
	{
		Vector3 delta = base.transform.parent.GetComponentsInChildren<Elevator>()[newFloor].transform.position - base.transform.position;
		List<Player> list = new List<Player>();
		// The box half-size comes from the transform's localScale, not from the collider's size.
		// Players with several colliders are added to the list only once.
		Collider[] array = Physics.OverlapBox(box.transform.position, box.transform.localScale * 0.5f);
		foreach (Collider collider in array)
		{
			Player componentInParent = collider.GetComponentInParent<Player>();
			if (componentInParent && !list.Contains(componentInParent))
			{
				list.Add(componentInParent);
			}
		}
		for (int k = 0; k < list.Count; k++)
		{
			list[k].MovePlayer(delta, true);
		}
	}
}
