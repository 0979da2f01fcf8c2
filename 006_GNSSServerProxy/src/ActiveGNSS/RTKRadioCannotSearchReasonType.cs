/*
 * Lists reasons an RTK radio search cannot run, with values counted from zero in declaration
 * order.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTKRadioCannotSearchReasonType
    {
        /// <summary>
        /// Unknown is 0, so a default or never-assigned value reads as Unknown.
        /// </summary>
        RTKRadioCannotSearchReasonType_Unknown,
        RTKRadioCannotSearchReasonType_RTK1CannotAutoInitialise,
        RTKRadioCannotSearchReasonType_SearchDisabled,
        RTKRadioCannotSearchReasonType_NotStatic,
        RTKRadioCannotSearchReasonType_LessThan5CommonSVs,
        RTKRadioCannotSearchReasonType_InsufficientMeasurementAveraging,
        RTKRadioCannotSearchReasonType_InsufficientL2Measurements,
        RTKRadioCannotSearchReasonType_CancelledPoorPropagationRatio,

    }
}
