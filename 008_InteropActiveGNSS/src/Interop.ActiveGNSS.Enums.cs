/*
 * Defines named integer constants for receiver ports, data protocols, correction sources and their
 * status, radio-link modes, states and failure reasons, correction-service types, satellite
 * systems and debug levels. Nothing here holds state or runs code. Each type is a plain enum on
 * the default int type with every value set explicitly, so reordering members leaves their numbers
 * unchanged. A cast from int compiles and runs for any number, named or not. Several enums give
 * two names to one value, and every enum but SettingsChangeReason has a zero member, which is also
 * what an unassigned field of that type holds.
 */
namespace Interop.ActiveGNSS {
    
    /// <summary>
    /// Each nonzero member is a distinct power of two, so members can be OR-ed together and tested
    /// with a bitwise AND without colliding, while None is zero and no AND test can detect it. The
    /// type has no Flags attribute, so ToString on a combination such as NMEA | UBX, which is 33,
    /// prints "33" rather than member names.
    /// </summary>
    public enum PortProtocolType {
        
        PortProtocolType_None = 0,
        
        PortProtocolType_NMEA = 1,
        
        PortProtocolType_SiRF = 2,
        
        PortProtocolType_TSIP = 4,
        
        PortProtocolType_TSIPv2 = 8,
        
        PortProtocolType_DCOL = 16,
        
        PortProtocolType_UBX = 32,
        
        /// <summary>
        /// 268435456 is 2^28 and 536870912 is 2^29, well apart from the six low bits used above.
        /// </summary>
        PortProtocolType_RTCM = 268435456,
        
        PortProtocolType_CMR = 536870912,
    }
    
    /// <summary>
    /// The numbers are positions, not durations: RTCAgeLimit_1_Minute is 3, not 60, so a value
    /// needs a mapping before it can be used as seconds. Ascending numbers follow ascending limits,
    /// so a numeric comparison still orders limits by length.
    /// </summary>
    public enum RTCAgeLimit {
        
        RTCAgeLimit_15_Seconds = 0,
        
        RTCAgeLimit_20_Seconds = 1,
        
        RTCAgeLimit_25_Seconds = 2,
        
        RTCAgeLimit_1_Minute = 3,
        
        RTCAgeLimit_2_Minutes = 4,
        
        RTCAgeLimit_4_Minutes = 5,
    }
    
    public enum RTCBackupSourceType {
        
        RTCBackupSourceType_None = 0,
        
        RTCBackupSourceType_SBAS = 1,
    }
    
    /// <summary>
    /// Connected is zero, so a field that was never assigned, or a freshly allocated array slot,
    /// reads as Connected rather than as any failure state.
    /// </summary>
    public enum RTCExternalSourceStatusType {
        
        RTCExternalSourceStatusType_Connected = 0,
        
        RTCExternalSourceStatusType_Disconnected = 1,
        
        RTCExternalSourceStatusType_LinkError = 2,
        
        RTCExternalSourceStatusType_Idle = 3,
        
        RTCExternalSourceStatusType_NotIdle = 4,
        
        RTCExternalSourceStatusType_NotAuthorised = 5,
    }
    
    /// <summary>
    /// RTCProtocolType_RTCM is 0 while PortProtocolType_RTCM is 268435456, so a value cannot be
    /// cast from one of these enums to the other and keep its meaning.
    /// </summary>
    public enum RTCProtocolType {
        
        RTCProtocolType_RTCM = 0,
        
        RTCProtocolType_CMR = 1,
        
        RTCProtocolType_CMRPlus = 2,
    }
    
    public enum RTCSourceBaseType {
        
        RTCSourceBaseType_Auto = 0,
        
        RTCSourceBaseType_Single = 1,
        
        RTCSourceBaseType_Network = 2,
    }
    
    /// <summary>
    /// Values 1 to 7 are contiguous and Unknown jumps to 255, so a range check of 0 to 7 excludes
    /// Unknown, and a cast from any int from 8 to 254 yields a value with no name.
    /// </summary>
    public enum RTCSourceType {
        
        RTCSourceType_None = 0,
        
        RTCSourceType_ReceiverPort = 1,
        
        RTCSourceType_SerialPort = 2,
        
        RTCSourceType_DirectDial = 3,
        
        RTCSourceType_Internet = 4,
        
        RTCSourceType_SBAS = 5,
        
        RTCSourceType_OmniSTAR = 6,
        
        RTCSourceType_RTKRadio = 7,
        
        RTCSourceType_Unknown = 255,
    }
    
    public enum RTKRadioAdditionalErrorInfoType {
        
        RTKRadioAdditionalErrorInfoType_NotInitialised = 0,
        
        RTKRadioAdditionalErrorInfoType_UserSuppliedAPC = 1,
        
        RTKRadioAdditionalErrorInfoType_AutoInitialisedStatic = 2,
        
        RTKRadioAdditionalErrorInfoType_RealTimeFastStatic = 3,
        
        RTKRadioAdditionalErrorInfoType_RealTimeOTF = 4,
    }
    
    public enum RTKRadioApplicationType {
        
        RTKRadioApplicationType_RTK1 = 0,
        
        RTKRadioApplicationType_RTK15_175_L1 = 1,
        
        RTKRadioApplicationType_RTK15_175_Wide = 2,
    }
    
    /// <summary>
    /// Values 0, 1 and 2 each carry two names, for example the first member and the fourth are both
    /// 0. Enum.Parse of either name gives the same value. ToString or Enum.GetName on that value
    /// returns only one of the two names, and which one is not defined. A switch cannot list both
    /// aliases as separate cases. From 3 upward each number up to 45 has one name.
    /// </summary>
    public enum RTKRadioBaseModeType {
        
        RTKRadioBaseModeType_TT450s_4800 = 0,
        
        RTKRadioBaseModeType_TT450s_9600 = 1,
        
        RTKRadioBaseModeType_TTII_4800 = 2,
        
        RTKRadioBaseModeType_TrimTalkv1_4800 = 0,
        
        RTKRadioBaseModeType_TrimTalkv1_9600 = 1,
        
        RTKRadioBaseModeType_TrimTalkII_4800 = 2,
        
        RTKRadioBaseModeType_TrimMarkv3_19200 = 3,
        
        RTKRadioBaseModeType_TrimMarkv3_9600 = 4,
        
        RTKRadioBaseModeType_TrimTalkv1_16000 = 5,
        
        RTKRadioBaseModeType_TrimTalkv1_8000 = 6,
        
        RTKRadioBaseModeType_SATEL_9600_EC_Off_FEC_On = 7,
        
        RTKRadioBaseModeType_SATEL_9600_EC_Off_FEC_Off = 8,
        
        RTKRadioBaseModeType_PCC_FST_9600_FEC_Off = 9,
        
        RTKRadioBaseModeType_PCC_FST_9600_FEC_On = 10,
        
        RTKRadioBaseModeType_PCC_EOT_4800 = 11,
        
        RTKRadioBaseModeType_PCC_EOT_4800_Scrambling_Off = 12,
        
        RTKRadioBaseModeType_PCC_EOT_4800_FEC_Off = 13,
        
        RTKRadioBaseModeType_PCC_EOT_4800_Scrambling_Off_FEC_Off = 14,
        
        RTKRadioBaseModeType_SATEL_9600_EC_On_FEC_On = 15,
        
        RTKRadioBaseModeType_SATEL_9600_CRC16_FEC_On = 16,
        
        RTKRadioBaseModeType_SATEL_9600_EC_Off_Whitening_FEC_On = 17,
        
        RTKRadioBaseModeType_SATEL_9600_EC_On_FEC_Off = 18,
        
        RTKRadioBaseModeType_SATEL_9600_CRC16_FEC_Off = 19,
        
        RTKRadioBaseModeType_SATEL_9600_EC_Off_Whitening_FEC_Off = 20,
        
        RTKRadioBaseModeType_SATEL_9600_EC_On_Whitening_FEC_Off = 21,
        
        RTKRadioBaseModeType_SATEL_9600_CRC16_Whitening_FEC_Off = 22,
        
        RTKRadioBaseModeType_SATEL_19200_EC_On_FEC_On = 23,
        
        RTKRadioBaseModeType_SATEL_19200_CRC16_FEC_On = 24,
        
        RTKRadioBaseModeType_SATEL_19200_EC_Off_Whitening_FEC_On = 25,
        
        RTKRadioBaseModeType_SATEL_19200_EC_On_Whitening_FEC_On = 26,
        
        RTKRadioBaseModeType_SATEL_19200_CRC16_Whitening_FEC_On = 27,
        
        RTKRadioBaseModeType_SATEL_19200_EC_On_FEC_Off = 28,
        
        RTKRadioBaseModeType_SATEL_19200_CRC16_FEC_Off = 29,
        
        RTKRadioBaseModeType_SATEL_19200_EC_Off_Whitening_FEC_Off = 30,
        
        RTKRadioBaseModeType_SATEL_19200_EC_On_Whitening_FEC_Off = 31,
        
        RTKRadioBaseModeType_SATEL_19200_CRC16_Whitening_FEC_Off = 32,
        
        RTKRadioBaseModeType_TrimTalkv1_AutoRxO = 33,
        
        RTKRadioBaseModeType_TrimTalkv2_19200 = 34,
        
        RTKRadioBaseModeType_TrimTalkv2_9600 = 35,
        
        RTKRadioBaseModeType_TrimTalkv2_4800 = 36,
        
        RTKRadioBaseModeType_TrimTalkv2_AutoRxO = 37,
        
        RTKRadioBaseModeType_PCC_FST_9600_Whitening_FEC_On = 38,
        
        RTKRadioBaseModeType_PCC_FST_9600_Whitening_FEC_Off = 39,
        
        RTKRadioBaseModeType_PCC_FST_19200_Whitening_FEC_On = 40,
        
        RTKRadioBaseModeType_PCC_FST_192600_Whitening_FEC_Off = 41,
        
        RTKRadioBaseModeType_SATEL_9600_FEC_On_AutoRx = 42,
        
        RTKRadioBaseModeType_SATEL_19200_FEC_On_AutoRx = 43,
        
        RTKRadioBaseModeType_SATEL_9600_FEC_Off_AutoRx = 44,
        
        RTKRadioBaseModeType_SATEL_19200_FEC_Off_AutoRx = 45,
    }
    
    public enum RTKRadioCannotSearchReasonType {
        
        RTKRadioCannotSearchReasonType_Unknown = 0,
        
        RTKRadioCannotSearchReasonType_RTK1CannotAutoInitialise = 1,
        
        RTKRadioCannotSearchReasonType_SearchDisabled = 2,
        
        RTKRadioCannotSearchReasonType_NotStatic = 3,
        
        RTKRadioCannotSearchReasonType_LessThan5CommonSVs = 4,
        
        RTKRadioCannotSearchReasonType_InsufficientMeasurementAveraging = 5,
        
        RTKRadioCannotSearchReasonType_InsufficientL2Measurements = 6,
        
        RTKRadioCannotSearchReasonType_CancelledPoorPropagationRatio = 7,
    }
    
    /// <summary>
    /// NoError is zero, so an unset field reports no error.
    /// </summary>
    public enum RTKRadioErrorStatusType {
        
        RTKRadioErrorStatusType_NoError = 0,
        
        RTKRadioErrorStatusType_RMSExceedsThreshold = 1,
    }
    
    /// <summary>
    /// The values are 0 and 1, not separate bits, so a variable holds one choice at a time rather
    /// than a combination. The zero member is also the default.
    /// </summary>
    public enum RTKRadioFlagType {
        
        RTKRadioFlagType_DontRestartRoverRTK = 0,
        
        RTKRadioFlagType_UseCMRFromStationOnly = 1,
    }
    
    public enum RTKRadioINSModeType {
        
        RTKRadioINSModeType_RTK = 0,
        
        RTKRadioINSModeType_INSRTK = 1,
        
        RTKRadioINSModeType_INS = 2,
    }
    
    public enum RTKRadioModeType {
        
        RTKRadioModeType_Static = 0,
        
        RTKRadioModeType_Roving = 1,
    }
    
    /// <summary>
    /// RadioLinkDown is zero and there is no "none" or "unknown" member, so an unset field cannot
    /// be told apart from a real link-down reason.
    /// </summary>
    public enum RTKRadioNoPositionReasonType {
        
        RTKRadioNoPositionReasonType_RadioLinkDown = 0,
        
        RTKRadioNoPositionReasonType_DataNotSynced = 1,
        
        RTKRadioNoPositionReasonType_LessThan4ComonSatellites = 2,
        
        RTKRadioNoPositionReasonType_NoBaseCoordinates = 3,
        
        RTKRadioNoPositionReasonType_LockedOnSignal = 4,
        
        RTKRadioNoPositionReasonType_ChannelDisabled = 5,
        
        RTKRadioNoPositionReasonType_PDOPTooHigh = 6,
        
        RTKRadioNoPositionReasonType_RTK2Failure = 7,
        
        RTKRadioNoPositionReasonType_CodeObservationMismatch = 8,
    }
    
    /// <summary>
    /// Numbers rise in the listed order from Disabled, the default, to Initialised.
    /// </summary>
    public enum RTKRadioStateType {
        
        RTKRadioStateType_Disabled = 0,
        
        RTKRadioStateType_NoRTKPosition = 1,
        
        RTKRadioStateType_UnableToSearch = 2,
        
        RTKRadioStateType_Searching = 3,
        
        RTKRadioStateType_Propagating = 4,
        
        RTKRadioStateType_Initialised = 5,
    }
    
    public enum RTXErrorType {
        
        RTXErrorType_None = 0,
        
        RTXErrorType_MarineArea = 1,
    }
    
    /// <summary>
    /// E1 to E3 equal their own digits 1 to 3, and None is the default.
    /// </summary>
    public enum RTXExemptionType {
        
        RTXExemptionType_None = 0,
        
        RTXExemptionType_E1 = 1,
        
        RTXExemptionType_E2 = 2,
        
        RTXExemptionType_E3 = 3,
    }
    
    /// <summary>
    /// Values 1, 3, 4, 5 and 6 each carry two names, while 2 and 7 have one name each. ToString on
    /// an aliased value returns one of its names with no defined choice, so text built from it may
    /// show either name. Compare values, not names. Unknown is 255, as in RTCSourceType.
    /// </summary>
    public enum RTXType {
        
        RTXType_None = 0,
        
        RTXType_Stinger = 1,
        
        RTXType_GVBS = 1,
        
        RTXType_xFill = 2,
        
        RTXType_CenterPointFastInit = 3,
        
        RTXType_RAIN = 3,
        
        RTXType_CenterPoint = 4,
        
        RTXType_Standard = 4,
        
        RTXType_RangePoint = 5,
        
        RTXType_Lite = 5,
        
        RTXType_ViewPoint = 6,
        
        RTXType_LiteL1 = 6,
        
        RTXType_FieldPoint = 7,
        
        RTXType_Unknown = 255,
    }
    
    /// <summary>
    /// Members fall in separate numeric bands: 1 to 4, 10 to 12, and 20. Numbers in the gaps, 5 to
    /// 9 and 13 to 19, have no name, so code that derives a port by adding to a base value must
    /// stay inside a band.
    /// </summary>
    public enum ReceiverPortType {
        
        ReceiverPortType_None = 0,
        
        ReceiverPortType_Port1 = 1,
        
        ReceiverPortType_Port2 = 2,
        
        ReceiverPortType_Port3 = 3,
        
        ReceiverPortType_Port4 = 4,
        
        ReceiverPortType_BluetoothPort1 = 10,
        
        ReceiverPortType_BluetoothPort2 = 11,
        
        ReceiverPortType_BluetoothPort3 = 12,
        
        ReceiverPortType_RadioPort = 20,
    }
    
    /// <summary>
    /// No member is zero, so default(SettingsChangeReason) and an unassigned field hold 0, which
    /// has no name. Enum.IsDefined returns false for that value and ToString prints "0".
    /// </summary>
    public enum SettingsChangeReason {
        
        SettingsChangeReason_CapabilityErrors = 1,
        
        SettingsChangeReason_ValidationErrors = 2,
    }
    
    /// <summary>
    /// Unknown is zero and therefore the default.
    /// </summary>
    public enum SolutionTimeType {
        
        SolutionTimeType_Unknown = 0,
        
        SolutionTimeType_Collection = 1,
        
        SolutionTimeType_PostProcessed = 2,
    }
    
    /// <summary>
    /// Unknown is zero, and the named systems run from 1 to 6 without gaps.
    /// </summary>
    public enum SystemType {
        
        SystemType_Unknown = 0,
        
        SystemType_GPS = 1,
        
        SystemType_SBAS = 2,
        
        SystemType_GLONASS = 3,
        
        SystemType_Galileo = 4,
        
        SystemType_QZSS = 5,
        
        SystemType_BeiDou = 6,
    }
    
    /// <summary>
    /// None, Minimal and Full are 0, 1 and 2, so a test such as level &gt;=
    /// TestModeDebugLevel_Minimal selects both levels above None.
    /// </summary>
    public enum TestModeDebugLevel {
        
        TestModeDebugLevel_None = 0,
        
        TestModeDebugLevel_Minimal = 1,
        
        TestModeDebugLevel_Full = 2,
    }
}
