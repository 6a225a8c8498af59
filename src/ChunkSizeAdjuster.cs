/*
 * Holds a chunk size that can be edited in the inspector and defaults to 256.
 */
using UnityEngine;

public class ChunkSizeAdjuster : MonoBehaviour
{
    [SerializeField]
    private float m_chunkSize = 256;
}
