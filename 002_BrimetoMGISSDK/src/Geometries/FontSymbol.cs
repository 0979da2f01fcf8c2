/*
 * Describes text drawn as a symbol: a font, the text and its color. SymbolType always reports
 * Font, so callers holding a Symbol can tell the kinds apart.
 */
using System.Drawing;

namespace Brimeto.MGISSDK.Geometries
{
    public class FontSymbol : Symbol
    {
        public FontSymbol(Font font, string text, Color foreColor)
        {
            Font = font;
            Text = text;
            ForeColor = foreColor;
        }

        public override SymbolType SymbolType { get { return SymbolType.Font; } }
        public Font Font { get; set; }
        public string Text { get; set; }
        public Color ForeColor { get; set; }
    }
}
