/*
 * A one-coordinate geometry in which Coordinate.Null means no point. Such a point is invalid and
 * yields an empty coordinate list, so it adds nothing to a bounding box.
 */
using System.Collections.Generic;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A single point.
    /// </summary>
    public class PointGeometry : Geometry
    {
        public PointGeometry(Coordinate coordinate)
        {
            Coordinate = coordinate;
        }

        public Coordinate Coordinate { get; set; }

        public override GeometryType GeometryType { get { return GeometryType.Point; } }

        public override bool IsValid { get { return Coordinate != Coordinate.Null; } }

        public override List<Coordinate> GetCoordinates()
        {
            var list = new List<Coordinate>();
            if (Coordinate != Coordinate.Null)
                list.Add(Coordinate);
            return list;
        }

        public override void SetCoordinates(List<Coordinate> coordinates)
        {
            // Takes the last coordinate given, so setting [A, B, C] leaves the point at C; an
            // empty list clears it to Coordinate.Null.
            Coordinate = coordinates.Count > 0 ? coordinates[coordinates.Count - 1] : Coordinate.Null;
        }
    }
}
