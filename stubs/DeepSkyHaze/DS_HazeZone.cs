// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeZone, a volume with its own haze context.
using UnityEngine;

namespace DeepSky.Haze
{
    public class DS_HazeZone : MonoBehaviour
    {
        private DS_HazeContext m_context = new DS_HazeContext();

        public DS_HazeContext Context
        {
            get { return m_context; }
        }
    }
}
