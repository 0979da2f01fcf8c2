/*
 * Describes how lines are drawn, by color and an integer width. SymbolType reports Line for
 * callers that switch on the symbol kind.
 */
using System.Drawing;

namespace Brimeto.MGISSDK.Geometries
{
    public class LineSymbol : Symbol
    {
        public LineSymbol(Color lineColor, int lineWidth)
        {
            LineColor = lineColor;
            LineWidth = lineWidth;
        }

        public override SymbolType SymbolType { get { return SymbolType.Line; } }
        public Color LineColor { get; set; }
        public int LineWidth { get; set; }
    }
}
