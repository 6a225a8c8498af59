using UnityEngine;

/// <summary>
/// Stat changes that an attachment applies to the gun it sits on, read by Gun.LookForAttachments.
/// </summary>
public class AttachmentStats : MonoBehaviour
{
	public float damageMultiplier = 1f;

	public float bulletSizeMultiplier = 1f;

	public float spreadMultiplier = 1f;

	public float fireRateMultiplier = 1f;

	public float bulletSpeedMultiplier = 1f;

	public float recoilMultiplier = 1f;

	public float healingMultiplier;

	public bool suppressor;

	public Material bulletMaterial;

	public bool setColor;

	public Gradient trailGradient;

	public GameObject addedEffect;
}
