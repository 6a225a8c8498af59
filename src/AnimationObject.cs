using System;
using UnityEngine;

/// <summary>
/// Procedural step animation of one limb: in each animation state the limb on the stepping side is
/// pushed with forwardForce and the other with backForce, both given in the frame of the movement
/// direction (x right, y up, z forward) and scaled by strength. GlobalAnimationObject steps it.
/// </summary>
public class AnimationObject : MonoBehaviour
{
    [Serializable]
    public class StepForce
    {
        public Vector3 forwardForce;

        public Vector3 backForce;
    }

    public bool isLeft;

    /// <summary>
    /// One entry per animation state, indexed by AnimationHandler.animationState.
    /// </summary>
    public StepForce[] animations = new StepForce[0];

    private Rigidbody rig;

    private AnimationHandler anim;

    private StepHandler step;

    private Strength str;

    private InputHandler input;

    private Player player;

    private void Start()
    {
        rig = GetComponent<Rigidbody>();
        anim = transform.root.GetComponent<AnimationHandler>();
        step = transform.root.GetComponent<StepHandler>();
        str = transform.root.GetComponent<Strength>();
        input = transform.root.GetComponent<InputHandler>();
        player = transform.root.GetComponent<Player>();
        GlobalAnimationObject.Instance.Add(this);
    }

    private void OnDestroy()
    {
        if (GlobalAnimationObject.Instance != null)
        {
            GlobalAnimationObject.Instance.Remove(this);
        }
    }

    public void ManagedFixedUpdate()
    {
        int state = anim.animationState;
        if (state < 0 || state >= animations.Length)
        {
            return;
        }
        Vector3 forward = input.inputMovementDirection;
        if (forward.sqrMagnitude < 0.01f)
        {
            forward = player.playerDir.forward;
        }
        forward.y = 0f;
        Vector3 localForce = step.isLeft == isLeft ? animations[state].forwardForce : animations[state].backForce;
        rig.AddForce(Quaternion.LookRotation(forward) * localForce * str.strength, ForceMode.Acceleration);
    }
}
