/*
 * Decoder states numbered from 0 in declaration order: initialisation in progress is 0 and an
 * invalid satellite link is 10.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing OmniSTAR decoder state type enum
    /// </summary>
    public enum OmniSTARDecoderStateType
    {
        OmniSTARDecoderStateType_InitialisationInProgress,
        OmniSTARDecoderStateType_Initialised,
        OmniSTARDecoderStateType_UserAccessConfirmed,
        OmniSTARDecoderStateType_RTCDataReceived,
        OmniSTARDecoderStateType_DecoderReset,
        OmniSTARDecoderStateType_DecoderUnavailable,
        OmniSTARDecoderStateType_NoRecentRTCDataReceived,
        OmniSTARDecoderStateType_NeedUpdateFromMasterStation,
        OmniSTARDecoderStateType_NoOffShoreOperationPermitted,
        OmniSTARDecoderStateType_InvalidRegionOfOperation,
        /// <summary>
        /// Values are implicit, so a member inserted above shifts every later number and changes
        /// what stored values mean.
        /// </summary>
        OmniSTARDecoderStateType_InvalidSatelliteLink
    }
}
