/*
 * Places a ping marker where the player is looking when the place-marker action is pressed, but
 * not in an interface or in chat, and only while the local player has control. It raycasts along
 * MarkerHandler's usedTransform against mask with no distance limit.
 */
using Landfall.Network;
using UnityEngine;

public class MarkerRaycaster : MonoBehaviour
{
	private void Start()
	{
		this.markerHandler = base.GetComponent<MarkerHandler>();
		this.m_playerActions = TABGInput.PlayerActions.Instance;
	}

	private void Update()
	{
		if (!this.m_playerActions.PlaceMarker.WasPressed || Player.IsInterface() || TABGChat.inChat)
		{
			return;
		}
		Transform usedTransform = this.markerHandler.usedTransform;
		// With no local player this check is skipped and the ray is still cast.
		if (Player.localPlayer && !Player.localPlayer.GetComponent<HasControl>().hasControl)
		{
			return;
		}
		RaycastHit raycastHit;
		Physics.Raycast(new Ray(usedTransform.position, usedTransform.forward), out raycastHit, float.PositiveInfinity, this.mask);
		if (raycastHit.transform)
		{
			// Offsets the point 0.05 along the normal to lift the marker off the surface.
			this.markerHandler.AddPingMarker(raycastHit.point + raycastHit.normal * 0.05f, raycastHit.normal);
		}
	}

	private MarkerHandler markerHandler;

	public LayerMask mask;

	private TABGInput.PlayerActions m_playerActions;
}
