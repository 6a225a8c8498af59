/*
 * Serializable state for one marker: visibility flag, world position and surface normal, tint
 * colour, label text, scene object, visuals and a sinceChange value.
 */
using UnityEngine;

namespace Landfall.Network
{
    [System.Serializable]
    public class Marker
    {
        public bool active = false;
        public Vector3 normal;
        public Vector3 position;
        public Color color = Color.white;
        public string playerInitial = "AB";
        public Transform markerObject;
        public float sinceChange;
        public MarkerVisuals markerVis;
    }
}
