// Stand-in for the Unity engine (UnityEngine): Gradient, colour keys and alpha keys blended linearly
// over time 0..1. A new gradient is opaque white, as in the engine.
using System.Linq;

namespace UnityEngine
{
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f)
        };

        private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f)
        };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value == null ? new GradientColorKey[0] : value.OrderBy(key => key.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value == null ? new GradientAlphaKey[0] : value.OrderBy(key => key.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Colour and alpha are always blended linearly between keys here. Unity's Gradient also
        /// has a mode property whose Fixed setting steps from key to key, and this stub has no such
        /// setting.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color result = EvaluateColor(time);
            result.a = EvaluateAlpha(time);
            return result;
        }

        private Color EvaluateColor(float time)
        {
            int count = m_ColorKeys.Length;
            if (count == 0)
            {
                return Color.white;
            }
            if (time <= m_ColorKeys[0].time)
            {
                return m_ColorKeys[0].color;
            }
            for (int i = 1; i < count; i++)
            {
                if (time <= m_ColorKeys[i].time)
                {
                    GradientColorKey from = m_ColorKeys[i - 1];
                    GradientColorKey to = m_ColorKeys[i];
                    float span = to.time - from.time;
                    float t = span > 0f ? (time - from.time) / span : 1f;
                    return Color.LerpUnclamped(from.color, to.color, t);
                }
            }
            return m_ColorKeys[count - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            int count = m_AlphaKeys.Length;
            if (count == 0)
            {
                return 1f;
            }
            if (time <= m_AlphaKeys[0].time)
            {
                return m_AlphaKeys[0].alpha;
            }
            for (int i = 1; i < count; i++)
            {
                if (time <= m_AlphaKeys[i].time)
                {
                    GradientAlphaKey from = m_AlphaKeys[i - 1];
                    GradientAlphaKey to = m_AlphaKeys[i];
                    float span = to.time - from.time;
                    float t = span > 0f ? (time - from.time) / span : 1f;
                    return from.alpha + (to.alpha - from.alpha) * t;
                }
            }
            return m_AlphaKeys[count - 1].alpha;
        }
    }
}
