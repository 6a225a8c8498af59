using UnityEngine;

/// <summary>
/// World-space health bar over a character: its fill is scaled to the character's health. The
/// owner places, turns and hides it.
/// </summary>
public class HealthBar : MonoBehaviour
{
	public PlayerDeath data;

	public Transform fill;

	private void LateUpdate()
	{
		fill.localScale = new Vector3(Mathf.Clamp01(data.health / 100f), 1f, 1f);
	}
}
