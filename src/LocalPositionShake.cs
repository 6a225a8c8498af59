using UnityEngine;

/// <summary>
/// Springs this object's local position back to where it started; AddShake kicks it away.
/// </summary>
public class LocalPositionShake : MonoBehaviour
{
    public float spring = 150f;

    public float drag = 10f;

    private Vector3 m_StartPosition;

    private Vector3 m_Velocity;

    private void Awake()
    {
        m_StartPosition = transform.localPosition;
    }

    private void Update()
    {
        float deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.03f);
        m_Velocity += (m_StartPosition - transform.localPosition) * spring * deltaTime;
        m_Velocity -= m_Velocity * Mathf.Clamp01(drag * deltaTime);
        transform.localPosition += m_Velocity * deltaTime;
    }

    public void AddShake(Vector3 shake)
    {
        m_Velocity += shake;
    }
}
