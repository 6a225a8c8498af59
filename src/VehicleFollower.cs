using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player with a vehicle they stand on: while the ground below the hip is another body's
/// rigidbody, the player's bodies are pulled toward its horizontal velocity.
/// </summary>
public class VehicleFollower : MonoBehaviour
{
    public LayerMask mask;

    public float checkDistance = 1.5f;

    public float follow = 10f;

    private Transform root;

    private Transform hip;

    private RigidbodyHolder rigs;

    private Sitting sitting;

    private void Start()
    {
        root = transform.root;
        hip = root.GetComponentInChildren<Hip>().transform;
        rigs = root.GetComponent<RigidbodyHolder>();
        sitting = root.GetComponent<Sitting>();
    }

    private void FixedUpdate()
    {
        RaycastHit hit;
        if (sitting.isSeated || !Physics.Raycast(hip.position, Vector3.down, out hit, checkDistance, mask) || !hit.rigidbody || hit.rigidbody.transform.root == root)
        {
            return;
        }
        List<Rigidbody> allRigs = rigs.AllRigs;
        for (int i = 0; i < allRigs.Count; i++)
        {
            if (allRigs[i])
            {
                allRigs[i].AddForce(Vector3.ProjectOnPlane(hit.rigidbody.velocity - allRigs[i].velocity, Vector3.up) * follow, ForceMode.Acceleration);
            }
        }
    }
}
