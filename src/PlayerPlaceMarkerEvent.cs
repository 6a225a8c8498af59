/*
 * Turns a marker placement into a blessing use. An instance on a controlled player listens to
 * MarkerHandler. For each placement that the BlessingCooldownHandler under the root accepts, it
 * moves an optional object to the spot and fires both the UnityEvent and the Action with the
 * position and normal. Start also registers this object's Curse with that handler.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Landfall.Network;

public class PlayerPlaceMarkerEvent : MonoBehaviour
{
	public string blessingType = "Offensive";

	public UnityEvent placeMarkerEvent;

	public Transform moveObjectToMarker;

	private BlessingCooldownHandler cdH;

	private Curse curse;

	public Action<Vector3, Vector3> placeMarkerAction;

	private void Start()
	{
		if (GetComponentInParent<HasControl>().hasControl)
		{
			MarkerHandler.Instance.PlaceMarkerAction += Place;
		}
		curse = GetComponentInParent<Curse>();
		cdH = base.transform.root.GetComponentInChildren<BlessingCooldownHandler>(includeInactive: true);
		cdH.AddBlessing(curse);
	}

	private void OnDestroy()
	{
		// Uses the same hasControl check as Start, so only the subscription made there is removed.
		if (GetComponentInParent<HasControl>().hasControl)
		{
			MarkerHandler.Instance.PlaceMarkerAction -= Place;
		}
	}

	private void Place(Vector3 pos, Vector3 normal)
	{
		if (cdH && cdH.TryDoBlessing(curse, blessingType, 0.3f))
		{
			if (moveObjectToMarker)
			{
				moveObjectToMarker.position = pos;
				// Points the object's forward axis along the surface normal.
				moveObjectToMarker.rotation = Quaternion.LookRotation(normal);
			}
			placeMarkerEvent.Invoke();
			placeMarkerAction?.Invoke(pos, normal);
		}
	}
}
