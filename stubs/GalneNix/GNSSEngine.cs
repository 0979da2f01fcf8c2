// Stand-in for the receiver SDK's GNSS engine: reads NMEA sentences from the connection's stream and raises its events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
using Brimeto.BRANELOR.GalneNix.CoralReef.Gnss.Engine;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using Brimeto.BRANELOR.GalneNix.Oyster.Receiver;
using log4net;

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS
{
    /// <summary>
    /// Identifies the receiver from its <c>$PGLNX,ID,model</c> sentence (a model outside
    /// SupportedModels connects with a null DeviceID), then turns GGA into position solutions, RMC
    /// into week times, GSV into tracking states and
    /// <c>$PGLNX,HW,percent,charging,highAccuracy[,antennaConnected,externalAntenna]</c> into
    /// hardware statuses. A solution takes its satellites, PDOP and accuracy from the GSA, GSV and
    /// GST sentences since the previous GGA, and its velocity and date from the last RMC. Its
    /// augmentation and the correction statuses follow from the GGA fix quality (2 DGPS, 4 RTK
    /// fixed, 5 RTK float) and the realtime settings the engine was handed. No option code can be
    /// installed, and a receiver reports no RTX subscription unless a test sets one. Events are raised on the engine's reader thread; a stream that ends raises
    /// Disconnected.
    /// </summary>
    public class GNSSEngine : IGNSSEngine
    {
        public static readonly ICollection<string> SupportedModels = new HashSet<string> { "PUCK-L1", "PUCK-L1L2", "PG200", "R2" };

        private static readonly ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> NoSubscriptions =
            new ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>(new Dictionary<RTXType, IRTCStatusRTXSubscription>());

        private readonly object _sync = new object();
        private Stream _session;
        private string _model;
        private Epoch _epoch = new Epoch();
        private DateTime? _date;
        private Velocity3DData _velocity = new Velocity3DData();
        private DateTime? _internetLinkedSince;

        public event ProtectedEventHandler<IReceiverInfo, IReceiverCapabilities> Connected;
        public event ProtectedEventHandler<ConnectFailedReason> ConnectFailed;
        public event ProtectedEventHandler<DisconnectedReason> Disconnected;
        public event ProtectedEventHandler<IHardwareStatus> HardwareStatusReceived;
        public event ProtectedEventHandler<ITrackingState> TrackingStateReceived;
        public event ProtectedEventHandler<IWeekTime> WeekTimeReceived;
        public event ProtectedEventHandler<IPositionSolution> PositionSolutionReceived;
        public event ProtectedEventHandler<IRTCStatus> RTCStatusReceived;
        public event ProtectedEventHandler<IRTCStatusInternet> InternetStatusReceived;
        public event ProtectedEventHandler<IRTCStatusOmniSTAR> OmniSTARStatusReceived;
        public event ProtectedEventHandler<IRTCStatusSBAS> SBASStatusReceived;
        public event ProtectedEventHandler<IRTCStatusITRFEpoch> ITRFEpochStatusReceived;
        public event ProtectedEventHandler<ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>> RTXSubscriptionStatusReceived;

        public bool IsConnected { get; private set; }
        public IReceiverInfo ReceiverInfo { get; private set; }
        public IReceiverCapabilities ReceiverCapabilities { get; private set; }
        public IHardwareStatus HardwareStatus { get; private set; }
        public ITrackingState TrackingState { get; private set; }
        public IWeekTime WeekTime { get; private set; }
        public IPositionSolution PositionSolution { get; private set; }
        public IRTCStatus RTCStatus { get; private set; }
        public IRTCStatusInternet InternetStatus { get; private set; }
        public IRTCStatusOmniSTAR OmniSTARStatus { get; private set; }
        public IRTCStatusSBAS SBASStatus { get; private set; }
        public IRTCStatusITRFEpoch ITRFEpochStatus { get; private set; }
        public ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> RTXSubscriptionStatus { get; private set; }
        public IRealtimeSettings RealtimeSettings { get; set; } = new RealtimeSettings();

        public void Connect(IConnection connection)
        {
            var streamConnection = connection as StreamConnection;
            if (streamConnection == null || !streamConnection.Stream.CanRead)
            {
                ConnectFailed.Publish(ConnectFailedReason.NotAStreamConnection);
                Disconnected.Publish(DisconnectedReason.ConnectFailed);
                return;
            }

            var stream = streamConnection.Stream;
            lock (_sync)
            {
                Clear();
                _session = stream;
            }

            new Thread(() => Read(stream)) { IsBackground = true, Name = "GNSSEngine" }.Start();
        }

        /// <summary>
        /// Stops reading the current stream, which the caller still owns, and raises Disconnected.
        /// </summary>
        public void Disconnect()
        {
            if (EndSession(null))
            {
                Disconnected.Publish(DisconnectedReason.Requested);
            }
        }

        /// <summary>
        /// An option code is a licence, and none can be had here: every code is refused, and the
        /// RTX subscriptions, still none, are reported again.
        /// </summary>
        public void InstallOption(string optionKey)
        {
            LogManager.GetLogger(typeof(GNSSEngine)).Warn("Option code refused");
            if (IsConnected)
            {
                RTXSubscriptionStatusReceived.Publish(RTXSubscriptionStatus);
            }
        }

        /// <summary>
        /// Only tests call this: a subscription is a purchase, so nothing in the app, the example or
        /// this stand-in sets one. Adds a subscription to those of the connected receiver and reports
        /// them; the next connection starts again with none.
        /// </summary>
        public void SetRTXSubscription(RTXType type, DateTime? startDate, DateTime? endDate)
        {
            if (IsConnected)
            {
                var subscriptions = new Dictionary<RTXType, IRTCStatusRTXSubscription>(RTXSubscriptionStatus);
                subscriptions[type] = new RTCStatusRTXSubscriptionData { StartDate = startDate, EndDate = endDate };
                RTXSubscriptionStatus = new ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>(subscriptions);
                RTXSubscriptionStatusReceived.Publish(RTXSubscriptionStatus);
            }
        }

        public void Reset()
        {
            Send("PGLNX,RESET");
        }

        public void PowerDown()
        {
            Send("PGLNX,OFF");
        }

        public void Dispose()
        {
            EndSession(null);
        }

        void Read(Stream stream)
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null && IsCurrent(stream))
                {
                    var fields = NmeaSentence.Parse(line);
                    if (fields != null)
                    {
                        Handle(fields);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ArgumentNullException) when (!IsCurrent(stream))
            {
                // Mono's FileStream closed by Disconnect under a read on this thread.
            }

            bool identified = IsConnected;
            if (EndSession(stream))
            {
                if (!identified)
                {
                    ConnectFailed.Publish(ConnectFailedReason.StreamEndedBeforeIdentification);
                }

                Disconnected.Publish(identified ? DisconnectedReason.StreamEnded : DisconnectedReason.ConnectFailed);
            }
        }

        void Handle(string[] fields)
        {
            string kind = fields[0].StartsWith("P", StringComparison.Ordinal) ? fields[0] + "," + (fields.Length > 1 ? fields[1] : "") : fields[0].Substring(2);

            if (kind == "PGLNX,ID")
            {
                if (!IsConnected && fields.Length > 2)
                {
                    _model = fields[2];
                    var info = new ReceiverInfoData(SupportedModels.Contains(fields[2]) ? fields[2] : null);
                    var capabilities = new ReceiverCapabilitiesData();
                    ReceiverInfo = info;
                    ReceiverCapabilities = capabilities;
                    RTXSubscriptionStatus = NoSubscriptions;
                    IsConnected = true;
                    Connected.Publish(info, capabilities);
                    RTXSubscriptionStatusReceived.Publish(NoSubscriptions);
                }

                return;
            }

            // Until the receiver has identified itself its data is not trusted.
            if (!IsConnected)
            {
                return;
            }

            switch (kind)
            {
                case "GGA":
                    var epoch = _epoch;
                    _epoch = new Epoch();
                    var solution = Solve(fields, epoch);
                    if (solution != null)
                    {
                        PositionSolution = solution;
                        PositionSolutionReceived.Publish(solution);
                        ReportCorrections(fields, solution, epoch);
                    }
                    break;
                case "RMC":
                    var weekTime = NmeaSentence.ParseRMC(fields);
                    if (weekTime != null)
                    {
                        WeekTime = weekTime;
                        WeekTimeReceived.Publish(weekTime);
                        _date = NmeaSentence.ParseDate(fields);
                        _velocity = NmeaSentence.ParseVelocity(fields);
                    }
                    break;
                case "GSA":
                    _epoch.AddUsed(fields);
                    break;
                case "GST" when fields.Length > 8 && fields[6].Length > 0:
                    _epoch.Horizontal = Math.Sqrt(Math.Pow(NmeaSentence.ToDouble(fields, 6), 2) + Math.Pow(NmeaSentence.ToDouble(fields, 7), 2));
                    _epoch.Vertical = NmeaSentence.ToDouble(fields, 8);
                    break;
                case "GSV":
                    _epoch.AddInView(fields);
                    var tracking = new TrackingStateData { SatellitesInView = NmeaSentence.ToInt(fields, 3) };
                    TrackingState = tracking;
                    TrackingStateReceived.Publish(tracking);
                    break;
                case "PGLNX,HW":
                    var hardware = new HardwareStatusData
                    {
                        PowerPercent = NmeaSentence.ToDouble(fields, 2) / 100d,
                        IsCharging = NmeaSentence.ToInt(fields, 3) == 1,
                        HighAccuracyEnabled = NmeaSentence.ToInt(fields, 4) == 1,
                        AntennaConnected = fields.Length <= 5 || NmeaSentence.ToInt(fields, 5) == 1,
                        ExternalAntenna = NmeaSentence.ToInt(fields, 6) == 1
                    };
                    HardwareStatus = hardware;
                    HardwareStatusReceived.Publish(hardware);
                    break;
            }
        }

        /// <summary>
        /// The solution of a GGA with a fix (quality 0 gives none).
        /// </summary>
        IPositionSolution Solve(string[] f, Epoch epoch)
        {
            int quality = NmeaSentence.ToInt(f, 6);
            if (f.Length < 10 || quality == 0)
            {
                return null;
            }

            double hdop = NmeaSentence.ToDouble(f, 8);
            var satellites = epoch.Used.Count > 0
                ? epoch.Used.Select(prn => epoch.Satellite(prn)).ToArray()
                : Enumerable.Range(0, NmeaSentence.ToInt(f, 7)).Select(i => (ISatellite)new SatelliteData(0, true, double.NaN)).ToArray();

            // Without a GST sentence the accuracy is the DOP times a range error typical of the fix.
            double rangeError = quality == 4 ? 0.02 : quality == 5 ? 0.3 : quality == 2 ? 1.0 : 4.0;
            var accuracy = double.IsNaN(epoch.Horizontal)
                ? new EstimatedAccuracyData { Horizontal = hdop * rangeError, Vertical = epoch.Vdop * rangeError }
                : new EstimatedAccuracyData { Horizontal = epoch.Horizontal, Vertical = epoch.Vertical };

            return new PositionSolutionData
            {
                Position = new Position3DData
                {
                    // The engine reports angles in radians, as the SDK's positions hold them.
                    Latitude = NmeaSentence.Angle(f[2], f[3] == "S") * Math.PI / 180,
                    Longitude = NmeaSentence.Angle(f[4], f[5] == "W") * Math.PI / 180,
                    Altitude = NmeaSentence.ToDouble(f, 9)
                },
                Velocity3D = _velocity,
                WeekTime = NmeaSentence.WeekTimeOf(_date ?? DateTime.UtcNow.Date, f[1]),
                CEA = accuracy,
                DOPInfo = new DOPInfoData { HDOP = hdop, PDOP = epoch.Pdop },
                Satellites = satellites,
                SolutionMode = PositionSolutionModeType.Autonomous,
                Augmentation = Augment(quality)
            };
        }

        /// <summary>
        /// The source corrections are taken from: the primary one, else the backup.
        /// </summary>
        RTCSourceType CorrectionSource()
        {
            var settings = RealtimeSettings != null ? RealtimeSettings.RTCSettings : null;
            if (settings == null)
            {
                return RTCSourceType.None;
            }

            if (settings.Source == RTCSourceType.None && settings.BackupSource == RTCBackupSourceType.SBAS)
            {
                return RTCSourceType.SBAS;
            }

            return settings.Source;
        }

        Augmentation Augment(int quality)
        {
            bool corrected = quality == 2 || quality == 4 || quality == 5;
            var source = CorrectionSource();
            var augmentation = new Augmentation
            {
                Solution = quality == 2 ? Augmentation.SolutionType.Code : quality == 5 ? Augmentation.SolutionType.Float : quality == 4 ? Augmentation.SolutionType.Fixed : Augmentation.SolutionType.Automatic,
                Engine = quality == 4 || quality == 5 ? Augmentation.EngineType.RTK : quality == 2 ? (source == RTCSourceType.SBAS ? Augmentation.EngineType.SBAS : Augmentation.EngineType.NonRTK) : Augmentation.EngineType.None,
                Frequency = _model == "PUCK-L1L2" ? Augmentation.FrequencyType.SingleBand | Augmentation.FrequencyType.DualBand : Augmentation.FrequencyType.SingleBand,
                Occupation = Augmentation.OccupationType.Unknown
            };

            if (corrected)
            {
                switch (source)
                {
                    case RTCSourceType.InternetNTRIP: augmentation.Source = Augmentation.SourceType.InternetRTX; break;
                    case RTCSourceType.OmniSTAR: augmentation.Source = Augmentation.SourceType.OmniSTAR; break;
                    case RTCSourceType.SBAS: augmentation.Source = Augmentation.SourceType.SBAS; break;
                }
            }

            return augmentation;
        }

        /// <summary>
        /// Reports the correction status of a solution: its age and base station, the internet
        /// link when corrections come over NTRIP (linked while corrected fixes with an age arrive),
        /// OmniSTAR acquired or searching, and the SBAS satellites in view when SBAS is set.
        /// </summary>
        void ReportCorrections(string[] f, IPositionSolution solution, Epoch epoch)
        {
            bool corrected = solution.Augmentation.Solution != Augmentation.SolutionType.Automatic;
            if (corrected)
            {
                var rtc = new RTCStatusData { RTCAge = (int)Math.Round(NmeaSentence.ToDouble(f, 13)), StationID = NmeaSentence.ToInt(f, 14) };
                RTCStatus = rtc;
                RTCStatusReceived.Publish(rtc);
            }

            var settings = RealtimeSettings;
            var source = CorrectionSource();
            if (source == RTCSourceType.InternetNTRIP)
            {
                bool linked = corrected && f.Length > 13 && f[13].Length > 0;
                if (!linked)
                {
                    _internetLinkedSince = null;
                }
                else if (_internetLinkedSince == null)
                {
                    _internetLinkedSince = DateTime.UtcNow;
                }

                var internet = new RTCStatusInternetData
                {
                    IsConnected = linked,
                    ConnectionError = linked ? InternetConnectionError.Success : InternetConnectionError.None,
                    TimeConnected = linked ? (long)(DateTime.UtcNow - _internetLinkedSince.Value).TotalSeconds : 0
                };
                InternetStatus = internet;
                InternetStatusReceived.Publish(internet);
            }
            else if (source == RTCSourceType.OmniSTAR)
            {
                var omniSTAR = new RTCStatusOmniSTARData { Status = corrected ? OmniSTARStatusType.Acquired : OmniSTARStatusType.Search };
                OmniSTARStatus = omniSTAR;
                OmniSTARStatusReceived.Publish(omniSTAR);
            }

            if (settings != null && settings.SBASSettings != null)
            {
                var sbas = new RTCStatusSBASData { Satellites = epoch.InView.Keys.Where(IsSbas).Select(prn => epoch.Satellite(prn)).ToArray() };
                SBASStatus = sbas;
                SBASStatusReceived.Publish(sbas);
            }
        }

        /// <summary>
        /// SBAS satellites are numbered 33 to 64 in NMEA, 120 to 158 by their PRN.
        /// </summary>
        static bool IsSbas(int prn)
        {
            return (prn >= 33 && prn <= 64) || (prn >= 120 && prn <= 158);
        }

        bool IsCurrent(Stream stream)
        {
            lock (_sync)
            {
                return _session == stream;
            }
        }

        /// <summary>
        /// Ends the current session, or only the given one when it is still current; false when
        /// there was nothing to end.
        /// </summary>
        bool EndSession(Stream stream)
        {
            lock (_sync)
            {
                if (_session == null || (stream != null && _session != stream))
                {
                    return false;
                }

                _session = null;
                Clear();
                return true;
            }
        }

        void Clear()
        {
            IsConnected = false;
            ReceiverInfo = null;
            ReceiverCapabilities = null;
            HardwareStatus = null;
            TrackingState = null;
            WeekTime = null;
            PositionSolution = null;
            RTCStatus = null;
            InternetStatus = null;
            OmniSTARStatus = null;
            SBASStatus = null;
            RTXSubscriptionStatus = null;
            _model = null;
            _epoch = new Epoch();
            _date = null;
            _velocity = new Velocity3DData();
            _internetLinkedSince = null;
        }

        void Send(string body)
        {
            Stream stream;
            lock (_sync)
            {
                stream = _session;
            }

            if (stream != null && stream.CanWrite)
            {
                var bytes = Encoding.ASCII.GetBytes(NmeaSentence.Format(body) + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    internal class ReceiverInfoData : IReceiverInfo
    {
        public ReceiverInfoData(string deviceId)
        {
            DeviceID = deviceId;
        }

        public string DeviceID { get; private set; }

        public string Protocol
        {
            get { return "NMEA"; }
        }
    }

    /// <summary>
    /// The stand-in receivers take no RTX corrections.
    /// </summary>
    internal class ReceiverCapabilitiesData : IReceiverCapabilities
    {
        public bool RTXCapable
        {
            get { return false; }
        }

        public bool RTXLBandCapable
        {
            get { return false; }
        }
    }

    internal class HardwareStatusData : IHardwareStatus
    {
        public double PowerPercent { get; set; }
        public bool IsCharging { get; set; }
        public bool HighAccuracyEnabled { get; set; }
        public bool AntennaConnected { get; set; }
        public bool ExternalAntenna { get; set; }

        public double BatteryLowPercent
        {
            get { return 0.2; }
        }

        public double BatteryDeadPercent
        {
            get { return 0.05; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    internal class TrackingStateData : ITrackingState
    {
        public int SatellitesInView { get; set; }
    }

    /// <summary>
    /// What the GSA, GSV and GST sentences between two GGA sentences tell.
    /// </summary>
    internal class Epoch
    {
        public readonly List<int> Used = new List<int>();
        public readonly Dictionary<int, double> InView = new Dictionary<int, double>();
        public double Pdop = double.NaN;
        public double Vdop = double.NaN;
        public double Horizontal = double.NaN;
        public double Vertical = double.NaN;

        public void AddUsed(string[] f)
        {
            for (int i = 3; i < 15 && i < f.Length; i++)
            {
                int prn = NmeaSentence.ToInt(f, i);
                if (prn > 0 && !Used.Contains(prn))
                {
                    Used.Add(prn);
                }
            }

            if (f.Length > 17 && f[15].Length > 0 && f[17].Length > 0)
            {
                Pdop = NmeaSentence.ToDouble(f, 15);
                Vdop = NmeaSentence.ToDouble(f, 17);
            }
        }

        public void AddInView(string[] f)
        {
            for (int i = 4; i < f.Length; i += 4)
            {
                int prn = NmeaSentence.ToInt(f, i);
                if (prn > 0)
                {
                    InView[prn] = i + 3 < f.Length && f[i + 3].Length > 0 ? NmeaSentence.ToDouble(f, i + 3) : double.NaN;
                }
            }
        }

        public ISatellite Satellite(int prn)
        {
            double snr;
            return new SatelliteData(prn, Used.Contains(prn), InView.TryGetValue(prn, out snr) ? snr : double.NaN);
        }
    }

    internal class SatelliteData : ISatellite, ISatelliteID
    {
        public SatelliteData(int prn, bool isUsed, double snr)
        {
            PRN = prn;
            IsUsed = isUsed;
            Bands = new Dictionary<string, ISignal>();
            if (!double.IsNaN(snr))
            {
                Bands["L1"] = new SignalData { SNR = snr };
            }
        }

        public int PRN { get; private set; }
        public bool IsUsed { get; private set; }
        public IDictionary<string, ISignal> Bands { get; private set; }

        public ISatelliteID ID
        {
            get { return this; }
        }
    }

    internal class SignalData : ISignal
    {
        public double SNR { get; set; }
    }

    internal class Position3DData : IPosition3D
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
    }

    internal class Velocity3DData : IVelocity3D
    {
        public double North { get; set; }
        public double East { get; set; }
        public double Up { get; set; }
    }

    internal class EstimatedAccuracyData : IEstimatedAccuracy
    {
        public double Horizontal { get; set; }
        public double Vertical { get; set; }
    }

    internal class DOPInfoData : IDOPInfo
    {
        public double HDOP { get; set; }
        public double PDOP { get; set; }
    }

    internal class PositionSolutionData : IPositionSolution
    {
        public IPosition3D Position { get; set; }
        public IVelocity3D Velocity3D { get; set; }
        public IWeekTime WeekTime { get; set; }
        public IEstimatedAccuracy CEA { get; set; }
        public IDOPInfo DOPInfo { get; set; }
        public ISatellite[] Satellites { get; set; }
        public PositionSolutionModeType SolutionMode { get; set; }
        public Augmentation Augmentation { get; set; }
    }

    internal class RTCStatusData : IRTCStatus
    {
        public int RTCAge { get; set; }
        public int StationID { get; set; }
    }

    internal class RTCStatusInternetData : IRTCStatusInternet
    {
        public bool IsConnected { get; set; }
        public InternetConnectionError ConnectionError { get; set; }
        public long BytesReceived { get; set; }
        public long TimeConnected { get; set; }
    }

    internal class RTCStatusOmniSTARData : IRTCStatusOmniSTAR
    {
        public OmniSTARStatusType Status { get; set; }
    }

    internal class RTCStatusSBASData : IRTCStatusSBAS
    {
        public ISatellite[] Satellites { get; set; }
    }

    internal class RTCStatusRTXSubscriptionData : IRTCStatusRTXSubscription
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Gnss.Engine
{
    /// <summary>
    /// NMEA 0183 sentences: <c>$fields*hh</c>, hh the XOR of the characters between '$' and '*'.
    /// </summary>
    internal static class NmeaSentence
    {
        static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);
        const int LeapSeconds = 18;

        /// <summary>
        /// The comma-separated fields of a sentence with a valid checksum, else null.
        /// </summary>
        public static string[] Parse(string line)
        {
            line = line.Trim();
            int star = line.LastIndexOf('*');
            if (!line.StartsWith("$", StringComparison.Ordinal) || star < 0 || star + 3 != line.Length)
            {
                return null;
            }

            var body = line.Substring(1, star - 1);
            int checksum;
            if (!int.TryParse(line.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out checksum) || checksum != Checksum(body))
            {
                return null;
            }

            var fields = body.Split(',');
            return fields[0].Length >= 5 ? fields : null;
        }

        public static string Format(string body)
        {
            return string.Format(CultureInfo.InvariantCulture, "${0}*{1:X2}", body, Checksum(body));
        }

        static int Checksum(string body)
        {
            int sum = 0;
            foreach (char c in body)
            {
                sum ^= c;
            }

            return sum;
        }

        public static IWeekTime ParseRMC(string[] f)
        {
            DateTime utc;
            if (f.Length < 10 || f[1].Length < 6 || !DateTime.TryParseExact(f[9] + f[1].Substring(0, 6), "ddMMyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out utc))
            {
                return null;
            }

            return WeekTimeOf(utc.Date, f[1]);
        }

        /// <summary>
        /// The UTC date of an RMC sentence, or null.
        /// </summary>
        public static DateTime? ParseDate(string[] f)
        {
            DateTime date;
            return f.Length >= 10 && DateTime.TryParseExact(f[9], "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// The velocity of an RMC sentence: speed in knots along the course over ground.
        /// </summary>
        public static Velocity3DData ParseVelocity(string[] f)
        {
            double speed = ToDouble(f, 7) * 1852d / 3600d;
            double course = ToDouble(f, 8) * Math.PI / 180d;
            return new Velocity3DData { North = speed * Math.Cos(course), East = speed * Math.Sin(course) };
        }

        /// <summary>
        /// The GPS week time of a UTC date and an hhmmss.ss time of day.
        /// </summary>
        public static IWeekTime WeekTimeOf(DateTime date, string time)
        {
            TimeSpan timeOfDay;
            if (time.Length < 6 || !TimeSpan.TryParseExact(time.Substring(0, 6), "hhmmss", CultureInfo.InvariantCulture, out timeOfDay))
            {
                timeOfDay = TimeSpan.Zero;
            }

            double fraction = time.Length > 6 ? ToDouble(new[] { "0" + time.Substring(6) }, 0) : 0;
            double ms = (date.Date.Add(timeOfDay).AddSeconds(LeapSeconds + fraction) - GpsEpoch).TotalMilliseconds;
            return new WeekTimeData { TimeMS = ms % TimeSpan.FromDays(7).TotalMilliseconds };
        }

        /// <summary>
        /// ddmm.mmmm or dddmm.mmmm to signed degrees.
        /// </summary>
        public static double Angle(string value, bool negative)
        {
            double raw = ToDouble(new[] { value }, 0);
            double degrees = Math.Floor(raw / 100);
            double result = degrees + (raw - degrees * 100) / 60;
            return negative ? -result : result;
        }

        public static int ToInt(string[] f, int index)
        {
            int value;
            return index < f.Length && int.TryParse(f[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static double ToDouble(string[] f, int index)
        {
            double value;
            return index < f.Length && double.TryParse(f[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        class WeekTimeData : IWeekTime
        {
            public double TimeMS { get; set; }
        }
    }
}
