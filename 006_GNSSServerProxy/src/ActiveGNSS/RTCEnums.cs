/*
 * Correction source types and external link states. Source types run 0 to 7 in order, while
 * Unknown is fixed at 255, apart from that sequence.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTC source enum
    /// </summary>
    public enum RTCSourceType
    {
        RTCSourceType_None,
        RTCSourceType_ReceiverPort,
        RTCSourceType_SerialPort,
        RTCSourceType_DirectDial,
        RTCSourceType_Internet,
        RTCSourceType_SBAS,
        RTCSourceType_OmniSTAR,
        RTCSourceType_RTKRadio,
        RTCSourceType_Unknown = 255
    }

    /// <summary>
    /// External link states numbered 0 to 5; Connected is 0, so an unset value reads as Connected.
    /// </summary>
    public enum RTCExternalSourceStatusType
    {
        RTCExternalSourceStatusType_Connected,
        RTCExternalSourceStatusType_Disconnected,
        RTCExternalSourceStatusType_LinkError,
        RTCExternalSourceStatusType_Idle,
        RTCExternalSourceStatusType_NotIdle,
        RTCExternalSourceStatusType_NotAuthorised
    }
}
