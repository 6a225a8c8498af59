using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra downward pull on every body rigidbody that grows the longer the character is off the
/// ground, so jumps and falls do not float.
/// </summary>
public class Gravity : MonoBehaviour
{
    public float baseGravity = 2f;

    public float scalingGravity = 10f;

    public float maxGravity = 20f;

    private RigidbodyHolder rigs;

    private StandingDataHandler standingData;

    private void Start()
    {
        rigs = GetComponent<RigidbodyHolder>();
        standingData = GetComponent<StandingDataHandler>();
    }

    private void FixedUpdate()
    {
        float gravity = Mathf.Clamp(baseGravity + scalingGravity * standingData.sinceGrounded, 0f, maxGravity);
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].AddForce(Vector3.down * gravity, ForceMode.Acceleration);
            }
        }
    }
}
