// Stand-in for UnityEngine.ColorUtility (Unity engine): colours to and from HTML hex strings.
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>The colour as "RRGGBB" in upper-case hex, without '#' and without alpha.</summary>
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        /// <summary>
        /// Reads "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA" (alpha is 1 when not given). On failure returns
        /// false and color is left as all zeros.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }

            string hex = htmlString.Substring(1);
            int digitsPerChannel;
            if (hex.Length == 3 || hex.Length == 4)
            {
                digitsPerChannel = 1;
            }
            else if (hex.Length == 6 || hex.Length == 8)
            {
                digitsPerChannel = 2;
            }
            else
            {
                return false;
            }

            int channels = hex.Length / digitsPerChannel;
            byte[] values = { 0, 0, 0, 255 };
            for (int i = 0; i < channels; i++)
            {
                string part = hex.Substring(i * digitsPerChannel, digitsPerChannel);
                if (!byte.TryParse(part, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte value))
                {
                    return false;
                }
                // A single digit stands for itself repeated: "F" is "FF".
                values[i] = digitsPerChannel == 1 ? (byte)(value * 17) : value;
            }

            color = new Color32(values[0], values[1], values[2], values[3]);
            return true;
        }
    }
}
