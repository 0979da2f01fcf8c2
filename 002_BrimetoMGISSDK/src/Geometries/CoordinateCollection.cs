using System.Collections.Generic;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// The ordered vertices of a geometry.
    /// </summary>
    public class CoordinateCollection : List<Coordinate>
    {
        public CoordinateCollection() { }

        public CoordinateCollection(IEnumerable<Coordinate> coordinates) : base(coordinates) { }
    }
}
