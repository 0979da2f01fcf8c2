// Stand-in for the receiver library's IGNSSReceiver interface and its event interface IGNSSReceiverEvents_Event.
using System;

namespace Interop.ActiveGNSS
{
    public interface IGNSSReceiver
    {
        string Version { get; }
        bool Authorize(string AuthorizationData, out string ErrorMessage);
        void AddRecogniser(DeviceProtocolType Protocol);
        void Connect();
        void Disconnect();
        void Reset();
        void SetDataCollectorInfo(string ID, string SerialNumber);
        void SetAntennaInfo(string AntennaCode, int AntennaID, double Height);
        void SetPPAInfo(double BaselineLength, double ElevationMask, bool UseGLONASS);
        void StartLogging(string Filename);
        void StopLogging();
        void InstallRTXSubscription(string SubscriptionKey);
        LoggingStatusType LoggingStatus { get; }
        ReceiverSettings ReceiverSettings { get; set; }
        RealtimeSettings RealtimeSettings { get; set; }
        Array RTKRadioFrequencyList { get; }
        string ReplayFile { get; set; }
        TestModeDebugLevel DebugLevel { get; set; }
        string DebugFile { get; set; }
    }

    public interface IGNSSReceiverEvents_Event
    {
        event IGNSSReceiverEvents_OnDeviceStatusEventHandler OnDeviceStatus;
        event IGNSSReceiverEvents_OnAntennaStatusEventHandler OnAntennaStatus;
        event IGNSSReceiverEvents_OnErrorStatusEventHandler OnErrorStatus;
        event IGNSSReceiverEvents_OnReceiverStatusEventHandler OnReceiverStatus;
        event IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler OnReceiverCapabilities;
        event IGNSSReceiverEvents_OnReceiverSettingsEventHandler OnReceiverSettings;
        event IGNSSReceiverEvents_OnDeviceTimeEventHandler OnDeviceTime;
        event IGNSSReceiverEvents_OnPositionEventHandler OnPosition;
        event IGNSSReceiverEvents_OnConstellationEventHandler OnConstellation;
        event IGNSSReceiverEvents_OnRealtimeSettingsEventHandler OnRealtimeSettings;
        event IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler OnRTCCapabilities;
        event IGNSSReceiverEvents_OnRTCStatusEventHandler OnRTCStatus;
        event IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler OnRTCCorrectionDetails;
        event IGNSSReceiverEvents_OnOmniSTARStatusEventHandler OnOmniSTARStatus;
        event IGNSSReceiverEvents_OnExternalStatusEventHandler OnExternalStatus;
        event IGNSSReceiverEvents_OnSBASStatusEventHandler OnSBASStatus;
        event IGNSSReceiverEvents_OnRTKRadioStatusEventHandler OnRTKRadioStatus;
        event IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler OnRTKRadioErrorInfo;
        event IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler OnRTKRadioFrequency;
        event IGNSSReceiverEvents_OnITRFEpochStatusEventHandler OnITRFEpochStatus;
        event IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler OnRTXSubscriptionStatus;
        event IGNSSReceiverEvents_OnLoggingStatusEventHandler OnLoggingStatus;
    }
}
