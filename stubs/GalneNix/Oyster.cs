// Stand-in for the GNSS engine contracts and data types of the receiver SDK (GalneNix Oyster).
using System;
using System.Collections.ObjectModel;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;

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
    }

    public interface IReceiverCapabilities
    {
    }

    public interface IHardwareStatus : ICloneable
    {
        /// <summary>
        /// Battery level as a fraction, 0 to 1.
        /// </summary>
        double PowerPercent { get; set; }
        bool IsCharging { get; set; }
        bool HighAccuracyEnabled { get; }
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

    public interface IPositionSolution
    {
        IPosition3D Position { get; }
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

    public interface IRTCStatus
    {
    }

    public interface IRTCStatusInternet
    {
    }

    public interface IRTCStatusOmniSTAR
    {
    }

    public interface IRTCStatusSBAS
    {
    }

    public interface IRTCStatusITRFEpoch
    {
    }

    public interface IRTCStatusRTXSubscription
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData
{
    public interface IRealtimeSettings
    {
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
