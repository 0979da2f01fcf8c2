/*
 * Exposes the SDK's fixed palette; each property builds a new opaque Color from its RGB values on
 * every read, nothing cached.
 */
using System.Drawing;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The SDK's palette.
    /// </summary>
    public static class TColor
    {
        public static Color DarkBlue { get { return Color.FromArgb(0, 47, 108); } }
        public static Color MediumBlue2 { get { return Color.FromArgb(0, 99, 163); } }
        public static Color DarkGray2 { get { return Color.FromArgb(77, 77, 79); } }
        public static Color MediumGray2 { get { return Color.FromArgb(158, 160, 163); } }
    }
}
