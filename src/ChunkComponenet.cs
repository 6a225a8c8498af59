/*
 * When selected, draws a magenta wire box for one 128-unit chunk: 128 × 400 × 128 for an unrotated
 * object, with its position at a bottom corner.
 */
using UnityEngine;

public class ChunkComponenet : MonoBehaviour
{
    private const int CHUNK_SIZE = 128;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(transform.position + (transform.right / 2 * CHUNK_SIZE) + (transform.forward * CHUNK_SIZE / 2) + (transform.up * 200), transform.right * CHUNK_SIZE + transform.forward * CHUNK_SIZE + (transform.up * 400));
    }
}
