/*
 * Swings one limb between two Euler targets, chosen by the side the root StepHandler reports,
 * using a damped spring so each change eases in. A newly wanted target becomes the goal only after
 * delay seconds. Velocity then integrates toward that goal. The result drives a ConfigurableJoint
 * target if there is one, otherwise the local rotation relative to the starting pose.
 */
using UnityEngine;

public class HardAnimation : MonoBehaviour
{
    public bool isLeft;

    public Vector3 targetRotationForward;

    public Vector3 targetRotationBack;

    private Vector3 currentTarget;
    private Vector3 currentTargetGoal;

	public float friction;

	public float movementAmount;

    public float delay;
    float counter;
	Vector3 velocity;
	StepHandler step;
    ConfigurableJoint joint;

    Quaternion startRot;
    Quaternion startRotLocal;


    void Start()
    {
        joint = GetComponent<ConfigurableJoint>();
        step = transform.root.GetComponent<StepHandler>();
        startRot = transform.rotation;
        startRotLocal = transform.localRotation;
    }

    void Update()
    {
        Vector3 tempTarget;
        // Forward target while the stepping side equals this limb's side, back target otherwise.
        if (step.isLeft == isLeft)
        {
            tempTarget = targetRotationForward;
        }
        else
        {
            tempTarget = targetRotationBack;
        }

        if (currentTargetGoal != tempTarget)
        {
            // The goal switches only once counter has run for delay seconds while the wanted
            // target differs from the goal.
            if (counter >= delay)
            {
                counter = 0;
                currentTargetGoal = tempTarget;
            }
            else
            {
                counter += Time.deltaTime;
            }
        }

        // Spring step: velocity grows with the gap, friction drains it per second, and
        // movementAmount scales the move. Example with dt 0.02, goal x 30, current 0 and friction
        // 5: velocity becomes 0.6, then 0.54, and current x rises by 0.54*movementAmount*0.02.
        velocity += (currentTargetGoal - currentTarget) * Time.deltaTime;
        velocity -= velocity * friction * Time.deltaTime;
        currentTarget += velocity * movementAmount * Time.deltaTime;

        if (joint != null)
        {
            joint.targetRotation = Quaternion.Euler(currentTarget);
        }
        else
        {
            transform.localRotation = startRotLocal * Quaternion.Euler(currentTarget);
        }
    }
}
