// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeView, the camera's haze view. Nothing is drawn;
// the context asset it is told to use instead of the zones' contexts reads back as set.
using UnityEngine;

namespace DeepSky.Haze
{
    public class DS_HazeView : MonoBehaviour
    {
        private bool m_overrideContextAsset;
        private DS_HazeContextAsset m_contextAsset;

        public bool OverrideContextAsset
        {
            get { return m_overrideContextAsset; }
            set { m_overrideContextAsset = value; }
        }

        public DS_HazeContextAsset ContextAsset
        {
            get { return m_contextAsset; }
            set { m_contextAsset = value; }
        }
    }
}
