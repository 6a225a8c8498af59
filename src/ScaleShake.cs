using UnityEngine;

/// <summary>
/// Springy uniform scale: the scale is pulled toward a target, overshoots and settles. The target
/// is set directly or to highToSet/lowToSet (as on hover), and AddForce kicks the scale's speed.
/// </summary>
public class ScaleShake : MonoBehaviour
{
    /// <summary>
    /// Stiffness and damping of the spring; 1 gives a quick wobble that settles in under a second.
    /// </summary>
    public float spring = 1f;

    public float drag = 1f;

    public float forceToAdd = 1f;

    public float highToSet = 1.1f;

    public float lowToSet = 1f;

    public bool useTimeScale = true;

    private float m_CurrentScale;

    private float m_TargetScale;

    private float m_Velocity;

    private void Awake()
    {
        m_CurrentScale = transform.localScale.x;
        m_TargetScale = m_CurrentScale;
    }

    private void Update()
    {
        float deltaTime = Mathf.Min(useTimeScale ? Time.deltaTime : Time.unscaledDeltaTime, 0.03f);
        m_Velocity += (m_TargetScale - m_CurrentScale) * spring * 500f * deltaTime;
        m_Velocity -= m_Velocity * Mathf.Clamp01(drag * 10f * deltaTime);
        m_CurrentScale += m_Velocity * deltaTime;
        transform.localScale = Vector3.one * m_CurrentScale;
    }

    public void SetHigh()
    {
        m_TargetScale = highToSet;
    }

    public void SetLow()
    {
        m_TargetScale = lowToSet;
    }

    public void AddForce()
    {
        AddForce(forceToAdd);
    }

    /// <summary>
    /// Adds to the speed of the scale: a force of 1 pushes it roughly 0.6 past its target.
    /// </summary>
    public void AddForce(float force)
    {
        m_Velocity += force * 20f;
    }

    public void SetCurrentScale(float scale)
    {
        m_CurrentScale = scale;
        m_Velocity = 0f;
        transform.localScale = Vector3.one * scale;
    }

    public void SetTarget(float target)
    {
        m_TargetScale = target;
    }
}
