/*
 * Blinds the local player by an amount built from three curves. The first uses the angle between
 * this object's forward and the direction to the camera, the second the angle between the camera's
 * forward and the direction to this object, the third the distance. The result drops to zero when
 * there is no line of sight.
 */
using UnityEngine;

public class BlindingLightEffect : MonoBehaviour
{
	public float amount;

	public AnimationCurve aoeCurve;

	public AnimationCurve lookAtCurve;

	public AnimationCurve rangeCurve;

	private void Start()
	{
	}

	public void Blind()
	{
		if (Player.localPlayer)
		{
			PlayerCamera playerCamera = Player.localPlayer.m_playerCamera;
			if (!playerCamera)
			{
				return;
			}
			float num = Vector3.Angle(base.transform.forward, playerCamera.transform.position - base.transform.position);
			float num2 = Vector3.Angle(base.transform.position - playerCamera.transform.position, playerCamera.transform.forward);
			float t = Vector3.Distance(playerCamera.transform.position, base.transform.position);
			// For example, curve values of 1, 0.5 and 0.8 give 0.4, so the effect strength is 0.4
			// * amount.
			float num3 = aoeCurve.Evaluate(num) * lookAtCurve.Evaluate(num2) * rangeCurve.Evaluate(t);
			if (num3 > 0f && !PhysicsFunctions.CanSee(base.transform.position, playerCamera.transform.position))
			{
				num3 = 0f;
			}
			// The effect is added even when its strength is zero, always for 3.5.
			Player.localPlayer.GetComponentInChildren<VisualEffects>().AddVisualEffect(VisualEffectTypes.Blindness, num3 * amount, 3.5f);
		}
	}
}
