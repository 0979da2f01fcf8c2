/*
 * Names two RTK radio flags valued 0 and 1; without a Flags attribute they do not combine as bits.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioFlagType
    {
        RTKRadioFlagType_DontRestartRoverRTK,
        RTKRadioFlagType_UseCMRFromStationOnly,

    }
}
