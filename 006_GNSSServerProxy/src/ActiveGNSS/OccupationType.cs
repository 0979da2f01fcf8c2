using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing occupation type enum
    /// </summary>
    public enum OccupationType
    {
        /// <summary>
        /// Unknown is 0, the default used by PositionVelocity.
        /// </summary>
        OccupationType_Unknown,
        OccupationType_Static,
        OccupationType_Kinematic
    }
}
