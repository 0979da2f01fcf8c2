namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A polyline; valid with two vertices or more.
    /// </summary>
    public class LineGeometry : MultiCoordinateGeometry
    {
        public override GeometryType GeometryType { get { return GeometryType.Line; } }

        public override bool IsValid { get { return Coordinates.Count >= 2; } }
    }
}
