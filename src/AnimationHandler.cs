using UnityEngine;

/// <summary>
/// Holds the player's procedural animation state: -2 dead, -1 seated, 0 idle, 1 sprint, 2 move,
/// 3 air, 4 strafe or back, 5 prone, 6 crouch, 7 downed.
/// </summary>
public class AnimationHandler : MonoBehaviour
{
    public int animationState;
}
