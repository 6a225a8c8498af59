// Stand-in for the Unity engine (UnityEngine): RenderTexture, a target that cameras render into. Nothing
// is drawn: a render leaves the camera's clear colour over the whole texture, Graphics.Blit copies
// it, and Texture2D.ReadPixels reads it back from the active render texture.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        ARGBFloat = 11
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_active;

        private int m_width;
        private int m_height;
        private int m_depth;
        private RenderTextureFormat m_format;
        private bool m_enableRandomWrite;
        internal Color m_contents = Color.clear;

        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width;
            m_height = height;
            m_depth = depth;
            m_format = format;
        }

        public static RenderTexture active
        {
            get { return s_active; }
            set { s_active = value; }
        }

        public override int width
        {
            get { return m_width; }
        }

        public override int height
        {
            get { return m_height; }
        }

        public int depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public RenderTextureFormat format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        public bool enableRandomWrite
        {
            get { return m_enableRandomWrite; }
            set { m_enableRandomWrite = value; }
        }

        /// <summary>
        /// Allocates nothing and always returns true, where Unity creates the texture on the GPU
        /// and can fail.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
            m_contents = Color.clear;
        }

        /// <summary>
        /// Builds a new texture on every call; Unity hands back a pooled one when a released
        /// temporary matches.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }
    }
}
