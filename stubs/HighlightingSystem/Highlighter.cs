// Stand-in for the Highlighting System (HighlightingSystem): Highlighter, the component that draws
// an outline around its object. Nothing is drawn; On(color) holds the colour and the frame of the
// one-frame highlight it asks for.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        private Color m_onceColor = Color.white;
        private int m_onceFrame = -1;

        public void On(Color color)
        {
            m_onceColor = color;
            m_onceFrame = Time.frameCount;
        }
    }
}
