using UnityEngine;

/// <summary>
/// Shakes the local player's camera from this object's position, weaker the further away it is.
/// </summary>
public class AddScreenShake : MonoBehaviour
{
	public Vector3 shake = new Vector3(0f, 3f, 0f);

	public float friction = 0.7f;

	public float rangeMultiplier = 1f;

	public void DoShake(float amount = 1f)
	{
		if (!Player.localPlayer)
		{
			return;
		}
		WobbleShake wobbleShake = Player.localPlayer.GetComponentInChildren<WobbleShake>();
		if (wobbleShake)
		{
			wobbleShake.AddShake(this.shake * amount, this.friction, base.transform.position, this.rangeMultiplier);
		}
	}
}
