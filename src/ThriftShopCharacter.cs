using System;
using UnityEngine;

/// <summary>
/// Frames a shop preview for a gear type and spins the model.
/// </summary>
public class ThriftShopCharacter : MonoBehaviour
{
	public void Setup(Gear.GearType gearT, Gear gear = null)
	{
		// Only the first entry matching the gear type moves the camera. With no match, the camera
		// stays where it was.
		foreach (ThriftShopCharacter.ShopCameraPos shopCameraPos in this.CamPoses)
		{
			if (shopCameraPos.gearType == gearT)
			{
				this.cameraTransform.localPosition = shopCameraPos.LocalPos;
				break;
			}
		}
		Vector3 localPosition = Vector3.zero;
		Vector3 localScale = Vector3.one;
		// With no gear, the offset and scale are reset to zero and one rather than kept from the
		// last item.
		if (gear != null)
		{
			localPosition = gear.previewOffset;
			localScale = gear.previewScale;
		}
		this.rotationTransform.localPosition = localPosition;
		this.rotationTransform.localScale = localScale;
	}

	private void Update()
	{
		this.rotationTransform.Rotate(Vector3.up * this.rotateSpeed * Time.unscaledDeltaTime);
	}

	public Transform cameraTransform;

	public Transform rotationTransform;

	public float rotateSpeed = 120f;

	public ThriftShopCharacter.ShopCameraPos[] CamPoses;

	[Serializable]
	public class ShopCameraPos
	{
		public Gear.GearType gearType;

		public Vector3 LocalPos;
	}
}
