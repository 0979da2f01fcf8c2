// Stand-in for the receiver library's GNSSReceiver (a COM component driving a GNSS device): replays NMEA sentences from a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Interop.ActiveGNSS
{
    /// <summary>
    /// A receiver whose device is an NMEA file (GGA, RMC, GSA, GSV). Connect opens the file named
    /// by ReplayFile, else by the environment variable GNSS_REPLAY_FILE, else replay.nmea beside
    /// this assembly, and raises one device time, position and constellation per epoch (a GGA
    /// sentence and what follows it), every GNSS_REPLAY_INTERVAL_MS milliseconds (default 1000).
    /// </summary>
    public class GNSSReceiver : IGNSSReceiver, IGNSSReceiverEvents_Event
    {
        const int LeapSeconds = 18;

        readonly object _access = new object();
        readonly object _logAccess = new object();
        Thread _replay;
        volatile bool _stop;
        StreamWriter _logFile;

        ConnectionStatus _connectionStatus = ConnectionStatus.ConnectionStatus_Idle;
        DeviceStatus _deviceStatus = DeviceStatus.DeviceStatus_Disconnected;
        LoggingStatusType _loggingStatus = LoggingStatusType.LoggingStatusType_Stopped;
        ReceiverSettings _receiverSettings = new ReceiverSettingsClass();
        RealtimeSettings _realtimeSettings = new RealtimeSettingsClass();

        public event IGNSSReceiverEvents_OnDeviceStatusEventHandler OnDeviceStatus;
        public event IGNSSReceiverEvents_OnAntennaStatusEventHandler OnAntennaStatus;
        public event IGNSSReceiverEvents_OnErrorStatusEventHandler OnErrorStatus;
        public event IGNSSReceiverEvents_OnReceiverStatusEventHandler OnReceiverStatus;
        public event IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler OnReceiverCapabilities;
        public event IGNSSReceiverEvents_OnReceiverSettingsEventHandler OnReceiverSettings;
        public event IGNSSReceiverEvents_OnDeviceTimeEventHandler OnDeviceTime;
        public event IGNSSReceiverEvents_OnPositionEventHandler OnPosition;
        public event IGNSSReceiverEvents_OnConstellationEventHandler OnConstellation;
        public event IGNSSReceiverEvents_OnRealtimeSettingsEventHandler OnRealtimeSettings;
        public event IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler OnRTCCapabilities;
        public event IGNSSReceiverEvents_OnRTCStatusEventHandler OnRTCStatus;
        public event IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler OnRTCCorrectionDetails;
        public event IGNSSReceiverEvents_OnOmniSTARStatusEventHandler OnOmniSTARStatus;
        public event IGNSSReceiverEvents_OnExternalStatusEventHandler OnExternalStatus;
        public event IGNSSReceiverEvents_OnSBASStatusEventHandler OnSBASStatus;
        public event IGNSSReceiverEvents_OnRTKRadioStatusEventHandler OnRTKRadioStatus;
        public event IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler OnRTKRadioErrorInfo;
        public event IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler OnRTKRadioFrequency;
        public event IGNSSReceiverEvents_OnITRFEpochStatusEventHandler OnITRFEpochStatus;
        public event IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler OnRTXSubscriptionStatus;
        public event IGNSSReceiverEvents_OnLoggingStatusEventHandler OnLoggingStatus;

        /// <summary>
        /// The version of this receiver library (the Interop.ActiveGNSS assembly).
        /// </summary>
        public string Version
        {
            get { return typeof(GNSSReceiver).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// The receiver library's licence check: this stand-in holds no licence and refuses every
        /// key.
        /// </summary>
        public bool Authorize(string AuthorizationData, out string ErrorMessage)
        {
            ErrorMessage = "Needs activation: no licence for this receiver library.";
            return false;
        }

        public void AddRecogniser(DeviceProtocolType Protocol) { }
        public void SetDataCollectorInfo(string ID, string SerialNumber) { }
        public void SetAntennaInfo(string AntennaCode, int AntennaID, double Height) { }
        public void SetPPAInfo(double BaselineLength, double ElevationMask, bool UseGLONASS) { }
        public void InstallRTXSubscription(string SubscriptionKey) { }

        public LoggingStatusType LoggingStatus { get { return _loggingStatus; } }
        public Array RTKRadioFrequencyList { get { return new double[0]; } }
        public string ReplayFile { get; set; }
        public TestModeDebugLevel DebugLevel { get; set; }
        public string DebugFile { get; set; }

        public ReceiverSettings ReceiverSettings
        {
            get { return _receiverSettings; }
            set
            {
                _receiverSettings = value ?? new ReceiverSettingsClass();
                if (OnReceiverSettings != null)
                    OnReceiverSettings(_receiverSettings, 0, null);
            }
        }

        public RealtimeSettings RealtimeSettings
        {
            get { return _realtimeSettings; }
            set
            {
                _realtimeSettings = value ?? new RealtimeSettingsClass();
                if (OnRealtimeSettings != null)
                    OnRealtimeSettings(_realtimeSettings, 0, null);
            }
        }

        public void Connect()
        {
            lock (_access)
            {
                if (_replay != null)
                    return;

                SetStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Connecting);
                string path = ReplayFile;
                if (string.IsNullOrEmpty(path))
                    path = Environment.GetEnvironmentVariable("GNSS_REPLAY_FILE");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetDirectoryName(typeof(GNSSReceiver).Assembly.Location), "replay.nmea");

                TextReader reader;
                try
                {
                    reader = new StreamReader(path);
                }
                catch (Exception ex)
                {
                    if (OnErrorStatus != null)
                        OnErrorStatus(ErrorStatus.ErrorStatus_ConnectFailed, ex.Message);
                    SetStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Disconnected);
                    return;
                }

                SetStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Connected);
                if (OnReceiverCapabilities != null)
                    OnReceiverCapabilities(new ReceiverCapabilities
                    {
                        ReceiverIdentification = "NMEA replay",
                        ReceiverVersion = Version,
                        GNSSCapable = true,
                        DeviceProtocol = DeviceProtocolType.DeviceProtocolType_NMEA,
                        AccuracyLevel = AccuracyLevel.AccuracyLevel_Metre
                    });
                if (OnAntennaStatus != null)
                    OnAntennaStatus(AntennaStatus.AntennaStatus_Connected);

                int interval;
                if (!int.TryParse(Environment.GetEnvironmentVariable("GNSS_REPLAY_INTERVAL_MS"), out interval))
                    interval = 1000;
                _stop = false;
                _replay = new Thread(() => Replay(reader, interval));
                _replay.IsBackground = true;
                _replay.Start();
            }
        }

        public void Disconnect()
        {
            lock (_access)
            {
                Thread replay = _replay;
                if (replay == null)
                    return;
                _stop = true;
                if (replay != Thread.CurrentThread)
                    replay.Join();
                _replay = null;
                SetStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Disconnected);
            }
        }

        /// <summary>
        /// Starts the replay again from the first sentence.
        /// </summary>
        public void Reset()
        {
            if (_replay == null)
                return;
            SetStatus(_connectionStatus, DeviceStatus.DeviceStatus_Resetting);
            Disconnect();
            Connect();
        }

        /// <summary>
        /// Writes every replayed sentence to the file until StopLogging.
        /// </summary>
        public void StartLogging(string Filename)
        {
            lock (_logAccess)
            {
                try
                {
                    _logFile = new StreamWriter(Filename, true);
                    _loggingStatus = LoggingStatusType.LoggingStatusType_Started;
                }
                catch (Exception)
                {
                    _logFile = null;
                    _loggingStatus = LoggingStatusType.LoggingStatusType_FileWriteError;
                }
            }
            if (OnLoggingStatus != null)
                OnLoggingStatus(_loggingStatus);
        }

        public void StopLogging()
        {
            lock (_logAccess)
            {
                if (_logFile != null)
                    _logFile.Dispose();
                _logFile = null;
                _loggingStatus = LoggingStatusType.LoggingStatusType_Stopped;
            }
            if (OnLoggingStatus != null)
                OnLoggingStatus(_loggingStatus);
        }

        void SetStatus(ConnectionStatus connectionStatus, DeviceStatus deviceStatus)
        {
            if (connectionStatus == _connectionStatus && deviceStatus == _deviceStatus)
                return;
            _connectionStatus = connectionStatus;
            _deviceStatus = deviceStatus;
            if (OnDeviceStatus != null)
                OnDeviceStatus(connectionStatus, deviceStatus);
        }

        #region Replay

        /// <summary>
        /// What the sentences of one epoch tell.
        /// </summary>
        class Epoch
        {
            public TimeSpan Time;
            public int Quality;
            public double Latitude, Longitude, Altitude, HDOP = -1, PDOP = -1, VDOP = -1;
            public int SatelliteCount;
            public bool VelocityValid;
            public double Speed, Course;
            public readonly List<int> Used = new List<int>();
            public readonly List<SVDetails> Satellites = new List<SVDetails>();
        }

        DateTime _date = DateTime.UtcNow.Date;

        void Replay(TextReader reader, int interval)
        {
            using (reader)
            {
                Epoch epoch = null;
                string line;
                while (!_stop && (line = reader.ReadLine()) != null)
                {
                    string[] fields = Sentence(line);
                    if (fields == null)
                    {
                        // A GGA line with a bad checksum still ends the epoch before it.
                        if (epoch != null && line.Split(',')[0].EndsWith("GGA"))
                        {
                            if (!Raise(epoch, interval))
                                return;
                            epoch = null;
                        }
                        continue;
                    }
                    lock (_logAccess)
                        if (_logFile != null)
                            _logFile.WriteLine(line.Trim());

                    string type = fields[0].Length >= 5 ? fields[0].Substring(fields[0].Length - 3) : "";
                    if (type == "GGA")
                    {
                        if (epoch != null && !Raise(epoch, interval))
                            return;
                        epoch = new Epoch();
                        ReadGGA(fields, epoch);
                    }
                    else if (epoch != null && type == "RMC")
                        ReadRMC(fields, epoch);
                    else if (epoch != null && type == "GSA")
                        ReadGSA(fields, epoch);
                    else if (epoch != null && type == "GSV")
                        ReadGSV(fields, epoch);
                }
                if (epoch != null && !_stop)
                    Raise(epoch, 0);
            }
        }

        /// <summary>
        /// The fields of a sentence with a good checksum (the talker and type first), else null.
        /// </summary>
        static string[] Sentence(string line)
        {
            line = line.Trim();
            int star = line.LastIndexOf('*');
            if (!line.StartsWith("$") || star < 0 || star + 3 > line.Length)
                return null;
            int sum = 0;
            for (int i = 1; i < star; i++)
                sum ^= line[i];
            int given;
            if (!int.TryParse(line.Substring(star + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out given) || given != sum)
                return null;
            return line.Substring(1, star - 1).Split(',');
        }

        static double Number(string[] fields, int index)
        {
            double value;
            if (index < fields.Length && double.TryParse(fields[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return double.NaN;
        }

        /// <summary>
        /// A latitude or longitude (d)ddmm.mmmm with its hemisphere letter, in degrees.
        /// </summary>
        static double Angle(string[] fields, int index)
        {
            double value = Number(fields, index);
            if (double.IsNaN(value))
                return value;
            double degrees = Math.Floor(value / 100);
            degrees += (value - degrees * 100) / 60;
            string hemisphere = index + 1 < fields.Length ? fields[index + 1] : "";
            return hemisphere == "S" || hemisphere == "W" ? -degrees : degrees;
        }

        static TimeSpan Time(string field)
        {
            double value;
            if (!double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return TimeSpan.Zero;
            int hhmmss = (int)value;
            return new TimeSpan(0, hhmmss / 10000, hhmmss / 100 % 100, hhmmss % 100) + TimeSpan.FromSeconds(value - hhmmss);
        }

        static void ReadGGA(string[] f, Epoch epoch)
        {
            epoch.Time = Time(f.Length > 1 ? f[1] : "");
            epoch.Latitude = Angle(f, 2);
            epoch.Longitude = Angle(f, 4);
            double quality = Number(f, 6);
            epoch.Quality = quality > 0 ? (int)quality : 0;
            epoch.SatelliteCount = double.IsNaN(Number(f, 7)) ? 0 : (int)Number(f, 7);
            epoch.HDOP = double.IsNaN(Number(f, 8)) ? -1 : Number(f, 8);
            epoch.Altitude = Number(f, 9);
        }

        void ReadRMC(string[] f, Epoch epoch)
        {
            epoch.VelocityValid = f.Length > 2 && f[2] == "A";
            epoch.Speed = Number(f, 7) * 1852.0 / 3600.0;
            epoch.Course = Number(f, 8);
            DateTime date;
            if (f.Length > 9 && DateTime.TryParseExact(f[9], "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
                _date = date.Date;
        }

        static void ReadGSA(string[] f, Epoch epoch)
        {
            for (int i = 3; i < 15 && i < f.Length; i++)
            {
                double prn = Number(f, i);
                if (!double.IsNaN(prn))
                    epoch.Used.Add((int)prn);
            }
            epoch.PDOP = Number(f, 15);
            epoch.HDOP = double.IsNaN(Number(f, 16)) ? epoch.HDOP : Number(f, 16);
            epoch.VDOP = Number(f, 17);
        }

        static void ReadGSV(string[] f, Epoch epoch)
        {
            SystemType system;
            switch (f[0].Substring(0, 2))
            {
                case "GP": system = SystemType.SystemType_GPS; break;
                case "GL": system = SystemType.SystemType_GLONASS; break;
                case "GA": system = SystemType.SystemType_Galileo; break;
                case "GB":
                case "BD": system = SystemType.SystemType_BeiDou; break;
                case "GQ": system = SystemType.SystemType_QZSS; break;
                default: system = SystemType.SystemType_Unknown; break;
            }
            for (int i = 4; i < f.Length; i += 4)
            {
                double prn = Number(f, i);
                if (double.IsNaN(prn))
                    continue;
                double snr = Number(f, i + 3);
                SVDetails sv = new SVDetails();
                sv.SatelliteNumber = (int)prn;
                // NMEA numbers SBAS satellites 33 to 64 among the GPS ones.
                sv.IsSBAS = system == SystemType.SystemType_GPS && prn >= 33 && prn <= 64;
                sv.System = sv.IsSBAS ? SystemType.SystemType_SBAS : system;
                sv.Elevation = double.IsNaN(Number(f, i + 1)) ? 0 : Number(f, i + 1);
                sv.Azimuth = double.IsNaN(Number(f, i + 2)) ? 0 : Number(f, i + 2);
                sv.IsTracked = !double.IsNaN(snr);
                sv.SNRL1 = double.IsNaN(snr) ? 0 : snr;
                sv.IsHealthy = true;
                epoch.Satellites.Add(sv);
            }
        }

        /// <summary>
        /// Raises the events of one epoch, then waits the interval. False when stopped meanwhile.
        /// </summary>
        bool Raise(Epoch epoch, int interval)
        {
            bool fix = epoch.Quality > 0 && !double.IsNaN(epoch.Latitude) && !double.IsNaN(epoch.Longitude);
            SetStatus(ConnectionStatus.ConnectionStatus_ReceivingData,
                fix ? DeviceStatus.DeviceStatus_CalculatingPositions : DeviceStatus.DeviceStatus_WaitingForSatellites);

            // GPS time runs ahead of UTC by the leap seconds; the week starts on Sunday.
            DateTime gpsTime = _date + epoch.Time + TimeSpan.FromSeconds(LeapSeconds);
            double timeOfWeek = (gpsTime - gpsTime.Date.AddDays(-(int)gpsTime.DayOfWeek)).TotalSeconds;
            if (OnDeviceTime != null)
                OnDeviceTime(new DeviceTime { TimeOfWeek = timeOfWeek, UTCOffset = LeapSeconds });

            PositionVelocity position = new PositionVelocity();
            position.Position.IsValid = fix;
            position.Position.Latitude = fix ? epoch.Latitude : 0;
            position.Position.Longitude = fix ? epoch.Longitude : 0;
            position.Position.Altitude = fix && !double.IsNaN(epoch.Altitude) ? epoch.Altitude : 0;
            position.InUseSVCount = epoch.SatelliteCount;
            position.CorrectionType = Correction(epoch.Quality);
            position.FrequencyMask = 1;
            position.TimeOfPosition = timeOfWeek;
            position.Velocity.IsValid = epoch.VelocityValid && !double.IsNaN(epoch.Speed);
            if (position.Velocity.IsValid)
            {
                double course = double.IsNaN(epoch.Course) ? 0 : epoch.Course;
                position.Velocity.VelocityMS = epoch.Speed;
                position.Velocity.Heading = course;
                position.Velocity.North = epoch.Speed * Math.Cos(course * Math.PI / 180);
                position.Velocity.East = epoch.Speed * Math.Sin(course * Math.PI / 180);
            }
            if (OnPosition != null)
                OnPosition(position);

            Constellation constellation = new Constellation();
            constellation.DOPInfo.PDOP = double.IsNaN(epoch.PDOP) ? -1 : epoch.PDOP;
            constellation.DOPInfo.HDOP = epoch.HDOP;
            constellation.DOPInfo.VDOP = double.IsNaN(epoch.VDOP) ? -1 : epoch.VDOP;
            constellation.DOPInfo.TDOP = -1;
            constellation.SatellitesUsed = epoch.Used.Count > 0 ? epoch.Used.Count : epoch.SatelliteCount;
            foreach (SVDetails sv in epoch.Satellites)
            {
                sv.IsUsed = epoch.Used.Contains(sv.SatelliteNumber);
                constellation.SatelliteDetails.Add(sv);
            }
            if (OnConstellation != null)
                OnConstellation(constellation);

            for (int waited = 0; waited < interval && !_stop; waited += 50)
                Thread.Sleep(Math.Min(50, interval - waited));
            return !_stop;
        }

        /// <summary>
        /// The correction of a GGA fix quality: 2 (DGPS) and 9 (SBAS) are code corrected, 3 (PPS)
        /// is P(Y) code, 4 and 5 (RTK fixed and float) are carrier corrected.
        /// </summary>
        static CorrectionType Correction(int quality)
        {
            switch (quality)
            {
                case 2:
                case 9: return CorrectionType.CorrectionType_Code;
                case 3: return CorrectionType.CorrectionType_PYCode;
                case 4:
                case 5: return CorrectionType.CorrectionType_SingleFreqCarrier;
                default: return CorrectionType.CorrectionType_Uncorrected;
            }
        }

        #endregion
    }
}
