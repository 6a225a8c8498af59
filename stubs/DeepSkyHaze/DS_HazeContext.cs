// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeContext, the list of haze settings (one per
// time-of-day variant), which starts with one default item as in the package.
using System;
using System.Collections.Generic;

namespace DeepSky.Haze
{
    [Serializable]
    public class DS_HazeContext
    {
        public List<DS_HazeContextItem> m_ContextItems = new List<DS_HazeContextItem> { new DS_HazeContextItem() };
    }
}
