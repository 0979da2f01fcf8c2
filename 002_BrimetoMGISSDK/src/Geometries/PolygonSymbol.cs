/*
 * Describes how polygons are drawn: a fill color plus an outline color and integer width.
 * SymbolType reports Polygon to tell it from other symbols.
 */
using System.Drawing;

namespace Brimeto.MGISSDK.Geometries
{
    public class PolygonSymbol : Symbol
    {
        public PolygonSymbol(Color fillColor, Color outlineColor, int outlineWidth)
        {
            FillColor = fillColor;
            OutlineColor = outlineColor;
            OutlineWidth = outlineWidth;
        }

        public override SymbolType SymbolType { get { return SymbolType.Polygon; } }
        public Color FillColor { get; set; }
        public Color OutlineColor { get; set; }
        public int OutlineWidth { get; set; }
    }
}
