// Stand-in for EasyRoads3D v3 (EasyRoads3Dv3): ERModularRoad, the component of one road, with its
// road API object.
using UnityEngine;

namespace EasyRoads3Dv3
{
    public class ERModularRoad : MonoBehaviour
    {
        public ERRoad road = new ERRoad();
    }
}
