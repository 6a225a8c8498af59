using UnityEngine;

/// <summary>
/// Spring-like follow: FixedUpdate pulls velocity toward the target and damps it by 0.9 each step,
/// and Update moves by it.
/// </summary>
public class CamerUIWobble : MonoBehaviour
{
    public Transform target;
    Vector3 velocity = Vector3.zero;
    float drag = 0.9f;
    Rigidbody rig;
    // Start is called before the first frame update
    void Start()
    {
        rig = GetComponentInParent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += velocity * Time.deltaTime * 1f;
    }
    private void FixedUpdate()
    {
        velocity += target.position - transform.position;
        velocity *= drag;
    }
}
