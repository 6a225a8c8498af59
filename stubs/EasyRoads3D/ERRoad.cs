// Stand-in for EasyRoads3D v3 (EasyRoads3Dv3): ERRoad, the runtime API of a road. The road is its
// list of marker positions, in order; no mesh is built, so the markers read back as set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyRoads3Dv3
{
    [Serializable]
    public class ERRoad
    {
        private List<Vector3> m_markers = new List<Vector3>();

        public int GetMarkerCount()
        {
            return m_markers.Count;
        }

        public void AddMarker(Vector3 position)
        {
            m_markers.Add(position);
        }

        public void DeleteMarker(int index)
        {
            m_markers.RemoveAt(index);
        }

        public void SetMarkerPosition(int index, Vector3 position)
        {
            m_markers[index] = position;
        }
    }
}
