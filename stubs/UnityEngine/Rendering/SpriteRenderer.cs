// Stand-in for the Unity engine (UnityEngine): Sprite and SpriteRenderer. A sprite is a named part of a
// texture; a sprite renderer holds the sprite and colour that the game sets.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_texture;
        private Rect m_rect;
        private Vector2 m_pivot;

        private Sprite()
        {
        }

        /// <summary>Makes a sprite from a part of a texture; the pivot is relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_texture = texture, m_rect = rect, m_pivot = pivot };
        }

        public Texture2D texture
        {
            get { return m_texture; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_sprite;
        private Color m_color = Color.white;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }
    }
}
