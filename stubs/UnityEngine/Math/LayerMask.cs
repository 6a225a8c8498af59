// Stand-in for the Unity engine (UnityEngine): LayerMask, a bit mask of layers, with the name
// look-ups of LayerNames.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            // Here an unknown name claims a free user layer; Unity gives -1 for a name absent from
            // the project's layers.
            return LayerNames.NameToLayer(layerName);
        }

        public static string LayerToName(int layer)
        {
            return LayerNames.LayerToName(layer);
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException("layerNames");
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
