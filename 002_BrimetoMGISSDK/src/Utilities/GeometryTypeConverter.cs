using System;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Utilities.Properties;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts GeometryTypes to a text-representation
    /// </summary>
    /// <remarks>
    /// Takes care of localizing the return text
    /// </remarks>
    public static class GeometryTypeConverter
    {
        /// <summary>
        /// Creates a text description out of a GeometryType
        /// </summary>
        /// <param name="geometryType">Localized text presentation of a GeometryType</param>
        /// <returns>String to text-present the GeometryType</returns>
        public static String ToString(GeometryType geometryType)
        {
            // Unknown is returned for any geometry type not listed below. This switch therefore
            // never throws for a new enum value.
            string result = Resources.Unknown;
            switch (geometryType)
            {
                case GeometryType.Point:
                    result = Resources.Point;
                    break;

                case GeometryType.Line:
                    result = Resources.Line;
                    break;

                case GeometryType.MultiPoint:
                    result = Resources.MultiPoint;
                    break;

                case GeometryType.Polygon:
                    result = Resources.Polygon;
                    break;

                case GeometryType.Null:
                    result = Resources.Null;
                    break;
            }

            return result;
        }
    }
}
