// Stand-in for TextMesh Pro (TMPro): TMP_Text, the base of the TextMesh Pro texts (a UI Graphic).
// Nothing is drawn; the text and its settings are kept as set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;
        [SerializeField]
        protected float m_characterSpacing;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float characterSpacing
        {
            get { return m_characterSpacing; }
            set { m_characterSpacing = value; }
        }
    }
}
