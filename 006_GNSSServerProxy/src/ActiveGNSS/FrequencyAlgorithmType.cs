using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing frequency algorithm enum
    /// </summary>
    public enum FrequencyAlgorithmType
    {
        /// <summary>
        /// NotApplicable is 0, the default used by PositionVelocity.
        /// </summary>
        FrequencyAlgorithmType_NotApplicable,
        FrequencyAlgorithmType_WideLane,
        FrequencyAlgorithmType_NarrowLane,
        FrequencyAlgorithmType_IonoFree
    }
}
