using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTK Radio additional error info type enum
    /// </summary>
    public enum RTKRadioAdditionalErrorInfoType
    {
        /// <summary>
        /// NotInitialised is 0, so an unset value reads as not initialised.
        /// </summary>
        RTKRadioAdditionalErrorInfoType_NotInitialised,
        RTKRadioAdditionalErrorInfoType_UserSuppliedAPC,
        RTKRadioAdditionalErrorInfoType_AutoInitialisedStatic,
        RTKRadioAdditionalErrorInfoType_RealTimeFastStatic,
        RTKRadioAdditionalErrorInfoType_RealTimeOTF
    }
}
