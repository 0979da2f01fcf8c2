using System;
using System.Linq;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing correction type enum.
    /// Describes the type of correction that the position corrections came from.
    /// </summary>
    public enum CorrectionSourceType
    {
        /// <summary>
        /// Unknown is pinned to 0, so the default value reads as unknown; the others follow as 1, 2
        /// and 3.
        /// </summary>
        CorrectionSourceType_Unknown = 0,
        CorrectionSourceType_SingleBase,
        CorrectionSourceType_LocalAreaNetwork,
        CorrectionSourceType_WideAreaNetwork
    }
}
