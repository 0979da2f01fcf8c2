/*
 * Port protocol bit flags, combinable with OR; the bits differ from DeviceProtocolType, e.g. NMEA
 * is 1 here but 32 there, so a cast between the two enums changes meaning.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing port protocol enum
    /// </summary>
    public enum PortProtocolType
    {
        PortProtocolType_None,
        PortProtocolType_NMEA = 1,
        PortProtocolType_SiRF = 2,
        PortProtocolType_TSIP = 4,
        PortProtocolType_TSIPv2 = 8,
        PortProtocolType_DCOL = 16,
        PortProtocolType_UBX = 32,
        PortProtocolType_RTCM = 268435456, // 1 << 28,
        PortProtocolType_CMR = 536870912 // 1 << 29
    }
}
