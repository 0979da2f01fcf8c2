using System;
using System.Collections.Generic;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// Distances, lengths, areas and bearings on a spherical earth, for coordinates whose X is
    /// longitude and Y latitude in radians.
    /// </summary>
    public static class DistanceAreaCalculator
    {
        public static double ApproximateDistanceBetween(Coordinate from, Coordinate to)
        {
            return AngleUtilities.ApproximateDistanceBetween(from.Y, from.X, to.Y, to.X);
        }

        /// <summary>
        /// The length of a line, or the perimeter of a polygon (closing edge included), in meters.
        /// </summary>
        public static double ApproximateGeometryLength(Geometry geometry)
        {
            List<Coordinate> coordinates = geometry.GetCoordinates();
            double length = 0;
            for (int i = 1; i < coordinates.Count; i++)
                length += ApproximateDistanceBetween(coordinates[i - 1], coordinates[i]);
            if (geometry.GeometryType == GeometryType.Polygon && coordinates.Count > 2)
                length += ApproximateDistanceBetween(coordinates[coordinates.Count - 1], coordinates[0]);
            return length;
        }

        /// <summary>
        /// The area of a polygon in square meters, summed edge by edge on the sphere.
        /// </summary>
        public static double ApproximatePolygonArea(PolygonGeometry polygon)
        {
            List<Coordinate> coordinates = polygon.GetCoordinates();
            if (coordinates.Count < 3)
                return 0;
            double sum = 0;
            for (int i = 0; i < coordinates.Count; i++)
            {
                Coordinate a = coordinates[i], b = coordinates[(i + 1) % coordinates.Count];
                sum += AngleUtilities.NormalizeLongitude(b.X - a.X) * (2 + Math.Sin(a.Y) + Math.Sin(b.Y));
            }
            return Math.Abs(sum * AngleUtilities.EarthRadius * AngleUtilities.EarthRadius / 2);
        }

        /// <summary>
        /// The initial great-circle bearing in radians [0, 2π) from the first point to the second.
        /// </summary>
        public static double SphericalApproximateBearingBetween(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLon = longitude2 - longitude1;
            double y = Math.Sin(dLon) * Math.Cos(latitude2);
            double x = Math.Cos(latitude1) * Math.Sin(latitude2) - Math.Sin(latitude1) * Math.Cos(latitude2) * Math.Cos(dLon);
            return AngleUtilities.NormalizeAngle(Math.Atan2(y, x));
        }
    }
}
