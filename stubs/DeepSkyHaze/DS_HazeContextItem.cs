// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeContextItem, one set of haze settings. Only the
// fog settings that the game sets are held.
using System;
using UnityEngine;

namespace DeepSky.Haze
{
    [Serializable]
    public class DS_HazeContextItem
    {
        public float m_FogExtinctionScale = 1f;
        public Color m_FogAmbientColour = Color.white;
        public Color m_FogLightColour = Color.white;
        public float m_FogStartHeight = 0f;
    }
}
