// Stand-in for the Unity engine (UnityEngine): LineRenderer and TrailRenderer. Nothing is drawn: they
// hold their points, widths and colour gradient. Start and end colours are the gradient's first and
// last keys, as in the engine.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_positions[index] = position;
        }

        /// <summary>
        /// The box spans the points alone and leaves out the line's width, which Unity's bounds for
        /// a line renderer take in.
        /// </summary>
        internal override Bounds WorldBounds()
        {
            Bounds result = new Bounds(m_positions[0], Vector3.zero);
            foreach (Vector3 position in m_positions)
            {
                result.Encapsulate(position);
            }
            return result;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        private float m_time = 5f;
        private float m_startWidth = 1f;
        private float m_widthMultiplier = 1f;
        private Gradient m_colorGradient = new Gradient();

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public float startWidth
        {
            get { return m_startWidth * m_widthMultiplier; }
            set { m_startWidth = m_widthMultiplier != 0f ? value / m_widthMultiplier : value; }
        }

        public float widthMultiplier
        {
            get { return m_widthMultiplier; }
            set { m_widthMultiplier = value; }
        }

        public Gradient colorGradient
        {
            get { return CopyOf(m_colorGradient); }
            set { m_colorGradient = value == null ? new Gradient() : CopyOf(value); }
        }

        public Color startColor
        {
            get { return m_colorGradient.Evaluate(0f); }
            set { SetEndKey(value, true); }
        }

        public Color endColor
        {
            get { return m_colorGradient.Evaluate(1f); }
            set { SetEndKey(value, false); }
        }

        /// <summary>Removes the trail's points; none are kept here, so there is nothing to remove.</summary>
        public void Clear()
        {
        }

        private void SetEndKey(Color color, bool first)
        {
            GradientColorKey[] colorKeys = m_colorGradient.colorKeys;
            GradientAlphaKey[] alphaKeys = m_colorGradient.alphaKeys;
            if (colorKeys.Length == 0)
            {
                colorKeys = new[] { new GradientColorKey(Color.white, first ? 0f : 1f) };
            }
            if (alphaKeys.Length == 0)
            {
                alphaKeys = new[] { new GradientAlphaKey(1f, first ? 0f : 1f) };
            }
            int colorIndex = first ? 0 : colorKeys.Length - 1;
            int alphaIndex = first ? 0 : alphaKeys.Length - 1;
            colorKeys[colorIndex].color = new Color(color.r, color.g, color.b, 1f);
            alphaKeys[alphaIndex].alpha = color.a;
            m_colorGradient.SetKeys(colorKeys, alphaKeys);
        }

        private static Gradient CopyOf(Gradient source)
        {
            Gradient copy = new Gradient();
            copy.SetKeys(source.colorKeys, source.alphaKeys);
            return copy;
        }
    }
}
