// Stand-in for the Unity engine (UnityEngine): Input. It holds the key, button and mouse state that
// the start sets from its commands; a key pressed before a frame reads as down during that frame. The
// axes follow the engine's default input settings: Horizontal and Vertical from WASD and the arrows
// (sensitivity 3, gravity 3, snap), Mouse X and Y from the mouse's movement (sensitivity 0.1).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Key presses go into a held set and, when the state changes, into a down or up set that
    /// EndFrame empties at the end of each frame. BeginFrame turns the mouse position and summed
    /// scroll into per-frame values and moves the two key axes toward their target. For example, at
    /// 0.02 s per frame, holding D raises Horizontal by 0.06 each frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static Vector3 s_mousePosition;
        private static Vector3 s_lastMousePosition;
        private static Vector3 s_mouseDelta;
        private static Vector2 s_scroll;
        private static Vector2 s_frameScroll;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return s_frameScroll; }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                case "Vertical":
                    float value;
                    s_axes.TryGetValue(axisName, out value);
                    return value;
                case "Mouse X":
                    return s_mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return s_mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return s_frameScroll.y * 0.1f;
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        /// <summary>Presses or releases a key or mouse button (KeyCode.Mouse0..6) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key))
            {
                s_down.Add(key);
            }
            else if (!down && s_held.Remove(key))
            {
                s_up.Add(key);
            }
        }

        public static void SetMousePosition(Vector2 position)
        {
            s_mousePosition = new Vector3(position.x, position.y, 0f);
        }

        public static void AddScroll(Vector2 delta)
        {
            s_scroll += delta;
        }

        internal static void BeginFrame()
        {
            s_mouseDelta = s_mousePosition - s_lastMousePosition;
            s_lastMousePosition = s_mousePosition;
            s_frameScroll = s_scroll;
            s_scroll = Vector2.zero;
            // Only keys drive these axes here, while Unity's default settings also feed Horizontal
            // and Vertical from a joystick.
            UpdateAxis("Horizontal", KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
            UpdateAxis("Vertical", KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
        }

        private static void UpdateAxis(string name, KeyCode positive, KeyCode altPositive, KeyCode negative, KeyCode altNegative)
        {
            const float sensitivity = 3f;
            const float gravity = 3f;
            float target = 0f;
            if (GetKey(positive) || GetKey(altPositive))
            {
                target += 1f;
            }
            if (GetKey(negative) || GetKey(altNegative))
            {
                target -= 1f;
            }
            float value;
            s_axes.TryGetValue(name, out value);
            float step = Time.unscaledDeltaTime;
            if (target != 0f)
            {
                if (Mathf.Sign(target) != Mathf.Sign(value) && value != 0f)
                {
                    value = 0f;
                }
                value = Mathf.MoveTowards(value, target, sensitivity * step);
            }
            else
            {
                value = Mathf.MoveTowards(value, 0f, gravity * step);
            }
            s_axes[name] = value;
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }

        internal static void ResetState()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_axes.Clear();
            s_mousePosition = Vector3.zero;
            s_lastMousePosition = Vector3.zero;
            s_mouseDelta = Vector3.zero;
            s_scroll = Vector2.zero;
            s_frameScroll = Vector2.zero;
        }
    }
}
