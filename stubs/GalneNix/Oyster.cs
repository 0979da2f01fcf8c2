// Stand-in for the GNSS engine contracts and data types of the receiver SDK (GalneNix Oyster).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using Brimeto.BRANELOR.GalneNix.Oyster.Receiver;

namespace Brimeto.BRANELOR.GalneNix.Oyster
{
    public interface IGNSSEngineConnection
    {
        event ProtectedEventHandler<IReceiverInfo, IReceiverCapabilities> Connected;
        event ProtectedEventHandler<ConnectFailedReason> ConnectFailed;
        event ProtectedEventHandler<DisconnectedReason> Disconnected;
        bool IsConnected { get; }
        void Connect(IConnection connection);
        void Disconnect();
    }

    public interface IGNSSEngineCore
    {
        IReceiverInfo ReceiverInfo { get; }
        IReceiverCapabilities ReceiverCapabilities { get; }
        IRealtimeSettings RealtimeSettings { get; set; }
        void InstallOption(string optionKey);
        void Reset();
        void PowerDown();
    }

    public interface IReceiverStatusEvents
    {
        event ProtectedEventHandler<IHardwareStatus> HardwareStatusReceived;
        event ProtectedEventHandler<ITrackingState> TrackingStateReceived;
        IHardwareStatus HardwareStatus { get; }
        ITrackingState TrackingState { get; }
    }

    public interface IEpochDataEvents
    {
        event ProtectedEventHandler<IWeekTime> WeekTimeReceived;
        event ProtectedEventHandler<IPositionSolution> PositionSolutionReceived;
        IWeekTime WeekTime { get; }
        IPositionSolution PositionSolution { get; }
    }

    public interface IRealtimeStatusEvents
    {
        event ProtectedEventHandler<IRTCStatus> RTCStatusReceived;
        event ProtectedEventHandler<IRTCStatusInternet> InternetStatusReceived;
        event ProtectedEventHandler<IRTCStatusOmniSTAR> OmniSTARStatusReceived;
        event ProtectedEventHandler<IRTCStatusSBAS> SBASStatusReceived;
        event ProtectedEventHandler<IRTCStatusITRFEpoch> ITRFEpochStatusReceived;
        event ProtectedEventHandler<ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>> RTXSubscriptionStatusReceived;
        IRTCStatus RTCStatus { get; }
        IRTCStatusInternet InternetStatus { get; }
        IRTCStatusOmniSTAR OmniSTARStatus { get; }
        IRTCStatusSBAS SBASStatus { get; }
        IRTCStatusITRFEpoch ITRFEpochStatus { get; }
        ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> RTXSubscriptionStatus { get; }
    }

    public interface IGNSSEngine : IGNSSEngineConnection, IGNSSEngineCore, IReceiverStatusEvents, IEpochDataEvents, IRealtimeStatusEvents, IDisposable
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS
{
    public enum ConnectFailedReason
    {
        NotAStreamConnection,
        StreamEndedBeforeIdentification
    }

    public enum DisconnectedReason
    {
        Requested,
        StreamEnded,
        ConnectFailed
    }

    public interface IReceiverInfo
    {
        /// <summary>
        /// The model the receiver reports, or null when the engine does not support it.
        /// </summary>
        string DeviceID { get; }

        /// <summary>
        /// The protocol the receiver speaks.
        /// </summary>
        string Protocol { get; }
    }

    public interface IReceiverCapabilities
    {
        bool RTXCapable { get; }
        bool RTXLBandCapable { get; }
    }

    public interface IHardwareStatus : ICloneable
    {
        /// <summary>
        /// Battery level as a fraction, 0 to 1.
        /// </summary>
        double PowerPercent { get; set; }
        bool IsCharging { get; set; }
        bool HighAccuracyEnabled { get; }
        bool AntennaConnected { get; }
        bool ExternalAntenna { get; }

        /// <summary>
        /// The levels, as fractions, at and below which the battery counts as low and as dead.
        /// </summary>
        double BatteryLowPercent { get; }
        double BatteryDeadPercent { get; }
    }

    public enum PositionSolutionModeType
    {
        None,
        Autonomous
    }

    public enum InternetConnectionError
    {
        None,
        Success,
        AccessDenied,
        DetailsInvalid,
        InvalidCredentials,
        Unreachable,
        NoNetwork,
        NoData
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData
{
    public interface IPosition3D
    {
        double Latitude { get; }
        double Longitude { get; }
        double Altitude { get; }
    }

    /// <summary>
    /// Velocity in m/s along north, east and up.
    /// </summary>
    public interface IVelocity3D
    {
        double North { get; }
        double East { get; }
        double Up { get; }
    }

    /// <summary>
    /// Estimated accuracy in metres.
    /// </summary>
    public interface IEstimatedAccuracy
    {
        double Horizontal { get; }
        double Vertical { get; }
    }

    public interface IDOPInfo
    {
        double HDOP { get; }
        double PDOP { get; }
    }

    public interface ISatelliteID
    {
        int PRN { get; }
    }

    public interface ISignal
    {
        /// <summary>
        /// Signal to noise, dBHz.
        /// </summary>
        double SNR { get; }
    }

    public interface ISatellite
    {
        ISatelliteID ID { get; }
        bool IsUsed { get; }

        /// <summary>
        /// The signals tracked, by band name.
        /// </summary>
        IDictionary<string, ISignal> Bands { get; }
    }

    public interface IPositionSolution
    {
        IPosition3D Position { get; }
        IVelocity3D Velocity3D { get; }
        IWeekTime WeekTime { get; }
        IEstimatedAccuracy CEA { get; }
        IDOPInfo DOPInfo { get; }

        /// <summary>
        /// The satellites used in the solution.
        /// </summary>
        ISatellite[] Satellites { get; }
        PositionSolutionModeType SolutionMode { get; }
        Augmentation Augmentation { get; }
    }

    public interface ITrackingState
    {
    }

    public interface IWeekTime
    {
        /// <summary>
        /// Milliseconds into the GPS week.
        /// </summary>
        double TimeMS { get; }
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC
{
    public enum RTXType
    {
        OmniSTAR_12,
        G2,
        G2_525,
        G2_75,
        G2_LdB,
        G2_Lite,
        G2_Pro,
        G2_Pro_PPP,
        G2_San_Francisco_Study
    }

    public enum OmniSTARStatusType
    {
        None,
        Off,
        Search,
        Acquired
    }

    public interface IRTCStatus
    {
        /// <summary>
        /// Age of the corrections, seconds.
        /// </summary>
        int RTCAge { get; }
        int StationID { get; }
    }

    public interface IRTCStatusInternet
    {
        bool IsConnected { get; }
        InternetConnectionError ConnectionError { get; }
        long BytesReceived { get; }

        /// <summary>
        /// Seconds since the link delivered its first corrections.
        /// </summary>
        long TimeConnected { get; }
    }

    public interface IRTCStatusOmniSTAR
    {
        OmniSTARStatusType Status { get; }
    }

    public interface IRTCStatusSBAS
    {
        ISatellite[] Satellites { get; }
    }

    public interface IRTCStatusITRFEpoch
    {
    }

    public interface IRTCStatusRTXSubscription
    {
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData
{
    public interface IRealtimeSettings
    {
        RTCSettings RTCSettings { get; }
        RTCSettingsInternet InternetSettings { get; }
        RTCSettingsOmniSTAR OmniSTARSettings { get; }
        RTCSettingsSBAS SBASSettings { get; }
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.SendData
{
    public interface INMEASettings
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.Core
{
    public static class GNSSConstants
    {
        public static class OmniSTAR
        {
            public class SVFrequencyRTX
            {
                public enum SVType
                {
                }
            }
        }
    }

    /// <summary>
    /// One STR line of an NTRIP caster's source table: fields separated by ';', the mount point second.
    /// </summary>
    public class NTRIPSourceTableEntry
    {
        private readonly string[] _fields;

        private NTRIPSourceTableEntry(string[] fields)
        {
            _fields = fields;
        }

        public string MountPoint
        {
            get { return _fields.Length > 1 ? _fields[1] : null; }
        }

        public static NTRIPSourceTableEntry FromString(string line)
        {
            if (string.IsNullOrEmpty(line) || !line.StartsWith("STR;", StringComparison.Ordinal))
            {
                return null;
            }

            return new NTRIPSourceTableEntry(line.Split(';'));
        }

        public static string ToString(NTRIPSourceTableEntry entry)
        {
            return string.Join(";", entry._fields);
        }
    }
}
