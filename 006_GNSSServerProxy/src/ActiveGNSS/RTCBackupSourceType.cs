using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTC backup source enum
    /// </summary>
    public enum RTCBackupSourceType
    {
        /// <summary>
        /// None is 0 and is the default value.
        /// </summary>
        RTCBackupSourceType_None,
        RTCBackupSourceType_SBAS
    }
}
