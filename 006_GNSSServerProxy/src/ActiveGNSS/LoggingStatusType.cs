using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing logging status enum
    /// </summary>
    public enum LoggingStatusType
    {
        /// <summary>
        /// Started is 0 and is the default value.
        /// </summary>
        LoggingStatusType_Started,
        LoggingStatusType_Stopped,
        LoggingStatusType_FileWriteError,
        /// <summary>
        /// Recording is logging that has started.
        /// </summary>
        LoggingStatusType_Recording = LoggingStatusType_Started
    }
}
