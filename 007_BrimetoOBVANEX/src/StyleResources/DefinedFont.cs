/*
 * A plain record of a font's weight, size and face name, with no behaviour.
 */
namespace Brimeto.OBVANEX.StyleResources
{
    public class DefinedFont
    {
        public enum FontWeight
        {
            Normal, SemiBold, Light
        }

        public FontWeight Weight { get; set; }
        public int Size { get; set; }
        public string Name { get; set; }
    }
}
