using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing device serial port status
    /// </summary>
    public enum DeviceStatusType
    {
        /// <summary>
        /// Connected is 0, so it is the default value.
        /// </summary>
        DeviceStatusType_Connected,
        DeviceStatusType_Disconnected
    }
}
