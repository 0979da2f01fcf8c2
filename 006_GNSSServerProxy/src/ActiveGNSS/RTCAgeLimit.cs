using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing rtc age limit enum
    /// </summary>
    public enum RTCAgeLimit
    {
        /// <summary>
        /// Values are indexes from 0, not seconds, so 1_Minute is 3.
        /// </summary>
        RTCAgeLimit_15_Seconds,
        RTCAgeLimit_20_Seconds,
        RTCAgeLimit_25_Seconds,
        RTCAgeLimit_1_Minute,
        RTCAgeLimit_2_Minutes,
        RTCAgeLimit_4_Minutes
    }
}
