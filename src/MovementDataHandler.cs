/*
 * Each frame this casts up to 3 m down from the hip onto the Map layer and builds four directions
 * that lie along the hit surface, using world up when nothing is hit.
 */
using UnityEngine;

/// <summary>
/// Movement directions of the player along the ground below the hip, turned by the player's facing.
/// </summary>
public class MovementDataHandler : MonoBehaviour
{
    public Vector3 groundedForward;

    public Vector3 groundedBack;

    public Vector3 right;

    public Vector3 left;

    private Player player;

    private Transform hip;

    private LayerMask mask;

    private void Start()
    {
        player = GetComponent<Player>();
        hip = GetComponentInChildren<Hip>().transform;
        mask = LayerMask.GetMask(new string[] { "Map" });
    }

    private void Update()
    {
        Vector3 normal = Vector3.up;
        RaycastHit hit;
        if (Physics.Raycast(hip.position, Vector3.down, out hit, 3f, mask))
        {
            normal = hit.normal;
        }
        Vector3 flatRight = player.playerDir.right;
        // Zeroing y keeps the look's pitch out of the directions.
        flatRight.y = 0f;
        // On flat ground with right (1,0,0) and normal up, forward comes out (0,0,1), and right
        // below is (1,0,0) again.
        groundedForward = Vector3.Cross(flatRight, normal).normalized;
        groundedBack = -groundedForward;
        right = Vector3.Cross(normal, groundedForward).normalized;
        left = -right;
    }
}
