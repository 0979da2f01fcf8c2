using Brimeto.MGISSDK.CoordinateSystems;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// Makes the coordinate systems the field data names, such as the datum of real-time
    /// corrections.
    /// </summary>
    public class CoordinateSystemHandler
    {
        /// <summary>
        /// The latitude/longitude system (radians, meters, ellipsoid heights) on the named datum;
        /// null when the datum is unknown.
        /// </summary>
        public CoordinateSystem LoadCoordinateSystem(string datumName)
        {
            using (var manager = new CoordinateSystemManager())
                return manager.GetCoordinateSystem(CoordinateSystem.CreateID(false, datumName), null, null, null, datumName, null, false,
                    AngleUnits.Radians, DistanceUnits.Meters, DistanceUnits.Meters);
        }
    }
}
