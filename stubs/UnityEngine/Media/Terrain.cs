// Stand-in for the Unity engine (UnityEngine): Terrain. Nothing is drawn; it holds its TerrainData
// and settings. Its neighbours are found as the engine's auto-connect finds them: among the other
// active terrains that allow auto-connect, the one on the adjacent tile of the grid that this
// terrain's size lays out from its position.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        private TerrainData m_terrainData;
        private bool m_allowAutoConnect = true;
        private float m_detailObjectDensity = 1f;

        public TerrainData terrainData
        {
            get { return m_terrainData; }
            set { m_terrainData = value; }
        }

        public bool allowAutoConnect
        {
            get { return m_allowAutoConnect; }
            set { m_allowAutoConnect = value; }
        }

        public float detailObjectDensity
        {
            get { return m_detailObjectDensity; }
            set { m_detailObjectDensity = value; }
        }

        public Terrain leftNeighbor
        {
            get { return FindNeighbor(-1, 0); }
        }

        public Terrain rightNeighbor
        {
            get { return FindNeighbor(1, 0); }
        }

        public Terrain topNeighbor
        {
            get { return FindNeighbor(0, 1); }
        }

        public Terrain bottomNeighbor
        {
            get { return FindNeighbor(0, -1); }
        }

        private Terrain FindNeighbor(int tileX, int tileZ)
        {
            if (!m_allowAutoConnect || m_terrainData == null || !isActiveAndEnabled)
            {
                return null;
            }
            Vector3 size = m_terrainData.size;
            if (size.x <= 0f || size.z <= 0f)
            {
                return null;
            }
            Vector3 position = transform.position;
            foreach (Object found in Engine.FindObjects(typeof(Terrain), false))
            {
                Terrain other = (Terrain)found;
                if (other == this || !other.enabled || !other.m_allowAutoConnect || other.m_terrainData == null)
                {
                    continue;
                }
                Vector3 offset = other.transform.position - position;
                if (Mathf.RoundToInt(offset.x / size.x) == tileX && Mathf.RoundToInt(offset.z / size.z) == tileZ)
                {
                    return other;
                }
            }
            return null;
        }
    }
}
