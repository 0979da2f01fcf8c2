/*
 * Packet type numbers grouped by hundreds: internal control 0 to 3, operation responses in the
 * 500s, logging status 600, data responses in the 700s, operations in the 800s and settings in the
 * 900s.
 */
namespace GNSSServerProxy
{
    /// <summary>
    /// Global enumeration list defining packet types.
    /// Uses 'ushort' to ensure alignment across 32 and 64 bit architectures.
    /// </summary>
    public enum PacketID : ushort
    {
        // Internal only
        None = 0,
        Terminate = 1,
        PingVersion = 2,
        PingVersionResponse = 3,

        // Operation responses
        AuthorizationOperationResponse = 500,
        ReceiverOperationResponse = 501,
        DebugOperationResponse = 502,
        LoggingOperationResponse = 503,
        InstallRTXSubscriptionOperationResponse = 504,

        // Logging status changed
        LoggingStatus = 600,

        // Data responses
        ReceiverCapabilities = 700,
        /// <summary>
        /// Data responses count up by one from 700 to 719; every value is explicit, so adding a
        /// member doesn't renumber the rest.
        /// </summary>
        AntennaStatus = 701,
        DeviceStatus = 702,
        ReceiverStatus = 703,
        ErrorStatus = 704,
        DeviceTime = 705,
        Constellation = 706,
        Position = 707,
        RTCCapabilities = 708,
        RTCCorrectionCollection = 709,
        RTCStatus = 710,
        RTCExternalStatus = 711,
        RTCSBASStatus = 712,
        RTCSatelliteStatus = 713,
        RTCRTKStatus = 714,
        RTCRTKErrorInfo = 715,
        RTCRTKRadioFrequency = 716,
        RTCRTKRadioFrequencyList = 717,
        RTCITRFEpochStatus = 718,
        RTCStatusRTXSubscription = 719,

        // Operations
        AuthorizationOperation = 800,
        /// <summary>
        /// Operations run 800 to 812 with no member at 806.
        /// </summary>
        ReceiverOperation = 801,
        DebugLevelOperation = 802,
        DebugFileOperation = 803,
        RequestOperation = 804,
        LoggingOperation = 805,
        SetDataCollectorInfoOperation = 807,
        SetAntennaInfoOperation = 808,
        SetPPAInfoOperation = 809,
        ReplayFileOperation = 810,
        AddRecogniserOperation = 811,
        InstallRTXSubscriptionOperation = 812,
        
        // Settings
        ReceiverSettings = 900,
        RealtimeSettings = 901,
        /// <summary>
        /// Settings change sits at 910, apart from the 900 and 901 settings packets; every value
        /// must stay within ushort's 0 to 65535.
        /// </summary>
        SettingsChange = 910
    }
}
