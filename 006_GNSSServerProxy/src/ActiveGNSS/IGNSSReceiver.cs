namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Interface representing IGNSSReceiver events
    /// </summary>
    public interface IGNSSReceiverEvents
    {
    #region events

    /// <summary>        
    /// Set up a callback to receive updates about the device status
    /// </summary>
    event IGNSSReceiverEvents_OnDeviceStatusEventHandler OnDeviceStatus;

    /// <summary>
    /// Set up a callback to receive updates about the GPS antenna
    /// </summary>
    event IGNSSReceiverEvents_OnAntennaStatusEventHandler OnAntennaStatus;

    /// <summary>
    ///  Set up a callback to receive error updates
    /// </summary>
    event IGNSSReceiverEvents_OnErrorStatusEventHandler OnErrorStatus;

    /// <summary>
    /// Set up a callback to receive device time updates
    /// </summary>
    event IGNSSReceiverEvents_OnDeviceTimeEventHandler OnDeviceTime;

    /// <summary>
    ///  Set up a callback to receive position updates
    /// </summary>
    event IGNSSReceiverEvents_OnPositionEventHandler OnPosition;

    /// <summary>
    ///  Set up a callback to receive constellation updates
    /// </summary>
    event IGNSSReceiverEvents_OnConstellationEventHandler OnConstellation;

    /// <summary>
    /// Set up a callback to receive receiver status updates
    /// </summary>
    event IGNSSReceiverEvents_OnReceiverStatusEventHandler OnReceiverStatus;

    /// <summary>
    /// Set up a callback to receive receiver capabilities updates
    /// </summary>
    event IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler OnReceiverCapabilities;

    /// <summary>
    /// Set up a callback for receiver settings updates
    /// </summary>
    event IGNSSReceiverEvents_OnReceiverSettingsEventHandler OnReceiverSettings;

    /// <summary>
    ///  Set up a callback for realtime settings updates
    /// </summary>
    event IGNSSReceiverEvents_OnRealtimeSettingsEventHandler OnRealtimeSettings;

    /// <summary>
    ///  Set up a callback to receive RTC capabilities updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler OnRTCCapabilities;

    /// <summary>
    /// Set up a callback to receive RTC status updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTCStatusEventHandler OnRTCStatus;

    /// <summary>
    /// Set up a callback to receive RTC correction details updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler OnRTCCorrectionDetails;

    /// <summary>
    /// Set up a callback to receive OmniSTAR status updates
    /// </summary>
    event IGNSSReceiverEvents_OnOmniSTARStatusEventHandler OnOmniSTARStatus;

    /// <summary>
    /// Set up a callback to receive external source status updates
    /// </summary>
    event IGNSSReceiverEvents_OnExternalStatusEventHandler OnExternalStatus;

    /// <summary>
    /// Set up a callback to receive SBAS status updates
    /// </summary>
    event IGNSSReceiverEvents_OnSBASStatusEventHandler OnSBASStatus;

    /// <summary>
    /// Set up a callback to receive RTK radio status updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTKRadioStatusEventHandler OnRTKRadioStatus;

    /// <summary>
    /// Set up a callback to receive RTK radio error info updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler OnRTKRadioErrorInfo;

    /// <summary>
    /// Set up a callback to receive RTK radio frequency updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler OnRTKRadioFrequency;

    /// <summary>
    /// Set up a callback to receive ITRF epoch status updates
    /// </summary>
    event IGNSSReceiverEvents_OnITRFEpochStatusEventHandler OnITRFEpochStatus;

    /// <summary>
    /// Set up a callback to receive RTX subscription status updates
    /// </summary>
    event IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler OnRTXSubscriptionStatus;

    /// <summary>
    /// Set up a callback to receive logging status updates
    /// </summary>
    event IGNSSReceiverEvents_OnLoggingStatusEventHandler OnLoggingStatus;

    #endregion
    }

    // Event Handlers
    /// <summary>
    /// IGNSSReceiverEvents_OnDeviceStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnDeviceStatusEventHandler(ConnectionStatus connectionStatus, DeviceStatus deviceStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnAntennaStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnAntennaStatusEventHandler(AntennaStatus antennaStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnErrorStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnErrorStatusEventHandler(ErrorStatus errorStatus, string errorString);

    /// <summary>
    /// IGNSSReceiverEvents_OnDeviceTimeEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnDeviceTimeEventHandler(DeviceTime pVal);

    /// <summary>
    /// IGNSSReceiverEvents_OnPositionEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnPositionEventHandler(PositionVelocity pVal);

    /// <summary>
    /// IGNSSReceiverEvents_OnConstellationEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnConstellationEventHandler(Constellation pVal);

    /// <summary>
    /// IGNSSReceiverEvents_OnReceiverStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnReceiverStatusEventHandler(ReceiverStatus pVal);

    /// <summary>
    /// IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler(ReceiverCapabilities pCapabilities);

    /// <summary>
    /// IGNSSReceiverEvents_OnReceiverSettingsEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnReceiverSettingsEventHandler(ReceiverSettings pSettings, int ChangeReasonFlags, string ErrorString);

    /// <summary>
    /// IGNSSReceiverEvents_OnRealtimeSettingsEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRealtimeSettingsEventHandler(RealtimeSettings pSettings, int ChangeReasonFlags, string ErrorString);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler(RTCCapabilities pCapabilities);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTCStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTCStatusEventHandler(RTCStatus pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler(RTCCorrectionCollection pCorrDetails);

    /// <summary>
    /// IGNSSReceiverEvents_OnOmniSTARStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnOmniSTARStatusEventHandler(RTCStatusOmniSTAR pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnExternalStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnExternalStatusEventHandler(RTCStatusExternal pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnSBASStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnSBASStatusEventHandler(RTCStatusSBAS pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTKRadioStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTKRadioStatusEventHandler(RTCStatusRTKRadio pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler(RTKRadioErrorInfo pErrorInfo);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler(RTKRadioFrequency pFrequency);

    /// <summary>
    /// IGNSSReceiverEvents_OnITRFEpochStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnITRFEpochStatusEventHandler(RTCStatusITRFEpoch pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler(RTCStatusRTXSubscription pStatus);

    /// <summary>
    /// IGNSSReceiverEvents_OnLoggingStatusEventHandler over viewed as a delegate
    /// </summary>
    public delegate void IGNSSReceiverEvents_OnLoggingStatusEventHandler(LoggingStatusType status);
}
