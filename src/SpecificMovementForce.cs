/*
 * Pushes this rigidbody in the input direction while the AnimationHandler is in listed animation
 * states. Each ForceMovementRig pairs a state id with a force.
 */
using UnityEngine;

[System.Serializable]
public class ForceMovementRig
{
	public float force;
	public int animationID = -10;
}

public class SpecificMovementForce : MonoBehaviour
{
    private Rigidbody rig;
    private AnimationHandler anim;
    public ForceMovementRig[] lookRigs;

	InputHandler inputHandler;
	Strength str;

	void Start()
    {
		inputHandler = GetComponentInParent<InputHandler>();
		str = GetComponentInParent<Strength>();

		rig = GetComponent<Rigidbody>();
		anim = GetComponentInParent<AnimationHandler>();
	}

	private void FixedUpdate()
    {
		float str1 = str.strength;
		for (int i = 0; i < lookRigs.Length; i++)
		{
			if (lookRigs[i].animationID == anim.animationState)
			{
				// VelocityChange ignores mass; e.g. direction (1,0,0), strength 2 and force 0.5
				// add 1 unit/s each physics step. Entries sharing an id stack.
				rig.AddForce(inputHandler.inputMovementDirection * str1 * lookRigs[i].force, ForceMode.VelocityChange);
			}
		}
	}
}
