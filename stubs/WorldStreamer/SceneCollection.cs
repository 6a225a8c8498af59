// Stand-in for the World Streamer package (global namespace, as in the package): SceneCollection,
// a collection of split scene tiles. The game only lists them, so it holds nothing of its own.
using UnityEngine;

public class SceneCollection : MonoBehaviour
{
}
