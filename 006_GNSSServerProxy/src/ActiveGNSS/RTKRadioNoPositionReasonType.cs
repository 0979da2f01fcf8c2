/*
 * Lists reasons no RTK position is available, valued 0 to 8 in declaration order, so inserting a
 * member shifts every later value.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioNoPositionReasonType
    {
        /// <summary>
        /// RadioLinkDown is 0, so a default-initialised value reports a down radio link, since
        /// there is no separate unknown member.
        /// </summary>
        RTKRadioNoPositionReasonType_RadioLinkDown,
        RTKRadioNoPositionReasonType_DataNotSynced,
        RTKRadioNoPositionReasonType_LessThan4ComonSatellites,
        RTKRadioNoPositionReasonType_NoBaseCoordinates,
        RTKRadioNoPositionReasonType_LockedOnSignal,
        RTKRadioNoPositionReasonType_ChannelDisabled,
        RTKRadioNoPositionReasonType_PDOPTooHigh,
        RTKRadioNoPositionReasonType_RTK2Failure,
        RTKRadioNoPositionReasonType_CodeObservationMismatch

    }
}
