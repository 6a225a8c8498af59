using UnityEngine;

/// <summary>
/// Kicks the gun back on every shot, and for the local player also kicks the camera: up by
/// cameraRecoil.y and sideways by up to cameraRecoil.x either way. Aiming down sights scales both by
/// adsMultiplier; the attachment and projectile multipliers that Gun sets scale them as well.
/// </summary>
public class Recoil : MonoBehaviour
{
	public float force = 2f;

	public Vector2 cameraRecoil = new Vector2(0.3f, 1f);

	public AnimationCurve recoilCurve = AnimationCurve.EaseInOut(0f, 0f, 0.15f, 1f);

	public float recoilSpeed = 1f;

	public float adsMultiplier = 0.5f;

	[HideInInspector]
	public float hiddenMultiplier = 1f;

	[HideInInspector]
	public float projectileMultiplier = 1f;

	private Rigidbody rig;

	private HoldableObject holdable;

	private void Awake()
	{
		this.rig = base.GetComponent<Rigidbody>();
		this.holdable = base.GetComponent<HoldableObject>();
	}

	public void AddRecoil(bool ads)
	{
		float multiplier = this.hiddenMultiplier * this.projectileMultiplier;
		if (ads)
		{
			multiplier *= this.adsMultiplier;
		}
		if (this.rig)
		{
			this.rig.AddForce(-base.transform.forward * this.force * multiplier, ForceMode.Impulse);
		}
		if (this.holdable && this.holdable.m_player && this.holdable.m_player == Player.localPlayer)
		{
			TABG.CameraRecoil cameraRecoil = this.holdable.m_player.GetComponentInChildren<TABG.CameraRecoil>();
			if (cameraRecoil)
			{
				Vector2 kick = new Vector2(Random.Range(-this.cameraRecoil.x, this.cameraRecoil.x), this.cameraRecoil.y);
				cameraRecoil.AddRecoil(kick * multiplier, this.recoilCurve, this.recoilSpeed);
			}
		}
	}
}
