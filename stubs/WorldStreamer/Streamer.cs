// Stand-in for the World Streamer package (global namespace, as in the package): Streamer, which
// loads and unloads the scene tiles around its player. No scene tiles exist here, so nothing is
// loaded; the settings the game sets, and the player's tile position, read back as set.
using UnityEngine;

public class Streamer : MonoBehaviour
{
    public Transform player;
    public int maxParallelSceneLoading = 1;
    public int sceneLoadWaitFrames = 2;
    public bool useLoadingRangeMin = true;

    public int PositionX;
    public int PositionY;
    public int PositionZ;

    public void UnloadAllScenes()
    {
    }
}
