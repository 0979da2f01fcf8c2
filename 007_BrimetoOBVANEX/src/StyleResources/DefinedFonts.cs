/*
 * Builds three DefinedFont presets that share one face name and exposes them as H1 to H3.
 */
using System.Drawing;

namespace Brimeto.OBVANEX.StyleResources
{
    public static class DefinedFonts
    {
        private static readonly DefinedFont Default = new DefinedFont()
        {
            Weight = DefinedFont.FontWeight.Normal,
            Size = 400,
            Name = "HelveticaNeue-Light"
        };

        private static readonly DefinedFont Standard = new DefinedFont()
        {
            Weight = DefinedFont.FontWeight.SemiBold,
            Size = 600,
            Name = "HelveticaNeue-Light"
        };

        private static readonly DefinedFont Large = new DefinedFont()
        {
            Weight = DefinedFont.FontWeight.Light,
            Size = 300,
            Name = "HelveticaNeue-Light"
        };


        /// <summary>
        /// H1 to H3 are public fields that start out pointing at the preset objects. Setting a
        /// property through H1 therefore also changes Default and every style holding that object.
        /// </summary>
        public static DefinedFont H1 = Default;
        public static DefinedFont H2 = Standard;
        public static DefinedFont H3 = Large;
    }


}
