// Stand-in for the Unity engine (UnityEngine): Graphics, RenderSettings, Gizmos, Display and
// ScreenCapture. Nothing is drawn or shown: Blit copies a render texture's content, the render
// settings hold what is set, gizmo calls draw nothing, there is one display, and a screenshot is a
// blank (black) PNG file of the screen's size times the super-size factor.
using System.IO;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture sourceTexture = source as RenderTexture;
            if (sourceTexture != null && dest != null)
            {
                dest.m_contents = sourceTexture.m_contents;
            }
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }
    }

    public static class RenderSettings
    {
        private static bool s_fog;
        private static Color s_ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        private static Color s_ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        private static Color s_ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);

        public static bool fog
        {
            get { return s_fog; }
            set { s_fog = value; }
        }

        public static Color ambientSkyColor
        {
            get { return s_ambientSkyColor; }
            set { s_ambientSkyColor = value; }
        }

        public static Color ambientEquatorColor
        {
            get { return s_ambientEquatorColor; }
            set { s_ambientEquatorColor = value; }
        }

        public static Color ambientGroundColor
        {
            get { return s_ambientGroundColor; }
            set { s_ambientGroundColor = value; }
        }
    }

    public static class Gizmos
    {
        private static Color s_color = Color.white;

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class Display
    {
        private static readonly Display[] s_displays = { new Display() };

        private Display()
        {
        }

        public static Display[] displays
        {
            get { return s_displays; }
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank (opaque black) PNG of Screen.width x Screen.height times superSize; the screen shows nothing here.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int scale = superSize > 1 ? superSize : 1;
            Color32 black = new Color32(0, 0, 0, 255);
            byte[] png = PngEncoder.Encode(Screen.width * scale, Screen.height * scale, (x, y) => black);
            string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(filename, png);
        }
    }
}
