// Stand-in for the Unity engine (UnityEngine): TerrainLayer, the asset that describes one painted
// ground layer of a terrain; the game only assigns it.
namespace UnityEngine
{
    public class TerrainLayer : Object
    {
    }
}
