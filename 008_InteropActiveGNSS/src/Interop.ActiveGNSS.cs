/*
 * Declares the managed side of a COM receiver library. It has integer-backed enums that mirror the
 * library's constants, dual dispatch collection interfaces for port capabilities, correction
 * entries and satellite details, and an IUnknown callback interface through which the native side
 * reports device, position, correction and logging events. It also has one delegate per callback.
 * None of these types holds state or runs logic. The runtime marshals every call from the
 * attributes, so GUIDs, DispIds, member order and enum values have to match the registered library
 * exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Interop.ActiveGNSS
{
    /// <summary>
    /// Members rise from 1 to 4 as the target gets finer, so a numeric comparison orders them:
    /// Submetre (2) is coarser than Centimetre (4). Unknown is 0, so an ordered comparison also
    /// puts it below Metre.
    /// </summary>
    public enum AccuracyLevel
    {
        AccuracyLevel_Unknown = 0,      // Unknown value
        AccuracyLevel_Metre = 1,        // Traditional (unaugmented) navigation accuracy. Corrections wouldn't be delivered in order to meet this accuracy target.
        AccuracyLevel_Submetre = 2,     // WAAS, EGNOS, MSAS or other SBAS corrections
        AccuracyLevel_Decimetre = 3,    // NTRIP or other LBS corrections
        AccuracyLevel_Centimetre = 4,   // Survey quality corrections, such as NTRIP, RTXc, RTX or similar
    }

    /// <summary>
    /// Connected is 0, the enum's default value, so an uninitialised AntennaStatus reads as
    /// Connected rather than Disconnected.
    /// </summary>
    public enum AntennaStatus
    {
        AntennaStatus_Connected = 0,    // On
        AntennaStatus_Disconnected = 1, // Off
    }

    /// <summary>
    /// Idle is 0 and so the default. OnDeviceStatus delivers it as its first argument, paired with
    /// a DeviceStatus.
    /// </summary>
    public enum ConnectionStatus
    {
        ConnectionStatus_Idle = 0,          // The receiver is not sending data
        ConnectionStatus_ReceivingData = 1, // The receiver is sending data
    }

    /// <summary>
    /// Unknown is 0 and so the default. The other three are plain sequential values, not bits, so
    /// they cannot be combined.
    /// </summary>
    public enum CorrectionSourceType
    {
        CorrectionSourceType_Unknown = 0,
        CorrectionSourceType_SingleBase = 1,
        CorrectionSourceType_LocalAreaNetwork = 2,
        CorrectionSourceType_WideAreaNetwork = 3,
    }

    public enum CorrectionType
    {
        CorrectionType_Uncorrected = 0,
        CorrectionType_PYCode = 1,
        CorrectionType_Code = 2,
        CorrectionType_SingleFreqCarrier = 3,
        CorrectionType_DualFreqCarrier = 4,
    }

    /// <summary>
    /// Each protocol member is a distinct bit from 1 to 0x20, so several can be OR-ed into one
    /// value: SiRF | NMEA gives 0x21. None is 0, the empty mask, and a test like (value &amp;
    /// DeviceProtocolType_NMEA) != 0 picks out one protocol. The enum has no Flags attribute, so
    /// ToString on a combined value prints the number, not the names.
    /// </summary>
    public enum DeviceProtocolType
    {
        DeviceProtocolType_None = 0,
        DeviceProtocolType_SiRF = 0x00000001,
        DeviceProtocolType_TSIP = 0x00000002,
        DeviceProtocolType_TSIPv2 = 0x00000004,
        DeviceProtocolType_DCOL = 0x00000008,
        DeviceProtocolType_UBX = 0x00000010,
        DeviceProtocolType_NMEA = 0x00000020,
    };

    /// <summary>
    /// Arrives with a ConnectionStatus in OnDeviceStatus, so a handler sees the link stage and
    /// whether data is flowing in one call. Disconnected is 0 and so the default.
    /// </summary>
    public enum DeviceStatus
    {
        DeviceStatus_Disconnected = 0,      // Link disconnected
        DeviceStatus_Connecting = 1,        // Establishing a link
        DeviceStatus_Connected = 2,         // Link established
        DeviceStatus_WaitingForDeviceTime = 3,
        DeviceStatus_WaitingForSatellites = 4,
        DeviceStatus_CalculatingPositions = 5,
        DeviceStatus_Resetting = 6,         // Receiver resetting
    }

    /// <summary>
    /// Separate from DeviceStatus, and the numbers do not line up: DeviceStatus_Connected is 2
    /// while DeviceStatusType_Connected is 0, so casting one enum to the other gives the wrong
    /// member.
    /// </summary>
    public enum DeviceStatusType
    {
        DeviceStatusType_Connected = 0,     // Connected to a receiver device
        DeviceStatusType_Disconnected = 1,  // Disconnected from a receiver device
    }

    public enum EngineType
    {
        EngineType_None = 0,
        EngineType_RTK = 1,
        EngineType_RTX = 2,
        EngineType_SBAS = 3,
        EngineType_OmniSTAR = 4,
    }

    /// <summary>
    /// Delivered by OnErrorStatus together with a BSTR text. NoError is 0 and so the default.
    /// </summary>
    public enum ErrorStatus
    {
        ErrorStatus_NoError = 0,
        ErrorStatus_ConnectFailed = 1,      // Error Connecting (the port host not be responding)
        ErrorStatus_Timeout = 2,            // Connection timeout
        ErrorStatus_CommError = 3,          // General communications error
        ErrorStatus_ReadError = 4,          // Error reading from serial port
        ErrorStatus_WriteError = 5,         // Error writing to serial port
        ErrorStatus_ParityError = 6,
        ErrorStatus_BufferOverrun = 7,      // Buffers overrun and failed to read #/incoming characters
        ErrorStatus_NotSupported = 8,       // Not supported feature
        ErrorStatus_AccessDenied = 9,       // No access to given COM port
        ErrorStatus_FailedFirmwareCheck = 10,
        /// <summary>
        /// This is the only negative member. An ordered check such as Status &gt;
        /// ErrorStatus_NoError misses it, while Status != ErrorStatus_NoError catches it.
        /// </summary>
        ErrorStatus_Expired = -1,           // Needs activation
    }

    public enum FrequencyAlgorithmType
    {
        FrequencyAlgorithmType_NotApplicable = 0,
        FrequencyAlgorithmType_WideLane = 1,
        FrequencyAlgorithmType_NarrowLane = 2,
        FrequencyAlgorithmType_IonoFree = 3,
    }

    /// <summary>
    /// Bit values 1, 2 and 4 let bands combine: L1 | L2 is 3 and all three together are 7. There is
    /// no zero member, so default(FrequencyType) is a value with no name.
    /// </summary>
    public enum FrequencyType
    {
        FrequencyType_L1 = 0x01,
        FrequencyType_L2 = 0x02,
        FrequencyType_L5 = 0x04,
    }

    /// <summary>
    /// A dual interface can be called through its vtable and through IDispatch by DispId, so member
    /// order and DispIds must both stay as declared.
    /// </summary>
    [ComImport]
    [Guid("8B97FD56-4ADE-4885-ABC4-B4C5E3DCF58C")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IPortCapabilitiesCollection : IEnumerable
    {
        [DispId(0x60020000)]
        int Count { get; }

        /// <summary>
        /// DispId 0 makes the indexer the dispatch default member. The getter marshals the element
        /// back as a COM interface pointer.
        /// </summary>
        [DispId(0x00000000)]
        PortCapabilitiesEntry this[[In] int Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The custom marshaler wraps the returned IEnumVARIANT as an
        /// IEnumerator, which lets foreach walk the collection. TypeLibFunc(1) marks the member
        /// restricted. It is declared new because it replaces IEnumerable.GetEnumerator.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(0x60020003)]
        void Add([In][MarshalAs(UnmanagedType.Interface)] PortCapabilitiesEntry pVal);

        [DispId(0x60020004)]
        void Remove([In] int Index);

        [DispId(0x60020005)]
        void RemoveAll();
    }

    /// <summary>
    /// InterfaceIsIUnknown makes this a vtable-only interface: the runtime calls each method by its
    /// slot in declaration order. Inserting, removing or reordering a method therefore sends later
    /// callbacks to the wrong code.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [Guid("25AF9BB6-4DE6-47B0-A5C3-3938A6A5BAB8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGNSSReceiverEvents
    {
        /// <summary>
        /// Carries two independent states at once: whether data is flowing, and where the link is
        /// in its connect sequence.
        /// </summary>
        void OnDeviceStatus([In] ConnectionStatus ConnectionStatus, [In] DeviceStatus DeviceStatus);

        void OnAntennaStatus([In] AntennaStatus Status);

        void OnErrorStatus([In] ErrorStatus Status, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

        void OnReceiverStatus([In][MarshalAs(UnmanagedType.Interface)] ReceiverStatus pVal);

        void OnReceiverCapabilities([In][MarshalAs(UnmanagedType.Interface)] ReceiverCapabilities pCapabilities);

        /// <summary>
        /// Shares its shape with OnRealtimeSettings: an object, an int named ChangeReasonFlags and
        /// a BSTR error text, all in one call.
        /// </summary>
        void OnReceiverSettings([In][MarshalAs(UnmanagedType.Interface)] ReceiverSettings pSettings, [In] int ChangeReasonFlags, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

        void OnDeviceTime([In][MarshalAs(UnmanagedType.Interface)] DeviceTime pVal);

        void OnPosition([In][MarshalAs(UnmanagedType.Interface)] PositionVelocity pVal);

        void OnConstellation([In][MarshalAs(UnmanagedType.Interface)] Constellation pVal);

        void OnRealtimeSettings([In][MarshalAs(UnmanagedType.Interface)] RealtimeSettings pSettings, [In] int ChangeReasonFlags, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

        void OnRTCCapabilities([In][MarshalAs(UnmanagedType.Interface)] RTCCapabilities pCapabilities);

        void OnRTCStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatus pStatus);

        /// <summary>
        /// The whole correction collection arrives in one call, including the summary counts and
        /// percentage declared on IRTCCorrectionCollection.
        /// </summary>
        void OnRTCCorrectionDetails([In][MarshalAs(UnmanagedType.Interface)] RTCCorrectionCollection pCorrDetails);

        void OnOmniSTARStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusOmniSTAR pStatus);

        void OnExternalStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusExternal pStatus);

        void OnSBASStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusSBAS pStatus);

        void OnRTKRadioStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusRTKRadio pStatus);

        void OnRTKRadioErrorInfo([In][MarshalAs(UnmanagedType.Interface)] RTKRadioErrorInfo pErrorInfo);

        void OnRTKRadioFrequency([In][MarshalAs(UnmanagedType.Interface)] RTKRadioFrequency pFrequency);

        void OnITRFEpochStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusITRFEpoch pStatus);

        void OnRTXSubscriptionStatus([In][MarshalAs(UnmanagedType.Interface)] RTCStatusRTXSubscription pStatus);

        /// <summary>
        /// Receives LoggingStatusType as a plain enum; FileWriteError is reported through this
        /// method.
        /// </summary>
        void OnLoggingStatus([In] LoggingStatusType Status);
    }

    /// <summary>
    /// Each delegate copies the parameters and marshalling attributes of the IGNSSReceiverEvents
    /// method named in it, one delegate for each of its 22 callbacks. ComVisible(false) keeps them
    /// out of anything exported to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnDeviceStatusEventHandler([In] ConnectionStatus ConnectionStatus, [In] DeviceStatus DeviceStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnAntennaStatusEventHandler([In] AntennaStatus Status);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnErrorStatusEventHandler([In] ErrorStatus Status, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnReceiverStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] ReceiverStatus pVal);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler([In][MarshalAs(UnmanagedType.Interface)] ReceiverCapabilities pCapabilities);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnReceiverSettingsEventHandler([In][MarshalAs(UnmanagedType.Interface)] ReceiverSettings pSettings, [In] int ChangeReasonFlags, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnDeviceTimeEventHandler([In][MarshalAs(UnmanagedType.Interface)] DeviceTime pVal);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnPositionEventHandler([In][MarshalAs(UnmanagedType.Interface)] PositionVelocity pVal);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnConstellationEventHandler([In][MarshalAs(UnmanagedType.Interface)] Constellation pVal);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRealtimeSettingsEventHandler([In][MarshalAs(UnmanagedType.Interface)] RealtimeSettings pSettings, [In] int ChangeReasonFlags, [In][MarshalAs(UnmanagedType.BStr)] string ErrorString);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCCapabilities pCapabilities);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTCStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatus pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCCorrectionCollection pCorrDetails);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnOmniSTARStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusOmniSTAR pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnExternalStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusExternal pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnSBASStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusSBAS pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTKRadioStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusRTKRadio pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTKRadioErrorInfo pErrorInfo);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTKRadioFrequency pFrequency);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnITRFEpochStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusITRFEpoch pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler([In][MarshalAs(UnmanagedType.Interface)] RTCStatusRTXSubscription pStatus);

    [ComVisible(false)]
    public delegate void IGNSSReceiverEvents_OnLoggingStatusEventHandler([In] LoggingStatusType Status);

    /// <summary>
    /// Follows the same collection pattern as IPortCapabilitiesCollection, plus three summary
    /// properties held alongside the entries.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("4E3DDA03-662E-4163-8236-941A40205735")]
    public interface IRTCCorrectionCollection : IEnumerable
    {
        [DispId(0x60020000)]
        int Count { get; }

        [DispId(0x00000000)]
        RTCCorrectionEntry this[[In] int Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [TypeLibFunc(1)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(0x60020003)]
        void Add([In][MarshalAs(UnmanagedType.Interface)] RTCCorrectionEntry pVal);

        [DispId(0x60020004)]
        void Remove([In] int Index);

        [DispId(0x60020005)]
        void RemoveAll();

        /// <summary>
        /// Unlike the get-only Count, these three summaries have setters. Nothing in this interface
        /// ties them to the entries, so they hold whatever was last assigned.
        /// </summary>
        [DispId(0x60020006)]
        int InUseCount { get; [param: In] set; }

        [DispId(0x60020008)]
        int CorrectedInUseCount { get; [param: In] set; }

        /// <summary>
        /// The declaration does not fix whether the range is 0 to 1 or 0 to 100, so check a real
        /// value before scaling it.
        /// </summary>
        [DispId(0x6002000a)]
        double PercentageCorrected { get; [param: In] set; }
    }

    /// <summary>
    /// Same shape as IPortCapabilitiesCollection with SVDetails elements: DispId 0 is the indexer
    /// and DispId -4 the enumerator.
    /// </summary>
    [ComImport]
    [Guid("82F8DC60-BFBE-43EC-A6E6-1849BD7CA769")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISVDetailCollection : IEnumerable
    {
        [DispId(0x60020000)]
        int Count { get; }

        [DispId(0x00000000)]
        SVDetails this[[In] int Index] { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(-4)]
        [TypeLibFunc(1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(0x60020003)]
        void Add([In][MarshalAs(UnmanagedType.Interface)] SVDetails pVal);

        [DispId(0x60020004)]
        void Remove([In] int Index);

        [DispId(0x60020005)]
        void RemoveAll();
    }

    /// <summary>
    /// Written in hex like a mask, but 0, 1 and 2 are sequential choices. Because Direct is 0,
    /// Direct | NTRIP simply equals NTRIP.
    /// </summary>
    public enum InternetSourceType
    {
        InternetSourceType_Direct = 0x00000000,  // IP
        InternetSourceType_NTRIP = 0x00000001,   // NTRIP
        InternetSourceType_RTX = 0x00000002, // RTX
    }

    /// <summary>
    /// Delivered through OnLoggingStatus. Started is 0 and so the default, which a fresh field
    /// shows before any callback arrives.
    /// </summary>
    public enum LoggingStatusType
    {
        LoggingStatusType_Started = 0x00000000,        // Logging has started
        LoggingStatusType_Stopped = 0x00000001,        // Logging has stopped
        LoggingStatusType_FileWriteError = 0x00000002, // A file write error occurred
    }

    public enum OccupationType
    {
        OccupationType_Unknown = 0,
        OccupationType_Static = 1,
        OccupationType_Kinematic = 2,
    }

    /// <summary>
    /// Deactivated is 0. The other two say which kind of limit applies to an activation: a date or
    /// a total of hours.
    /// </summary>
    public enum OmniSTARActivationType
    {
        OmniSTARActivationType_Deactivated = 0,
        OmniSTARActivationType_Date = 1, // activated via a date
        OmniSTARActivationType_ElapsedTime = 2, // activated via a total number of hours
    }

    /// <summary>
    /// Members 0 to 4 follow a channel from idle through searching to lock, so value &gt;=
    /// LockedOnSignal reads as locked. ChannelDisabled is 5 and sits above it, so that same test
    /// also matches a disabled channel.
    /// </summary>
    public enum OmniSTARChannelStatusType
    {
        OmniSTARChannelStatusType_Idle = 0, // Not doing anything
        OmniSTARChannelStatusType_WBFFTBeingPerformed = 1, // Performing a WBFFT on the channel
        OmniSTARChannelStatusType_Searching = 2, // Searching for signal
        OmniSTARChannelStatusType_AcquiredSignal = 3, // Signal has been acquired
        OmniSTARChannelStatusType_LockedOnSignal = 4, // Locked onto the signal
        OmniSTARChannelStatusType_ChannelDisabled = 5,
    }

    /// <summary>
    /// Values are not ordered by health. RTCDataReceived (3) is the operational state, while values
    /// 4 to 10 report resets, waits and failures, so no single threshold separates good from bad.
    /// </summary>
    public enum OmniSTARDecoderStateType
    {
        OmniSTARDecoderStateType_InitialisationInProgress = 0, // "Attempting Decoder Initialization..."
        OmniSTARDecoderStateType_Initialised = 1,
        OmniSTARDecoderStateType_UserAccessConfirmed = 2,
        OmniSTARDecoderStateType_RTCDataReceived = 3, // "RTC is Operational"
        OmniSTARDecoderStateType_DecoderReset = 4, // "Decoder Reset"
        OmniSTARDecoderStateType_DecoderUnavailable = 5, // "Decoder UART Unavailable
        OmniSTARDecoderStateType_NoRecentRTCDataReceived = 6, // "Waiting For RTC Data From Master Station"
        OmniSTARDecoderStateType_NeedUpdateFromMasterStation = 7, // "Waiting For Update From Master Station"
        OmniSTARDecoderStateType_NoOffShoreOperationPermitted = 8, // "Offshore Mode Disabled?
        OmniSTARDecoderStateType_InvalidRegionOfOperation = 9, // "Invalid Region Of Operation"
        OmniSTARDecoderStateType_InvalidSatelliteLink = 10, // "Satellite Link Invalid"
    }

    /// <summary>
    /// Auto is 0 and so the default. The rest are sequential choices, not bits: HP | XP gives 3,
    /// which is HP itself, so the combined services have their own members.
    /// </summary>
    public enum OmniSTARServiceType
    {
        OmniSTARServiceType_Auto = 0,
        OmniSTARServiceType_VBS = 1,
        OmniSTARServiceType_XP = 2,
        OmniSTARServiceType_HP = 3,
        OmniSTARServiceType_HPXP = 4,
        OmniSTARServiceType_G2 = 5,
        OmniSTARServiceType_HPG2 = 6,
        OmniSTARServiceType_RTX = 7,
    }

    public enum OmniSTARUserAccessType
    {
        OmniSTARUserAccessType_Unavailable = 0,
        OmniSTARUserAccessType_UserEnabled = 1,
        OmniSTARUserAccessType_UserDisabled = 2,
    }

    public enum ParityType
    {
        ParityType_None = 0,
        ParityType_Even = 1,
        ParityType_Odd = 2,
    }

    /// <summary>
    /// Bit values from 1 to 0x20 let a port report several capabilities at once: FixedSpeeds |
    /// Wireless is 9. There is no zero member, so a port with none holds an unnamed 0.
    /// </summary>
    public enum PortCapabilitiesType
    {
        PortCapabilitiesType_FixedSpeeds = 0x00000001,
        PortCapabilitiesType_FixedProtocols = 0x00000002,
        PortCapabilitiesType_DualBaudRates = 0x00000004,
        PortCapabilitiesType_Wireless = 0x00000008,
        PortCapabilitiesType_BroadcastReceiver = 0x00000010,
        PortCapabilitiesType_Splitter = 0x00000020,
    }
}
