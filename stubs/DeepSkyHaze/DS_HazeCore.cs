// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeCore, the scene's haze controller. Nothing is
// drawn; it holds the time of day (0 to 1, clamped as in the package).
using UnityEngine;

namespace DeepSky.Haze
{
    public class DS_HazeCore : MonoBehaviour
    {
        private float m_time;

        public float Time
        {
            get { return m_time; }
            set { m_time = Mathf.Clamp01(value); }
        }
    }
}
