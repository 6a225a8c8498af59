using UnityEngine;

/// <summary>
/// Drives this rigidbody toward a position and an orientation (forward and up). DoPID pushes it with
/// forces; DoSimulatedPID moves a kinematic body directly, for seated holds.
/// </summary>
public class PID : MonoBehaviour
{
    public float proportional = 600f;

    public float integral = 0f;

    public float derivative = 40f;

    public float rotationProportional = 300f;

    public float rotationDerivative = 20f;

    /// <summary>
    /// Strength multiplier while a progress action runs or the holder swims, so the hold relaxes.
    /// </summary>
    public float progressingMultiplier = 0.3f;

    public float simulatedSpring = 15f;

    private Rigidbody rig;

    private Vector3 integralError;

    private Vector3 simulatedVelocity;

    private void Awake()
    {
        rig = GetComponent<Rigidbody>();
    }

    public void DoPID(Vector3 pos, Vector3 forward, Vector3 up, float strength, bool progressing)
    {
        if (progressing)
        {
            strength *= progressingMultiplier;
        }
        Vector3 error = pos - rig.position;
        integralError += error * Time.fixedDeltaTime;
        Vector3 force = error * proportional + integralError * integral - rig.velocity * derivative;
        rig.AddForce(force * strength, ForceMode.Acceleration);
        Vector3 rotationError = Vector3.Cross(rig.transform.forward, forward.normalized) + Vector3.Cross(rig.transform.up, up.normalized);
        Vector3 torque = rotationError * rotationProportional - rig.angularVelocity * rotationDerivative;
        rig.AddTorque(torque * strength, ForceMode.Acceleration);
    }

    /// <summary>
    /// The body carries inheritVelocityFrom's velocity, so it keeps up with a moving vehicle, and
    /// springs toward the pose on top of that.
    /// </summary>
    public void DoSimulatedPID(Vector3 pos, Vector3 forward, Vector3 up, float strength, bool progressing, Rigidbody inheritVelocityFrom, Player player)
    {
        if (progressing)
        {
            strength *= progressingMultiplier;
        }
        float deltaTime = Mathf.Clamp(Time.smoothDeltaTime, 0f, 0.02f);
        simulatedVelocity = Vector3.Lerp(simulatedVelocity, (pos - transform.position) * simulatedSpring * strength, deltaTime * 20f);
        Vector3 carried = inheritVelocityFrom ? inheritVelocityFrom.velocity : Vector3.zero;
        transform.position += (simulatedVelocity + carried) * deltaTime;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward, up), deltaTime * simulatedSpring * strength);
    }
}
