// Stand-in for the Unity engine (UnityEngine): the table of layer names behind LayerMask.
// The project's layer settings are not here: layers 0 to 5 are the engine's built-in ones, and any
// other name that is asked for gets the next free user layer (8 to 31) and keeps it for the run.
namespace UnityEngine
{
    internal static class LayerNames
    {
        public const int LayerCount = 32;
        public const int FirstUserLayer = 8;

        private static readonly object m_Lock = new object();
        private static readonly string[] m_Names = CreateBuiltInNames();

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (m_Lock)
            {
                for (int layer = 0; layer < LayerCount; layer++)
                {
                    if (m_Names[layer] == layerName)
                    {
                        return layer;
                    }
                }
                for (int layer = FirstUserLayer; layer < LayerCount; layer++)
                {
                    if (m_Names[layer].Length == 0)
                    {
                        m_Names[layer] = layerName;
                        return layer;
                    }
                }
                return -1;
            }
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= LayerCount)
            {
                return "";
            }
            lock (m_Lock)
            {
                return m_Names[layer];
            }
        }

        private static string[] CreateBuiltInNames()
        {
            string[] names = new string[LayerCount];
            for (int layer = 0; layer < LayerCount; layer++)
            {
                names[layer] = "";
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
