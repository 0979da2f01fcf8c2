/*
 * Port capability bit flags that can be OR-ed together; no member is 0, so a port with no
 * capabilities reads as an unnamed value.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing port capabilities enum
    /// </summary>
    public enum PortCapabilitiesType
    {
        PortCapabilitiesType_FixedSpeeds = 1,
        PortCapabilitiesType_FixedProtocols = 2,
        PortCapabilitiesType_DualBaudRates = 4,
        PortCapabilitiesType_Wireless = 8,
        PortCapabilitiesType_BroadcastReceiver = 16,
        PortCapabilitiesType_Splitter = 32
    }
}
