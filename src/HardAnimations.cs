/*
 * Per-state version of the limb swing. The root AnimationHandler's animationState picks which
 * HardPhysicsAnimation supplies the targets, delay, friction and movement scale, so animations
 * needs an entry for every state value used. The limb's CollisionChecker is enabled only while the
 * back target is chosen.
 */
using UnityEngine;

public class HardAnimations : MonoBehaviour
{
    public bool isLeft;

    public HardPhysicsAnimation[] animations;

    AnimationHandler animHandler;
    private Vector3 currentTarget;
    private Vector3 currentTargetGoal;
    float counter;
    Vector3 velocity;
    StepHandler step;
    ConfigurableJoint joint;

    Quaternion startRot;
    Quaternion startRotLocal;

    CollisionChecker checker;

    void Start()
    {
        animHandler = transform.root.GetComponent<AnimationHandler>();
        joint = GetComponent<ConfigurableJoint>();
        checker = GetComponent<CollisionChecker>();
        step = transform.root.GetComponent<StepHandler>();
        startRot = transform.rotation;
        startRotLocal = transform.localRotation;
    }

    void Update()
    {
        Vector3 tempTarget;
        if (step.isLeft == isLeft)
        {
            // animationState is used directly as an index; a state at or beyond the array length
            // throws here.
            tempTarget = animations[animHandler.animationState].targetRotationForward;        
        }
        else 
        {
            tempTarget = animations[animHandler.animationState].targetRotationBack;
        }

        if (currentTargetGoal != tempTarget)
        {
            if (counter >= animations[animHandler.animationState].delay)
            {
                counter = 0;
                currentTargetGoal = tempTarget;
            }
            else
            {
                counter += Time.deltaTime;
            }
        }

        // The checker is active when this limb's side differs from the stepping side, which is
        // exactly when the back target is chosen above.
        checker.active = isLeft != step.isLeft;

        velocity += (currentTargetGoal - currentTarget) * Time.deltaTime;
        // Friction here is a per-frame multiplier, not per second: 0.9 keeps 90% of the velocity
        // each frame, so damping depends on frame rate, and a value above 1 makes the velocity
        // grow.
        velocity *= animations[animHandler.animationState].friction;
        currentTarget += velocity * animations[animHandler.animationState].movementAmount * Time.deltaTime;

        if (joint != null)
        {
            joint.targetRotation = Quaternion.Euler(currentTarget);
        }
        else
        {
            transform.localRotation = startRotLocal * Quaternion.Euler(currentTarget);
        }
    }

    private void FixedUpdate()
    {
    }
}


/// <summary>
/// Serialized settings for one animation state; friction is the per-frame velocity multiplier used
/// by HardAnimations.
/// </summary>
[System.Serializable]
public class HardPhysicsAnimation
{
    public Vector3 targetRotationForward;

    public Vector3 targetRotationBack;

    public float friction;

    public float movementAmount;

    public float delay;
}
