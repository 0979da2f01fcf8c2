using System.Drawing;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public static class SymbolHelper
	{
		/// <summary>
		/// The colour a form's symbol is drawn in: a polygon's outline, as its fill is a faded copy.
		/// </summary>
		public static Color GetSymbolColor(Symbol symbol)
		{
			if (symbol is MarkerSymbol)
				return ((MarkerSymbol)symbol).Color;
			if (symbol is LineSymbol)
				return ((LineSymbol)symbol).LineColor;
			if (symbol is PolygonSymbol)
				return ((PolygonSymbol)symbol).OutlineColor;
			return Color.Empty;
		}
	}
}
