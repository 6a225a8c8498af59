// Stand-in for the Unity engine (UnityEngine): TerrainData, the asset that holds a terrain's
// heightmap and detail settings. The heightmap is real: a square grid of heights from 0 to 1,
// scaled to world units by the size, read and written as the engine does ([y, x] arrays).
using System;
using System.Linq;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        private const int MinHeightmapResolution = 33;
        private const int MaxHeightmapResolution = 4097;

        private int m_heightmapResolution = MinHeightmapResolution;
        private Vector3 m_heightmapScale = Vector3.one;
        private float[] m_heights = new float[MinHeightmapResolution * MinHeightmapResolution];
        private DetailPrototype[] m_detailPrototypes = new DetailPrototype[0];
        private TerrainLayer[] m_terrainLayers = new TerrainLayer[0];
        private float m_wavingGrassStrength = 0.5f;
        private float m_wavingGrassAmount = 0.5f;
        private Color m_wavingGrassTint = new Color(0.7f, 0.6f, 0.5f, 0f);
        private int m_detailResolution;
        private int m_detailResolutionPerPatch;
        private int m_alphamapResolution = 16;

        public int heightmapResolution
        {
            get { return m_heightmapResolution; }
            set
            {
                int resolution = Mathf.ClosestPowerOfTwo(Mathf.Clamp(value, MinHeightmapResolution, MaxHeightmapResolution) - 1) + 1;
                if (resolution == m_heightmapResolution)
                {
                    return;
                }
                m_heightmapResolution = resolution;
                m_heights = new float[resolution * resolution];
            }
        }

        /// <summary>
        /// This stub has no setter here, so the resolution always stays at 16 and GetAlphamaps only
        /// accepts blocks inside a 16 by 16 map. Unity lets alphamapResolution be set.
        /// </summary>
        public int alphamapResolution
        {
            get { return m_alphamapResolution; }
        }

        /// <summary>The splat weights of the layers over a block of the alphamap: nothing is painted here, so the first layer covers all.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > m_alphamapResolution || y + height > m_alphamapResolution)
            {
                throw new ArgumentException("Invalid argument for GetAlphaMaps");
            }
            float[,,] weights = new float[height, width, Math.Max(1, m_terrainLayers.Length)];
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    weights[row, column, 0] = 1f;
                }
            }
            return weights;
        }

        public Vector3 size
        {
            get
            {
                int cells = m_heightmapResolution - 1;
                return new Vector3(m_heightmapScale.x * cells, m_heightmapScale.y, m_heightmapScale.z * cells);
            }
            set
            {
                int cells = m_heightmapResolution - 1;
                m_heightmapScale = new Vector3(value.x / cells, value.y, value.z / cells);
            }
        }

        public DetailPrototype[] detailPrototypes
        {
            get { return m_detailPrototypes.Select(p => p.Copy()).ToArray(); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_detailPrototypes = value.Select(p => p.Copy()).ToArray();
            }
        }

        public TerrainLayer[] terrainLayers
        {
            get { return (TerrainLayer[])m_terrainLayers.Clone(); }
            set { m_terrainLayers = value == null ? new TerrainLayer[0] : (TerrainLayer[])value.Clone(); }
        }

        public float wavingGrassStrength
        {
            get { return m_wavingGrassStrength; }
            set { m_wavingGrassStrength = value; }
        }

        public float wavingGrassAmount
        {
            get { return m_wavingGrassAmount; }
            set { m_wavingGrassAmount = value; }
        }

        public Color wavingGrassTint
        {
            get { return m_wavingGrassTint; }
            set { m_wavingGrassTint = value; }
        }

        /// <summary>The height of one heightmap sample in world units (relative to the terrain's position).</summary>
        public float GetHeight(int x, int y)
        {
            int last = m_heightmapResolution - 1;
            x = Mathf.Clamp(x, 0, last);
            y = Mathf.Clamp(y, 0, last);
            return m_heights[y * m_heightmapResolution + x] * m_heightmapScale.y;
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0
                || xBase + width > m_heightmapResolution || yBase + height > m_heightmapResolution)
            {
                throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
            }
            float[,] heights = new float[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    heights[y, x] = m_heights[(yBase + y) * m_heightmapResolution + xBase + x];
                }
            }
            return heights;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            if (heights == null)
            {
                throw new ArgumentNullException("heights");
            }
            int height = heights.GetLength(0);
            int width = heights.GetLength(1);
            if (xBase < 0 || yBase < 0 || xBase + width > m_heightmapResolution || yBase + height > m_heightmapResolution)
            {
                throw new ArgumentException("X or Y base out of bounds. Setting up to " + (xBase + width) + "x" + (yBase + height)
                    + " while map size is " + m_heightmapResolution + "x" + m_heightmapResolution);
            }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    m_heights[(yBase + y) * m_heightmapResolution + xBase + x] = Mathf.Clamp01(heights[y, x]);
                }
            }
        }

        /// <summary>
        /// This stub keeps the clamped values, but nothing reads them back. Unity returns them
        /// through its detailResolution and detailResolutionPerPatch properties.
        /// </summary>
        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            m_detailResolution = Mathf.Clamp(detailResolution, 0, 4048);
            m_detailResolutionPerPatch = Mathf.Clamp(resolutionPerPatch, 8, 128);
        }
    }
}
