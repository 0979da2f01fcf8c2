/*
 * Gives lines and polygons one ordered vertex list and maps the base class's list get and set onto
 * it.
 */
using System.Collections.Generic;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A geometry made of an ordered list of vertices.
    /// </summary>
    public abstract class MultiCoordinateGeometry : Geometry
    {
        protected MultiCoordinateGeometry()
        {
            Coordinates = new CoordinateCollection();
        }

        public CoordinateCollection Coordinates { get; private set; }

        public override List<Coordinate> GetCoordinates()
        {
            // A fresh List, so adding to or removing from the result leaves Coordinates unchanged.
            return new List<Coordinate>(Coordinates);
        }

        public override void SetCoordinates(List<Coordinate> coordinates)
        {
            // Swaps in a new collection object, so a reference to the old Coordinates no longer
            // reflects the geometry.
            Coordinates = new CoordinateCollection(coordinates);
        }
    }
}
