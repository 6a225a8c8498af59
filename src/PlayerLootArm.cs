/*
 * Holds the loot arm's hand and shoulder references and runs Return, a coroutine that hides a
 * pickup and drags an inert copy of it toward the right hand. Start hooks the interaction
 * handler's pickup callbacks, whose handlers here do nothing. It also finds the HandRight
 * transform under the root, which is what Return aims at.
 */
using System.Collections;
using UnityEngine;
using Landfall.Network;

public class PlayerLootArm : MonoBehaviour
{
	private InteractionHandler interaction;

	public GameObject armObject;

	public Transform handTransform;

	private Transform handRight;

	private GameObject currentDragged;

	private bool isReaching;

	private bool isDraggingHome;

	public Transform[] armParts;

	public Transform shoulder;

	private Vector3 handVel;

	private void Start()
	{
		interaction = GetComponentInParent<InteractionHandler>();
		interaction.canPickUpAction += CanPickup;
		interaction.canNotPickUpAction += CanNotPickup;
		handRight = base.transform.root.GetComponentInChildren<HandRight>().transform;
	}

	public void Pickup(Pickup objToPick)
	{
	}

	public void CanPickup(Pickup objToPick)
	{
	}

	public void CanNotPickup()
	{
	}

	public IEnumerator Return(Pickup p)
	{
		isDraggingHome = true;
		KeepRelativePos relPos = armObject.GetComponent<KeepRelativePos>();
		if (p)
		{
			currentDragged = Object.Instantiate(p.gameObject, p.transform.position, p.transform.rotation);
			// Components are read from the copy before anything is destroyed. The copy keeps its
			// renderers but loses its scripts, while the original loses its renderers, so only the
			// copy is seen moving.
			MonoBehaviour[] componentsInChildren = currentDragged.GetComponentsInChildren<MonoBehaviour>();
			handTransform.transform.position = currentDragged.transform.position;
			Renderer[] componentsInChildren2 = p.gameObject.GetComponentsInChildren<Renderer>();
			for (int num = componentsInChildren2.Length - 1; num >= 0; num--)
			{
				Object.Destroy(componentsInChildren2[num]);
			}
			for (int num2 = componentsInChildren.Length - 1; num2 >= 0; num2--)
			{
				Object.Destroy(componentsInChildren[num2]);
			}
		}
		// The drag stops at whichever comes first: the copy is gone, it is within 0.5 of the hand,
		// or about 0.1 s has passed. The copy is then destroyed.
		float counter = 0.1f;
		while (currentDragged && Vector3.Distance(currentDragged.transform.position, handRight.transform.position) > 0.5f && counter > 0f)
		{
			counter -= Time.deltaTime;
			if (currentDragged)
			{
				currentDragged.transform.position = handTransform.position;
			}
			relPos.LateUpdate();
			// The hand's velocity eases toward 20 times its gap to the right hand, so the hand and
			// the copy placed on it close in like a spring.
			handVel = FRILerp.Lerp(handVel, (handRight.transform.position - handTransform.position) * 20f, 20f, true);
			handTransform.position += handVel * Time.deltaTime;
			yield return null;
		}
		if (currentDragged)
		{
			Object.Destroy(currentDragged);
		}
		isDraggingHome = false;
	}

	private void LateUpdate()
	{
		_ = armObject.activeSelf;
	}
}
