using UnityEngine;

/// <summary>
/// Turns a body part's up axis back toward world up with a torque scaled by the character's
/// strength. GlobalBalance steps it.
/// </summary>
public class Balance : MonoBehaviour
{
    public float force = 50f;

    private Rigidbody rig;

    private Strength str;

    private void Start()
    {
        rig = GetComponent<Rigidbody>();
        str = GetComponentInParent<Strength>();
        GlobalBalance.Instance.Add(this);
    }

    private void OnDestroy()
    {
        if (GlobalBalance.Instance != null)
        {
            GlobalBalance.Instance.Remove(this);
        }
    }

    public void ManagedFixedUpdate()
    {
        Vector3 axis = Vector3.Cross(transform.up, Vector3.up);
        rig.AddTorque(axis * Vector3.Angle(transform.up, Vector3.up) * force * str.strength, ForceMode.Acceleration);
    }
}
