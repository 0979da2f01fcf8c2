// Stand-in for the data classes of the receiver library's type library (COM coclasses), with the members the server reads and sets.
using System;

namespace Interop.ActiveGNSS
{
    public class AccuracyEstimate
    {
        public double Horizontal { get; set; }
        public double Vertical { get; set; }
    }

    public class DeviceTime
    {
        public double TimeOfWeek { get; set; }
        public int UTCOffset { get; set; }
    }

    public class Position
    {
        public bool IsValid { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
    }

    public class Velocity
    {
        public bool IsValid { get; set; }
        public double East { get; set; }
        public double North { get; set; }
        public double Up { get; set; }
        public double Heading { get; set; }
        public bool HeadingIsLocked { get; set; }
        public double UnlockedHeading { get; set; }
        public double VelocityMS { get; set; }
    }

    public class PositionVelocity
    {
        public PositionVelocity()
        {
            Position = new Position();
            Velocity = new Velocity();
            CEA = new AccuracyEstimate();
            PPA = new AccuracyEstimate();
        }

        public Position Position { get; set; }
        public Velocity Velocity { get; set; }
        public AccuracyEstimate CEA { get; set; }
        public AccuracyEstimate PPA { get; set; }
        public int InUseSVCount { get; set; }
        public CorrectionType CorrectionType { get; set; }
        public CorrectionSourceType CorrectionSourceType { get; set; }
        public SolutionTimeType SolutionTimeType { get; set; }
        public OccupationType OccupationType { get; set; }
        public int FrequencyMask { get; set; }
        public FrequencyAlgorithmType FrequencyAlgorithm { get; set; }
        public EngineType EngineType { get; set; }
        public RTXType RTXPositionType { get; set; }
        public double TimeOfPosition { get; set; }
    }

    public class Constellation
    {
        public Constellation()
        {
            DOPInfo = new DOPInfo();
            SatelliteDetails = new SVDetailCollection();
        }

        public int SatellitesUsed { get; set; }
        public DOPInfo DOPInfo { get; set; }
        public SVDetailCollection SatelliteDetails { get; set; }
    }

    public class SVDetails
    {
        public int SatelliteNumber { get; set; }
        public SystemType System { get; set; }
        public double Elevation { get; set; }
        public double Azimuth { get; set; }
        public bool IsTracked { get; set; }
        public bool IsUsed { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsSBAS { get; set; }
        public bool IsHealthy { get; set; }
        public bool HasEphemeris { get; set; }
        public int IODE { get; set; }
        public double SNRL1 { get; set; }
        public double SNRL2 { get; set; }
    }

    public class ReceiverStatus
    {
        public double PowerLevelPercent { get; set; }
        public bool ExternalAntenna { get; set; }
    }

    public class ReceiverCapabilities
    {
        public string ReceiverIdentification { get; set; }
        public string ReceiverManufacturer { get; set; }
        public string ReceiverChipset { get; set; }
        public string ReceiverSerialNumber { get; set; }
        public string ReceiverVersion { get; set; }
        public bool GNSSCapable { get; set; }
        public bool L2Capable { get; set; }
        public bool PowerLevelCapable { get; set; }
        public DeviceProtocolType DeviceProtocol { get; set; }
        public bool BluetoothCapable { get; set; }
        public ReceiverPortType ConnectedPort { get; set; }
        public int ExternalPorts { get; set; }
        public int L1Channels { get; set; }
        public int L2Channels { get; set; }
        public bool ExternalAntennaCapable { get; set; }
        public bool HasInternalAntenna { get; set; }
        public AccuracyLevel AccuracyLevel { get; set; }
    }

    public class ReceiverSettings
    {
        public string ConnectionName { get; set; }
        public double MinimumElevationAngleMask { get; set; }
        public double MinimumSNRMask { get; set; }
    }
    public class ReceiverSettingsClass : ReceiverSettings { }

    public class RealtimeSettings
    {
        private RTCSettings _rtcSettings = new RTCSettingsClass();
        public RTCSettings RTCSettings { get { return _rtcSettings; } }
        public RTCSettingsExternal ExternalSettings { get; set; }
        public RTCSettingsReceiverPort ReceiverPortSettings { get; set; }
        public RTCSettingsSerialPort SerialPortSettings { get; set; }
        public RTCSettingsDirectDial DirectDialSettings { get; set; }
        public RTCSettingsInternet InternetSettings { get; set; }
        public RTCSettingsOmniSTAR OmniSTARSettings { get; set; }
        public RTCSettingsSBAS SBASSettings { get; set; }
        public RTCSettingsRTKRadio RTKRadioSettings { get; set; }
        public RTCSettingsITRFEpoch ITRFEpochSettings { get; set; }
    }
    public class RealtimeSettingsClass : RealtimeSettings { }

    public class RTCSettings
    {
        public RTCSourceType Source { get; set; }
        public RTCBackupSourceType BackupSource { get; set; }
        public RTCAgeLimit RTCAgeLimit { get; set; }
    }
    public class RTCSettingsClass : RTCSettings { }

    public class RTCSettingsExternal
    {
        public RTCSourceBaseType SourceBase { get; set; }
        public int StationID { get; set; }
    }
    public class RTCSettingsExternalClass : RTCSettingsExternal { }

    public class RTCSettingsReceiverPort
    {
        public ReceiverPortType ReceiverPort { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public int StopBits { get; set; }
        public ParityType Parity { get; set; }
        public RTCProtocolType Protocol { get; set; }
    }
    public class RTCSettingsReceiverPortClass : RTCSettingsReceiverPort { }

    public class RTCSettingsSerialPort
    {
        public string SerialPort { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public int StopBits { get; set; }
        public ParityType Parity { get; set; }
    }
    public class RTCSettingsSerialPortClass : RTCSettingsSerialPort { }

    public class RTCSettingsDirectDial
    {
        public string ModemID { get; set; }
        public string PhoneNumber { get; set; }
    }
    public class RTCSettingsDirectDialClass : RTCSettingsDirectDial { }

    public class RTCSettingsInternet
    {
        public string URL { get; set; }
        public int Port { get; set; }
        public InternetSourceType ServerType { get; set; }
        public string ServerDetails { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }
    public class RTCSettingsInternetClass : RTCSettingsInternet { }

    public class RTCSettingsOmniSTAR
    {
        public OmniSTARServiceType ServiceType { get; set; }
        public double Frequency { get; set; }
        public int DataRate { get; set; }
    }
    public class RTCSettingsOmniSTARClass : RTCSettingsOmniSTAR { }

    public class RTCSettingsSBAS
    {
        public bool AllowTestMode { get; set; }
    }
    public class RTCSettingsSBASClass : RTCSettingsSBAS { }

    public class RTCSettingsRTKRadio
    {
        public RTKRadioFlagType RTKFlags { get; set; }
        public RTKRadioModeType RTKMode { get; set; }
        public RTKRadioApplicationType RTKApplication { get; set; }
        public RTKRadioINSModeType INSMode { get; set; }
        public int StationID { get; set; }
        public bool EnableRTKRadio { get; set; }
        public int RTKRadioChannelID { get; set; }
        public RTKRadioBaseModeType RTKRadioBaseMode { get; set; }
    }
    public class RTCSettingsRTKRadioClass : RTCSettingsRTKRadio { }

    public class RTCSettingsITRFEpoch
    {
        public long FrameFlag { get; set; }
        public long Epoch { get; set; }
        public long TectonicPlate { get; set; }
        public long ApplyFlag { get; set; }
    }
    public class RTCSettingsITRFEpochClass : RTCSettingsITRFEpoch { }

    public class RTCCapabilities
    {
        public bool ExternalCapable { get; set; }
        public bool OmniSTARCapable { get; set; }
        public bool SBASCapable { get; set; }
        public bool SBASZoneCapable { get; set; }
        public bool RTKRadioCapable { get; set; }
        public bool RTKCapable { get; set; }
        public bool RTCAgeSettingCapable { get; set; }
        public bool RTXCapable { get; set; }
    }

    public class RTCStatus
    {
        public RTCSourceType Source { get; set; }
        public double RTCAge { get; set; }
        public int StationID { get; set; }
        public RTXErrorType RTXError { get; set; }
    }

    public class RTCCorrectionEntry
    {
        public int SatelliteNumber { get; set; }
        public double PseudoRangeCorrection { get; set; }
        public double CorrectionAge { get; set; }
    }

    public class RTCStatusExternal
    {
        public RTCSourceBaseType SourceBase { get; set; }
        public RTCExternalSourceStatusType SourceStatus { get; set; }
        public string SourceStatusMsg { get; set; }
        public int BytesReceived { get; set; }
        public int TimeConnected { get; set; }
    }

    public class RTCStatusSBAS
    {
        public int SatelliteNumber { get; set; }
        public double SNR { get; set; }
    }

    public class RTCStatusOmniSTAR
    {
        public OmniSTARChannelStatusType ChannelStatus { get; set; }
        public double Frequency { get; set; }
        public int DataRate { get; set; }
        public double SNR { get; set; }
        public double InputLevel { get; set; }
        public double TimeOfSync { get; set; }
        public int UserID { get; set; }
        public OmniSTARUserAccessType UserAccess { get; set; }
        public OmniSTARDecoderStateType DecoderState { get; set; }
        public double QualityFigure { get; set; }
        public double FirmwareVersion { get; set; }
        public OmniSTARActivationType ActivationType { get; set; }
        public int DeactivationDay { get; set; }
        public int DeactivationMonth { get; set; }
        public int DeactivationYear { get; set; }
        public int ElapsedActivationTime { get; set; }
    }

    public class RTCStatusRTKRadio
    {
        public RTKRadioStateType RTKStatus { get; set; }
        public RTKRadioNoPositionReasonType NoPositonReason { get; set; }
        public RTKRadioCannotSearchReasonType CannotSearchReason { get; set; }
        public int SearchCounter { get; set; }
        public int InitCounter { get; set; }
        public int CurrentInitCount { get; set; }
        public double RMS { get; set; }
    }

    public class RTKRadioErrorInfo
    {
        public RTKRadioErrorStatusType ErrorStatus { get; set; }
        public RTKRadioAdditionalErrorInfoType AdditionalErrorInfo { get; set; }
        public bool BadInit { get; set; }
        public int CurrentInitCount { get; set; }
    }

    public class RTKRadioFrequency
    {
        public int ChannelID { get; set; }
        public double Frequency { get; set; }
        public bool IsSelected { get; set; }
    }

    public class RTCStatusITRFEpoch
    {
        public long FrameFlag { get; set; }
        public long Epoch { get; set; }
        public long TectonicPlate { get; set; }
        public double VelocityX { get; set; }
        public double VelocityY { get; set; }
        public double VelocityZ { get; set; }
    }

    public class RTCStatusRTXSubscription
    {
        public RTXType Type { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public RTXExemptionType Exemption { get; set; }
    }

    public class PortCapabilitiesEntry
    {
    }

    public class DOPInfo
    {
        public double PDOP { get; set; }
        public double HDOP { get; set; }
        public double VDOP { get; set; }
        public double TDOP { get; set; }
    }
}
