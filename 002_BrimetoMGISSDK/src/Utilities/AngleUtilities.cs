using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Angle arithmetic on radians.
    /// </summary>
    public static class AngleUtilities
    {
        /// <summary>
        /// The mean radius of the earth in meters, used for approximate distances.
        /// </summary>
        public const double EarthRadius = 6371008.8;

        /// <summary>
        /// Brings an angle into the range [0, 2π).
        /// </summary>
        public static double NormalizeAngle(double angle)
        {
            double result = angle % (2 * Math.PI);
            if (result < 0)
                result += 2 * Math.PI;
            return result;
        }

        /// <summary>
        /// Brings a longitude into the range [-π, π).
        /// </summary>
        public static double NormalizeLongitude(double longitude)
        {
            return NormalizeAngle(longitude + Math.PI) - Math.PI;
        }

        /// <summary>
        /// Brings a latitude into the range [-π/2, π/2]; a latitude past a pole folds back from it.
        /// </summary>
        public static double NormalizeLatitude(double latitude)
        {
            double result = NormalizeLongitude(latitude);
            if (result > Math.PI / 2)
                result = Math.PI - result;
            else if (result < -Math.PI / 2)
                result = -Math.PI - result;
            return result;
        }

        /// <summary>
        /// The great-circle distance in meters between two points given in radians (haversine).
        /// </summary>
        public static double ApproximateDistanceBetween(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double sinHalfLat = Math.Sin((latitude2 - latitude1) / 2);
            double sinHalfLon = Math.Sin((longitude2 - longitude1) / 2);
            double a = sinHalfLat * sinHalfLat + Math.Cos(latitude1) * Math.Cos(latitude2) * sinHalfLon * sinHalfLon;
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
