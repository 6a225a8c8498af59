// Stand-in for the Unity engine's UI system (UnityEngine.UI): RawImage, a Graphic that shows a
// texture. Nothing is drawn; the texture is kept as set.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
