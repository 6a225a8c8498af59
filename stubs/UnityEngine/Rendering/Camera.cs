// Stand-in for the Unity engine (UnityEngine): Camera. Nothing is drawn: the camera holds what the game
// sets, Render clears its target texture to the background colour, and WorldToScreenPoint projects
// for real from the camera's transform and field of view onto its target (the target texture, else
// a screen of Screen.width x Screen.height).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2
    }

    public sealed class Camera : Behaviour
    {
        private float m_fieldOfView = 60f;
        private float m_farClipPlane = 1000f;
        private float m_orthographicSize = 5f;
        private bool m_orthographic;
        private int m_cullingMask = -1;
        private CameraClearFlags m_clearFlags = CameraClearFlags.Skybox;
        private Color m_backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        private RenderTexture m_targetTexture;
        private Shader m_replacementShader;
        private string m_replacementTag = "";

        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        public float farClipPlane
        {
            get { return m_farClipPlane; }
            set { m_farClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public int cullingMask
        {
            get { return m_cullingMask; }
            set { m_cullingMask = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_clearFlags; }
            set { m_clearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        private int PixelWidth
        {
            get { return m_targetTexture != null ? m_targetTexture.width : Screen.width; }
        }

        private int PixelHeight
        {
            get { return m_targetTexture != null ? m_targetTexture.height : Screen.height; }
        }

        /// <summary>Renders nothing: the target texture is left cleared to the background colour.</summary>
        public void Render()
        {
            if (m_targetTexture != null)
            {
                m_targetTexture.m_contents = m_backgroundColor;
            }
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
            Render();
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            m_replacementShader = shader;
            m_replacementTag = replacementTag;
        }

        /// <summary>Pixel coordinates on the target (0, 0 at the bottom left) and, as z, the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = PixelHeight > 0 ? (float)PixelWidth / PixelHeight : 1f;
            float ndcX = local.x / (local.z * halfHeight * aspect);
            float ndcY = local.y / (local.z * halfHeight);
            return new Vector3((ndcX + 1f) * 0.5f * PixelWidth, (ndcY + 1f) * 0.5f * PixelHeight, local.z);
        }
    }
}
