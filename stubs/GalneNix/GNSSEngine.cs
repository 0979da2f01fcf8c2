// Stand-in for the receiver SDK's GNSS engine: reads NMEA sentences from the connection's stream and raises its events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
using Brimeto.BRANELOR.GalneNix.CoralReef.Gnss.Engine;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS
{
    /// <summary>
    /// Identifies the receiver from its <c>$PGLNX,ID,model</c> sentence (a model outside
    /// SupportedModels connects with a null DeviceID), then turns GGA into position solutions, RMC
    /// into week times, GSV into tracking states and <c>$PGLNX,HW,percent,charging,highAccuracy</c>
    /// into hardware statuses. Events are raised on the engine's reader thread; a stream that ends
    /// raises Disconnected.
    /// </summary>
    public class GNSSEngine : IGNSSEngine
    {
        public static readonly ICollection<string> SupportedModels = new HashSet<string> { "PUCK-L1", "PUCK-L1L2" };

        private readonly object _sync = new object();
        private Stream _session;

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
        public IRealtimeSettings RealtimeSettings { get; set; }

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

        public void InstallOption(string optionKey)
        {
            Send("PGLNX,OPT," + optionKey);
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
                    var info = new ReceiverInfoData(SupportedModels.Contains(fields[2]) ? fields[2] : null);
                    var capabilities = new ReceiverCapabilitiesData();
                    ReceiverInfo = info;
                    ReceiverCapabilities = capabilities;
                    IsConnected = true;
                    Connected.Publish(info, capabilities);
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
                    var solution = NmeaSentence.ParseGGA(fields);
                    if (solution != null)
                    {
                        PositionSolution = solution;
                        PositionSolutionReceived.Publish(solution);
                    }
                    break;
                case "RMC":
                    var weekTime = NmeaSentence.ParseRMC(fields);
                    if (weekTime != null)
                    {
                        WeekTime = weekTime;
                        WeekTimeReceived.Publish(weekTime);
                    }
                    break;
                case "GSV":
                    var tracking = new TrackingStateData { SatellitesInView = NmeaSentence.ToInt(fields, 3) };
                    TrackingState = tracking;
                    TrackingStateReceived.Publish(tracking);
                    break;
                case "PGLNX,HW":
                    var hardware = new HardwareStatusData
                    {
                        PowerPercent = NmeaSentence.ToDouble(fields, 2) / 100d,
                        IsCharging = NmeaSentence.ToInt(fields, 3) == 1,
                        HighAccuracyEnabled = NmeaSentence.ToInt(fields, 4) == 1
                    };
                    HardwareStatus = hardware;
                    HardwareStatusReceived.Publish(hardware);
                    break;
            }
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
    }

    internal class ReceiverCapabilitiesData : IReceiverCapabilities
    {
    }

    internal class HardwareStatusData : IHardwareStatus
    {
        public double PowerPercent { get; set; }
        public bool IsCharging { get; set; }
        public bool HighAccuracyEnabled { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    internal class TrackingStateData : ITrackingState
    {
        public int SatellitesInView { get; set; }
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

        public static IPositionSolution ParseGGA(string[] f)
        {
            // Fix quality 0 means no position.
            if (f.Length < 10 || ToInt(f, 6) == 0)
            {
                return null;
            }

            return new PositionSolutionData
            {
                Position = new Position3DData
                {
                    Latitude = Angle(f[2], f[3] == "S"),
                    Longitude = Angle(f[4], f[5] == "W"),
                    Altitude = ToDouble(f, 9)
                }
            };
        }

        public static IWeekTime ParseRMC(string[] f)
        {
            DateTime utc;
            if (f.Length < 10 || f[1].Length < 6 || !DateTime.TryParseExact(f[9] + f[1].Substring(0, 6), "ddMMyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out utc))
            {
                return null;
            }

            double fraction = f[1].Length > 6 ? ToDouble(new[] { "0" + f[1].Substring(6) }, 0) : 0;
            double ms = (utc.AddSeconds(LeapSeconds + fraction) - GpsEpoch).TotalMilliseconds;
            return new WeekTimeData { TimeMS = ms % TimeSpan.FromDays(7).TotalMilliseconds };
        }

        /// <summary>
        /// ddmm.mmmm or dddmm.mmmm to signed degrees.
        /// </summary>
        static double Angle(string value, bool negative)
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

        class Position3DData : IPosition3D
        {
            public double Latitude { get; set; }
            public double Longitude { get; set; }
            public double Altitude { get; set; }
        }

        class PositionSolutionData : IPositionSolution
        {
            public IPosition3D Position { get; set; }
        }

        class WeekTimeData : IWeekTime
        {
            public double TimeMS { get; set; }
        }
    }
}
