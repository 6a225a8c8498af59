using UnityEngine;

/// <summary>
/// Grounded state of the character, fed by the CollisionCheckers on its legs and feet.
/// </summary>
public class StandingDataHandler : MonoBehaviour
{
    public float sinceGrounded;

    public bool isGrounded;

    public float groundedTime = 0.1f;

    private void FixedUpdate()
    {
        sinceGrounded += Time.fixedDeltaTime;
        isGrounded = sinceGrounded < groundedTime;
    }

    public void TouchGround()
    {
        sinceGrounded = 0f;
        isGrounded = true;
    }
}
