using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTC protocol source type enum
    /// </summary>
    public enum RTCProtocolType
    {
        /// <summary>
        /// RTCM is 0, CMR 1 and CMRPlus 2; these differ from the PortProtocolType bits.
        /// </summary>
        RTCProtocolType_RTCM,
        RTCProtocolType_CMR,
        RTCProtocolType_CMRPlus
    }
}
