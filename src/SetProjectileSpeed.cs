using UnityEngine;

public class SetProjectileSpeed : MonoBehaviour
{
	public float multiplier = 1f;
	// Start is called before the first frame update
	void Start()
    {
        // Scales the velocity of the MoveTransform on a parent once at Start, so the multiplier
        // compounds with any other multipliers applied to it.
        GetComponentInParent<MoveTransform>().MultiplyVel(multiplier);
    }
}
