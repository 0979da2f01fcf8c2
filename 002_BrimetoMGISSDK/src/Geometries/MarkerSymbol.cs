/*
 * Describes a point marker by its marker type, an integer size and a color. SymbolType reports
 * Marker, so code holding a Symbol can pick the matching drawing.
 */
using System.Drawing;

namespace Brimeto.MGISSDK.Geometries
{
    public class MarkerSymbol : Symbol
    {
        public MarkerSymbol(MarkerType markerType, int size, Color color)
        {
            MarkerType = markerType;
            Size = size;
            Color = color;
        }

        public override SymbolType SymbolType { get { return SymbolType.Marker; } }
        public MarkerType MarkerType { get; set; }
        public int Size { get; set; }
        public Color Color { get; set; }
    }
}
