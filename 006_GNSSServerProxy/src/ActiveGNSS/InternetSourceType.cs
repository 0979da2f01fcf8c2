using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing internet source type enum
    /// </summary>
    public enum InternetSourceType
    {
        /// <summary>
        /// Implicit values 0 to 2; keep the order.
        /// </summary>
        InternetSourceType_Direct,
        InternetSourceType_NTRIP,
        InternetSourceType_RTX
    }
}
