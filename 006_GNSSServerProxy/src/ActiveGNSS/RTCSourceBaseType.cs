using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTC source base enum
    /// </summary>
    public enum RTCSourceBaseType
    {
        /// <summary>
        /// Auto is 0 and is the default value.
        /// </summary>
        RTCSourceBaseType_Auto,
        RTCSourceBaseType_Single,
        RTCSourceBaseType_Network
    }
}
