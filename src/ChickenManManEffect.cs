/*
 * Each physics step pushes every child Rigidbody, gathered once in Start, with a Perlin-noise
 * acceleration sampled at its horizontal position and scaled by force.
 */
using UnityEngine;

public class ChickenManManEffect : MonoBehaviour
{
    Rigidbody[] rigs;
    public float force;

    // Start is called before the first frame update
    void Start()
    {
        rigs = GetComponentsInChildren<Rigidbody>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        float scale = 100;

        foreach (Rigidbody rig in rigs)
        {
            // All three components use the same noise sample, so the push lies along the (1,1,1)
            // diagonal, with its sign and size set by the noise minus 0.5.
            Vector3 noisePos = new Vector3(Mathf.PerlinNoise(rig.transform.position.x * scale, rig.transform.position.z * scale) - 0.5f,
                Mathf.PerlinNoise(rig.transform.position.x * scale, rig.transform.position.z * scale) - 0.5f,
                Mathf.PerlinNoise(rig.transform.position.x * scale, rig.transform.position.z * scale) - 0.5f);

            rig.AddForce(noisePos * force, ForceMode.Acceleration);
        }
    }
}
