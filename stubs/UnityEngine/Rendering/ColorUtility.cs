// Stand-in for the Unity engine (UnityEngine): ColorUtility, colours to and from HTML colour strings.
namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        /// <summary>Reads #RGB, #RRGGBB, #RGBA, #RRGGBBAA (the # is optional) or a colour name, as the engine does.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            string text = htmlString.Trim();
            if (!text.StartsWith("#"))
            {
                return TryNamedColor(text.ToLowerInvariant(), out color);
            }
            string hex = text.Substring(1);
            foreach (char ch in hex)
            {
                if (!System.Uri.IsHexDigit(ch))
                {
                    return false;
                }
            }
            if (hex.Length == 3 || hex.Length == 4)
            {
                string expanded = "";
                foreach (char ch in hex)
                {
                    expanded += new string(ch, 2);
                }
                hex = expanded;
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            byte r = System.Convert.ToByte(hex.Substring(0, 2), 16);
            byte g = System.Convert.ToByte(hex.Substring(2, 2), 16);
            byte b = System.Convert.ToByte(hex.Substring(4, 2), 16);
            byte a = hex.Length == 8 ? System.Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
            color = new Color32(r, g, b, a);
            return true;
        }

        private static bool TryNamedColor(string name, out Color color)
        {
            switch (name)
            {
                case "red": color = new Color32(255, 0, 0, 255); return true;
                case "cyan": color = new Color32(0, 255, 255, 255); return true;
                case "blue": color = new Color32(0, 0, 255, 255); return true;
                case "darkblue": color = new Color32(0, 0, 160, 255); return true;
                case "lightblue": color = new Color32(173, 216, 230, 255); return true;
                case "purple": color = new Color32(128, 0, 128, 255); return true;
                case "yellow": color = new Color32(255, 255, 0, 255); return true;
                case "lime": color = new Color32(0, 255, 0, 255); return true;
                case "fuchsia": color = new Color32(255, 0, 255, 255); return true;
                case "magenta": color = new Color32(255, 0, 255, 255); return true;
                case "white": color = new Color32(255, 255, 255, 255); return true;
                case "silver": color = new Color32(192, 192, 192, 255); return true;
                case "grey": color = new Color32(128, 128, 128, 255); return true;
                case "gray": color = new Color32(128, 128, 128, 255); return true;
                case "black": color = new Color32(0, 0, 0, 255); return true;
                case "orange": color = new Color32(255, 165, 0, 255); return true;
                case "brown": color = new Color32(165, 42, 42, 255); return true;
                case "maroon": color = new Color32(128, 0, 0, 255); return true;
                case "green": color = new Color32(0, 128, 0, 255); return true;
                case "olive": color = new Color32(128, 128, 0, 255); return true;
                case "navy": color = new Color32(0, 0, 128, 255); return true;
                case "teal": color = new Color32(0, 128, 128, 255); return true;
                case "aqua": color = new Color32(0, 255, 255, 255); return true;
                default: color = new Color(0f, 0f, 0f, 1f); return false;
            }
        }
    }
}
