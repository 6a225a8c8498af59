// Stand-in for the Unity engine (UnityEngine): DetailPrototype and DetailRenderMode, the settings
// of one kind of grass or detail mesh on a terrain. Plain holders; nothing is drawn.
namespace UnityEngine
{
    public enum DetailRenderMode
    {
        GrassBillboard,
        VertexLit,
        Grass
    }

    public sealed class DetailPrototype
    {
        private Texture2D m_prototypeTexture;
        private float m_minWidth = 1f;
        private float m_maxWidth = 2f;
        private float m_minHeight = 1f;
        private float m_maxHeight = 2f;
        private Color m_healthyColor = new Color(67f / 255f, 249f / 255f, 42f / 255f, 1f);
        private Color m_dryColor = new Color(205f / 255f, 188f / 255f, 26f / 255f, 1f);
        private DetailRenderMode m_renderMode = DetailRenderMode.Grass;

        public Texture2D prototypeTexture
        {
            get { return m_prototypeTexture; }
            set { m_prototypeTexture = value; }
        }

        public float minWidth
        {
            get { return m_minWidth; }
            set { m_minWidth = value; }
        }

        public float maxWidth
        {
            get { return m_maxWidth; }
            set { m_maxWidth = value; }
        }

        public float minHeight
        {
            get { return m_minHeight; }
            set { m_minHeight = value; }
        }

        public float maxHeight
        {
            get { return m_maxHeight; }
            set { m_maxHeight = value; }
        }

        public Color healthyColor
        {
            get { return m_healthyColor; }
            set { m_healthyColor = value; }
        }

        public Color dryColor
        {
            get { return m_dryColor; }
            set { m_dryColor = value; }
        }

        public DetailRenderMode renderMode
        {
            get { return m_renderMode; }
            set { m_renderMode = value; }
        }

        internal DetailPrototype Copy()
        {
            return (DetailPrototype)MemberwiseClone();
        }
    }
}
