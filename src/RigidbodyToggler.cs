using UnityEngine;

/// <summary>
/// Scales the character and the masses of its body rigidbodies with its size.
/// </summary>
public class RigidbodyToggler : MonoBehaviour
{
    private Rigidbody[] rigs;

    private float[] startMasses;

    private void Awake()
    {
        rigs = transform.root.GetComponentsInChildren<Rigidbody>();
        startMasses = new float[rigs.Length];
        for (int i = 0; i < rigs.Length; i++)
        {
            startMasses[i] = rigs[i].mass;
        }
    }

    public void ScaleRigs(float scale)
    {
        transform.root.localScale = Vector3.one * scale;
        for (int i = 0; i < rigs.Length; i++)
        {
            if (rigs[i])
            {
                rigs[i].mass = startMasses[i] * scale;
            }
        }
    }
}
