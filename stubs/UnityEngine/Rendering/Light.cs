// Stand-in for the Unity engine (UnityEngine): Light. Nothing is lit: a light holds its type, colour,
// intensity and shadow setting.
namespace UnityEngine
{
    public enum LightType
    {
        Directional = 1,
        Point = 2
    }

    public enum LightShadows
    {
        None = 0
    }

    public sealed class Light : Behaviour
    {
        private LightType m_type = LightType.Point;
        private Color m_color = Color.white;
        private float m_intensity = 1f;
        private LightShadows m_shadows = LightShadows.None;

        public LightType type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public float intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }

        public LightShadows shadows
        {
            get { return m_shadows; }
            set { m_shadows = value; }
        }
    }
}
