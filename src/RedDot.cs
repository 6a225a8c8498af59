using UnityEngine;

/// <summary>
/// A red-dot sight with its own aiming field of view. The dot is hidden until WeaponHandler enables
/// this component for the local player.
/// </summary>
public class RedDot : MonoBehaviour
{
	public float FOV = 50f;

	public GameObject dot;

	private void Awake()
	{
		this.dot.SetActive(false);
	}

	private void OnEnable()
	{
		this.dot.SetActive(true);
	}
}
