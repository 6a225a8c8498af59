// Stand-in for the Shapes vector drawing library (Shapes): Disc, the component that draws a disc
// or ring. Nothing is drawn; its colour, radius and end angle read back as set, with the library's
// defaults (white, radius 1, a full turn).
using UnityEngine;

namespace Shapes
{
    public class Disc : MonoBehaviour
    {
        private Color m_color = Color.white;
        private float m_radius = 1f;
        private float m_angRadiansEnd = Mathf.PI * 2f;

        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public float Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public float AngRadiansEnd
        {
            get { return m_angRadiansEnd; }
            set { m_angRadiansEnd = value; }
        }
    }
}
