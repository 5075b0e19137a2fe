using System.Globalization;
using UnityEngine;

namespace Sydenor.Utils
{
    public static class ColorUtils
    {
        /// <summary>
        /// The colour of a "#RRGGBB"; white for anything else.
        /// </summary>
        public static Color FromHex(string hex) =>
            uint.TryParse(hex?.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb)
                ? new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f)
                : Color.white;

        /// <summary>
        /// The "#RRGGBB" of the colour, as FromHex reads it.
        /// </summary>
        public static string ToHex(Color color) =>
            $"#{(int)Mathf.Round(color.r * 255):X2}{(int)Mathf.Round(color.g * 255):X2}{(int)Mathf.Round(color.b * 255):X2}";

        /// <summary>
        /// Index of the colour nearest to <paramref name="color"/> (RGB distance); -1 for no colours.
        /// </summary>
        public static int IndexOfClosest(Color[] colors, Color color)
        {
            int best = -1;
            float bestDistance = float.MaxValue;
            for (int i = 0; i < (colors?.Length ?? 0); i++)
            {
                float dr = colors[i].r - color.r, dg = colors[i].g - color.g, db = colors[i].b - color.b;
                float distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }
    }
}
