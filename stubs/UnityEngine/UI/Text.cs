// Stand-in for the Unity engine's UI system (UnityEngine.UI): Text, the built-in UI label. Nothing is
// drawn; the text is kept as set.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
