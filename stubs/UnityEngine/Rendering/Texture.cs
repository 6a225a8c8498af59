// Stand-in for the Unity engine (UnityEngine): Texture and Texture2D. A Texture2D holds its pixels
// (one colour for all of them until a pixel differs, so large textures cost little); ReadPixels copies
// from the active render texture, and EncodeToPNG writes a real PNG file's bytes.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
        RGBAFloat = 20
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        private TextureWrapMode m_wrapMode;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }

        public TextureWrapMode wrapMode
        {
            get { return m_wrapMode; }
            set { m_wrapMode = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private int m_width;
        private int m_height;
        private TextureFormat m_format;
        private Color m_fill = Color.clear;
        private Color[] m_pixels;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored, unlike Unity, where true gives the texture mip levels;
        /// textureFormat is only reported back by format, as pixels are always kept as Color.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width;
            m_height = height;
            m_format = textureFormat;
        }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        public TextureFormat format
        {
            get { return m_format; }
        }

        private void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height)
            {
                return;
            }
            if (m_pixels == null)
            {
                m_pixels = new Color[m_width * m_height];
                for (int i = 0; i < m_pixels.Length; i++)
                {
                    m_pixels[i] = m_fill;
                }
            }
            m_pixels[y * m_width + x] = color;
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_width * m_height];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = m_pixels == null ? m_fill : m_pixels[i];
            }
            return result;
        }

        /// <summary>
        /// Empty here, whereas Unity's Apply uploads the changed pixels to the GPU; nothing here is
        /// drawn.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies a region of the active render texture (or of the screen, which shows nothing: black) into this texture at destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            // The render texture is read as one colour, so every copied pixel gets the same value;
            // Unity copies each pixel of the region.
            Color color = active != null ? active.m_contents : Color.black;
            int sourceWidth = Mathf.RoundToInt(source.width);
            int sourceHeight = Mathf.RoundToInt(source.height);
            if (destX <= 0 && destY <= 0 && destX + sourceWidth >= m_width && destY + sourceHeight >= m_height)
            {
                m_fill = color;
                m_pixels = null;
                return;
            }
            for (int y = 0; y < sourceHeight; y++)
            {
                for (int x = 0; x < sourceWidth; x++)
                {
                    SetPixel(destX + x, destY + y, color);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            return PngEncoder.Encode(m_width, m_height, (x, y) => m_pixels == null ? m_fill : m_pixels[y * m_width + x]);
        }
    }
}
