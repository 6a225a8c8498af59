// Stand-in for the Unity engine (UnityEngine): RectTransformUtility. No canvas is pixel-perfect here,
// so a rect is returned as the RectTransform holds it, as the engine does for such canvases; and no
// canvas lays out or turns its rects, so a rect lies on the screen at its position's x and y, as on
// an overlay canvas, whatever the camera.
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

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - new Vector2(rect.position.x, rect.position.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 localPoint;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out localPoint) && rect.rect.Contains(localPoint);
        }
    }
}
