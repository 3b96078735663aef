using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;

namespace EvroLor.Utils
{
    public static class ColorUtil
    {
        /// <summary>
        /// The bytes alpha, red, green, blue of a colour written "#RRGGBB" or "#AARRGGBB" (alpha
        /// 255 when it is left out), in the order Color.FromArgb takes them.
        /// </summary>
        public static List<byte> ConvertStringToARGB(string color)
        {
            string hex = color.TrimStart('#');
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            List<byte> argb = new List<byte>();
            for (int i = 0; i < 8; i += 2)
            {
                argb.Add(byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber));
            }
            return argb;
        }

        /// <summary>
        /// A colour stored as an ARGB int (0xAARRGGBB).
        /// </summary>
        internal static Color ArgbToColor(int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
