// Stand-in for the Unity engine (UnityEngine): RectTransformUtility. No canvas is pixel-perfect here,
// so a rect is returned as the RectTransform holds it, as the engine does for such canvases.
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        private RectTransformUtility()
        {
        }

        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            return rectTransform.rect;
        }
    }
}
