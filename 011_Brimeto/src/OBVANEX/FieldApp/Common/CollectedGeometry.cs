using Brimeto.MGISSDK.Geometries;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// What a geometry capture has collected so far, as the map shows it: the line through the
	/// captured coordinates (null while fewer than two) and the last single position as a point
	/// (draggable when it was digitized on the map).
	/// </summary>
	public class CollectedGeometry
	{
		public LineGeometry Line { get; set; }

		public PointGeometry Point { get; set; }

		public bool PointIsDraggable { get; set; }

		public void Clear()
		{
			Line = null;
			Point = null;
			PointIsDraggable = false;
		}
	}
}
