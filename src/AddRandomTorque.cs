using UnityEngine;

public class AddRandomTorque : MonoBehaviour
{
    public float amount;

    // Start is called before the first frame update
    void Start()
    {
        // Random spin with strength up to amount, ignoring nothing about mass since it is an
        // impulse.
        GetComponent<Rigidbody>().AddTorque(Random.insideUnitSphere * amount, ForceMode.Impulse);
    }
}
