using UnityEngine;

/// <summary>
/// Holds the hip up at a standing height above the ground while the character is grounded. After a
/// strong hit, forceCapTime counts down and the body does not stand until it runs out.
/// </summary>
public class Standing : MonoBehaviour
{
    public float height = 1.1f;

    public float spring = 60f;

    public float damper = 8f;

    /// <summary>
    /// Height multiplier per animation state, indexed by AnimationHandler.animationState.
    /// </summary>
    public float[] animationHeights = new float[] { 1f, 1f, 1f, 1f, 1f, 0.35f, 0.65f, 0.35f };

    public float forceCapTime;

    private Rigidbody hip;

    private StandingDataHandler standingData;

    private Strength str;

    private PlayerDeath death;

    private AnimationHandler anim;

    private LayerMask mask;

    private void Start()
    {
        hip = GetComponentInChildren<Hip>().GetComponent<Rigidbody>();
        standingData = GetComponent<StandingDataHandler>();
        str = GetComponent<Strength>();
        death = GetComponent<PlayerDeath>();
        anim = GetComponent<AnimationHandler>();
        mask = LayerMask.GetMask(new string[] { "Map" });
    }

    private void FixedUpdate()
    {
        if (forceCapTime > 0f)
        {
            forceCapTime -= Time.fixedDeltaTime;
            return;
        }
        if (death.dead || anim.animationState < 0 || standingData.sinceGrounded > 0.3f)
        {
            return;
        }
        float targetHeight = height * animationHeights[anim.animationState] * transform.localScale.y;
        RaycastHit hit;
        if (!Physics.Raycast(hip.position, Vector3.down, out hit, height * 2f * transform.localScale.y, mask))
        {
            return;
        }
        float force = (hit.point.y + targetHeight - hip.position.y) * spring - hip.velocity.y * damper;
        hip.AddForce(Vector3.up * force * str.strength, ForceMode.Acceleration);
    }
}
