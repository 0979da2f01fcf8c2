/*
 * Gives the RTK radio mode; Static is 0, so an unset value reads as Static.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioModeType
    {
        RTKRadioModeType_Static,
        RTKRadioModeType_Roving,

    }
}
