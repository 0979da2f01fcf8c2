/*
 * Gives an RTK radio error status, where NoError is 0 and so the default.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioErrorStatusType
    {
        RTKRadioErrorStatusType_NoError,
        RTKRadioErrorStatusType_RMSExceedsThreshold,

    }
}
