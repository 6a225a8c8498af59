using UnityEngine;

/// <summary>
/// World-space health bar that hovers above a character's hip and scales its fill with the
/// character's health; it removes itself when the character dies.
/// </summary>
public class HealthBar : MonoBehaviour
{
	public PlayerDeath data;

	public Transform fill;

	public Vector3 offset = new Vector3(0f, 3f, 0f);

	private Transform hip;

	private void Start()
	{
		hip = data.GetComponentInChildren<Hip>().transform;
	}

	private void LateUpdate()
	{
		if (!data || data.dead)
		{
			Destroy(gameObject);
			return;
		}
		transform.position = hip.position + offset;
		fill.localScale = new Vector3(Mathf.Clamp01(data.health / 100f), 1f, 1f);
	}
}
