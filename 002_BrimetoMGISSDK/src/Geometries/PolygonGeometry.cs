namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A polygon, its ring closed implicitly from the last vertex back to the first; valid with
    /// three vertices or more.
    /// </summary>
    public class PolygonGeometry : MultiCoordinateGeometry
    {
        public override GeometryType GeometryType { get { return GeometryType.Polygon; } }

        public override bool IsValid { get { return Coordinates.Count >= 3; } }

        /// <summary>
        /// Gets whether a point lies inside the ring (even-odd rule: each edge crossed by a ray
        /// from the point towards +X flips the answer).
        /// </summary>
        public bool IsPointInside(Coordinate point)
        {
            bool inside = false;
            int count = Coordinates.Count;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Coordinate a = Coordinates[i], b = Coordinates[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
