// Stand-in for EasyRoads3D v3 (EasyRoads3Dv3): ERModularBase, the component of a road network
// object. Nothing is built or drawn; it marks the network's GameObject.
using UnityEngine;

namespace EasyRoads3Dv3
{
    public class ERModularBase : MonoBehaviour
    {
    }
}
