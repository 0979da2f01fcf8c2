/*
 * Selects among RTK, INSRTK and INS modes, valued 0 to 2, with RTK as the default.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioINSModeType
    {
        RTKRadioINSModeType_RTK,
        RTKRadioINSModeType_INSRTK,
        RTKRadioINSModeType_INS,

    }
}
