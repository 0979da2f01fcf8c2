/*
 * Lists satellite systems valued 0 to 6, with Unknown as 0 and so the default.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum SystemType
    {
        SystemType_Unknown,
        SystemType_GPS,
        SystemType_SBAS,
        SystemType_GLONASS,
        SystemType_Galileo,
        SystemType_QZSS,
        SystemType_BeiDou


    }
}
