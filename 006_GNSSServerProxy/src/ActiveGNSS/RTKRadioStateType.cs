/*
 * Lists RTK radio states from Disabled (0) to Initialised (5), so an unset value reads as
 * Disabled.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioStateType
    {
        RTKRadioStateType_Disabled,
        RTKRadioStateType_NoRTKPosition,
        RTKRadioStateType_UnableToSearch,
        RTKRadioStateType_Searching,
        RTKRadioStateType_Propagating,
        RTKRadioStateType_Initialised,

    }
}
