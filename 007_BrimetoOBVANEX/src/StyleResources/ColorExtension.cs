/*
 * Extension methods that format a System.Drawing.Color as uppercase hex, two digits per channel.
 */
using System.Drawing;

namespace Brimeto.OBVANEX.StyleResources
{
    public static class ColorExtension
    {
        /// <summary>
        /// Example: col_brimeto_blue (0, 67, 123) gives "00437B". Alpha is dropped.
        /// </summary>
        public static string RGBHexString(this System.Drawing.Color color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Alpha comes first, so opaque col_brimeto_blue gives "FF00437B".
        /// </summary>
        public static string ARGBHexString(this System.Drawing.Color color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
