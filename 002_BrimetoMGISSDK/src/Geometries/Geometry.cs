using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A feature's shape: a point, line or polygon built from coordinates.
    /// </summary>
    public abstract class Geometry
    {
        /// <summary>
        /// Makes an empty geometry of the given type.
        /// </summary>
        public static Geometry Create(GeometryType geometryType)
        {
            switch (geometryType)
            {
                case GeometryType.Point: return new PointGeometry(Coordinate.Null);
                case GeometryType.Line: return new LineGeometry();
                case GeometryType.Polygon: return new PolygonGeometry();
                default: throw new ArgumentException("No geometry of type " + geometryType);
            }
        }

        public abstract GeometryType GeometryType { get; }

        public abstract List<Coordinate> GetCoordinates();

        public abstract void SetCoordinates(List<Coordinate> coordinates);

        /// <summary>
        /// Gets whether the geometry has enough coordinates for its type.
        /// </summary>
        public abstract bool IsValid { get; }

        public WorldRectangle BoundingBox
        {
            get
            {
                var box = new WorldRectangle();
                foreach (Coordinate coordinate in GetCoordinates())
                    box.AddPoint(coordinate);
                return box;
            }
        }

        /// <summary>
        /// Gets whether the geometry's bounding box touches the rectangle.
        /// </summary>
        public bool IntersectsWith(WorldRectangle rectangle)
        {
            return BoundingBox.IntersectsWith(rectangle);
        }
    }
}
