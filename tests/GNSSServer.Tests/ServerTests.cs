/*
 * Integration tests that run GNSSServer.exe under mono as a child process and talk to it through
 * the client library's GNSSReceiver or a bare TcpClient. Each test instance gets its own temporary
 * folder holding the replay file. The same folder is handed to the server through its environment,
 * so the server's log lands where ServerLog reads it. Tests start the server through
 * StartListeningServer, which polls that log until the server reports it is listening, and only
 * then connect. Dispose kills every process recorded in _servers, waits for each to exit and
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GNSSServerProxy;
using GNSSServerProxy.ActiveGNSS;
using Xunit;

namespace GNSSServer.Tests
{
    /// <summary>
    /// The server program on its fixed loopback port with the client library. Every test that
    /// starts a server is in this class, so no two servers of this project run at once.
    /// </summary>
    public class ServerTests : IDisposable
    {
        // Two epochs: GGA, GSA, GSV and RMC each.
        const string Replay =
            "$GPGGA,101500.00,5230.1200,N,01322.5000,E,2,07,1.1,40.2,M,39.0,M,,*51\n" +
            "$GNGSA,A,3,3,6,9,12,19,24,28,,,,,,1.8,1.1,1.4*1B\n" +
            "$GPGSV,2,1,08,03,62,048,44,06,41,121,40,09,27,233,37,12,55,301,43*70\n" +
            "$GPGSV,2,2,08,17,18,077,33,19,33,160,38,24,12,285,30,28,47,022,41*7F\n" +
            "$GPRMC,101500.00,A,5230.1200,N,01322.5000,E,1.4,29.5,130326,,,A*65\n" +
            "$GPGGA,101501.00,5230.1260,S,01322.5060,W,1,07,1.1,40.5,M,39.0,M,,*5B\n";

        /// <summary>
        /// A new GUID per test instance, so files from one test never meet another's.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "gnss-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each started process is kept here so that Dispose can end it even when a test fails
        /// midway.
        /// </summary>
        readonly List<Process> _servers = new List<Process>();

        public ServerTests()
        {
            Directory.CreateDirectory(_folder);
            // The first test points the receiver's ReplayFile at this file.
            File.WriteAllText(Path.Combine(_folder, "replay.nmea"), Replay);
            // The client library logs under the documents folder too.
            Environment.SetEnvironmentVariable("COREDLL_CSIDL_5", _folder);
        }

        public void Dispose()
        {
            foreach (Process server in _servers)
            {
                // The next test's server binds the same port: wait until this one has let go of it.
                if (!server.HasExited)
                {
                    server.Kill();
                    // WaitForExit returns false after 15 s rather than throwing, so Dispose still
                    // goes on to the next process and to deleting the folder.
                    server.WaitForExit(15000);
                }
                server.Dispose();
            }
            // Recursive, so the server's log subfolder goes too.
            Directory.Delete(_folder, true);
        }

        string ServerLog
        {
            get
            {
                // Until the server has written its log there is no file, and the empty string
                // makes every Contains poll simply false.
                string path = Path.Combine(_folder, "GNSSServer", "GNSSServer.log");
                if (!File.Exists(path))
                    return "";
                // FileShare.ReadWrite lets the test open the log while the running server still
                // holds it open for writing.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Polls every 50 ms. The condition is tested before the elapsed time, so a condition that
        /// turns true on the last poll still passes; otherwise the Assert fails the test with
        /// "timed out". The default limit is 15 s.
        /// </summary>
        static void WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
                Thread.Sleep(50);
            }
        }

        Process StartServer()
        {
            // GNSSServer.exe is looked for in the folder of the test assembly.
            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(Path.GetDirectoryName(typeof(ServerTests).Assembly.Location), "GNSSServer.exe"));
            info.UseShellExecute = false;
            // The same folder the test process itself uses from the constructor on, so server and
            // client files meet under _folder.
            info.EnvironmentVariables["COREDLL_CSIDL_5"] = _folder;
            info.EnvironmentVariables["XDG_RUNTIME_DIR"] = _folder;
            info.EnvironmentVariables["GNSS_REPLAY_INTERVAL_MS"] = "100";
            Process server = Process.Start(info);
            // Recorded before the caller waits on it, so a server whose start times out is still
            // killed in Dispose.
            _servers.Add(server);
            return server;
        }

        Process StartListeningServer()
        {
            Process server = StartServer();
            // Clients connect only after this line appears in the log.
            WaitFor(() => ServerLog.Contains("Server is listening"));
            return server;
        }

        [Fact]
        public void ClientGetsThePositionsOfTheReplayFile()
        {
            StartListeningServer();
            List<PositionVelocity> positions = new List<PositionVelocity>();
            List<Constellation> constellations = new List<Constellation>();
            using (GNSSReceiver receiver = new GNSSReceiver())
            {
                // Both lists are locked here and in the waits below, since the events and the
                // polling test thread may run on different threads.
                receiver.OnPosition += (position) => { lock (positions) positions.Add(position); };
                receiver.OnConstellation += (constellation) => { lock (constellations) constellations.Add(constellation); };

                receiver.ReplayFile = Path.Combine(_folder, "replay.nmea");
                string message;
                // The receiver library's licence check refuses: no key is made anywhere.
                Assert.False(receiver.Authorize("AAAA", out message));
                // The refusal still carries a message, which shows the call reached an answer.
                Assert.False(string.IsNullOrEmpty(message));

                receiver.Connect();
                // The replay holds two epochs, so two of each are awaited before disconnecting.
                WaitFor(() => { lock (positions) return positions.Count == 2; });
                WaitFor(() => { lock (constellations) return constellations.Count == 2; });
                receiver.Disconnect();
            }

            // GGA gives ddmm.mmmm: 5230.1200 N is 52 + 30.12/60 = 52.502 degrees, and 01322.5000 E
            // is 13 + 22.5/60 = 13.375. Each is compared to 9 decimal places.
            Assert.Equal(52 + 30.12 / 60, positions[0].Position.Latitude, 9);
            Assert.Equal(13 + 22.5 / 60, positions[0].Position.Longitude, 9);
            Assert.Equal(40.2, positions[0].Position.Altitude, 9);
            Assert.Equal(7, positions[0].InUseSVCount);
            Assert.True(positions[0].Position.IsValid);
            // The first GGA carries fix quality 2, which is expected to come out as a code
            // correction.
            Assert.Equal(CorrectionType.CorrectionType_Code, positions[0].CorrectionType);
            // RMC speed is 1.4 knots; 1.4 × 1852 / 3600 ≈ 0.7202 m/s.
            Assert.Equal(1.4 * 1852 / 3600, positions[0].Velocity.VelocityMS, 9);
            // The second GGA is S and W, so both coordinates turn negative: −(52 + 30.126/60) ≈
            // −52.5021.
            Assert.Equal(-(52 + 30.126 / 60), positions[1].Position.Latitude, 9);
            Assert.Equal(-(13 + 22.506 / 60), positions[1].Position.Longitude, 9);

            Constellation first = constellations[0];
            // The GSA lists seven satellites (3, 6, 9, 12, 19, 24, 28) with PDOP 1.8.
            Assert.Equal(7, first.SatellitesUsed);
            Assert.Equal(1.8, first.DOPInfo.PDOP);
            // The two GSV sentences announce 8 satellites, four per sentence.
            Assert.Equal(8, first.SatelliteDetails.Count);
            // Satellite 17 sits in the second GSV at elevation 18, azimuth 077 and SNR 33. It is
            // missing from the GSA, so it is not used, while satellite 3 is listed there and is.
            SVDetails sv17 = first.SatelliteDetails.Single(sv => sv.SatelliteNumber == 17);
            // The $GP talker maps to GPS.
            Assert.Equal(SystemType.SystemType_GPS, sv17.System);
            Assert.Equal(18.0, sv17.Elevation);
            Assert.Equal(77.0, sv17.Azimuth);
            Assert.Equal(33.0, (double)sv17.SNRs.GetValue(0));
            Assert.False(sv17.IsUsed);
            Assert.True(first.SatelliteDetails.Single(sv => sv.SatelliteNumber == 3).IsUsed);
        }

        /// <summary>
        /// Settings sent by the client are applied to the receiver, and the client then holds what
        /// the receiver holds.
        /// </summary>
        [Fact]
        public void SettingsReachTheReceiverAndComeBack()
        {
            StartListeningServer();
            using (GNSSReceiver receiver = new GNSSReceiver())
            {
                RealtimeSettings settings = new RealtimeSettings();
                settings.RTCSettings.Source = RTCSourceType.RTCSourceType_DirectDial;
                settings.ReceiverPortSettings = new RTCSettingsReceiverPort { ReceiverPort = ReceiverPortType.ReceiverPortType_BluetoothPort2, BaudRate = 38400 };
                settings.InternetSettings = new RTCSettingsInternet("localhost", 40000, InternetSourceType.InternetSourceType_NTRIP, "MOUNT", "user", "secret");
                settings.OmniSTARSettings = new RTCSettingsOmniSTAR { ServiceType = OmniSTARServiceType.OmniSTARServiceType_HP, Frequency = 1557.8615, DataRate = 1200 };
                settings.SBASSettings = new RTCSettingsSBAS { AllowTestMode = true };
                settings.RTKRadioSettings = new RTCSettingsRTKRadio { RTKFlags = RTKRadioFlagType.RTKRadioFlagType_UseCMRFromStationOnly, StationID = 250, EnableRTKRadio = true, RTKRadioChannelID = 5 };
                settings.ITRFEpochSettings = new RTCSettingsITRFEpoch(2, 2010, 0, 1);
                // Every part of the settings gets a value other than its default, so each assert
                // below can tell a value that came through from one left unset.
                receiver.RealtimeSettings = settings;
                receiver.ReceiverSettings = new ReceiverSettings { ConnectionName = "field", MinimumElevationAngleMask = 10, MinimumSNRMask = 30 };

                // Read back through the same properties that were just set.
                RealtimeSettings held = receiver.RealtimeSettings;
                Assert.Equal(RTCSourceType.RTCSourceType_DirectDial, held.RTCSettings.Source);
                Assert.Equal(ReceiverPortType.ReceiverPortType_BluetoothPort2, held.ReceiverPortSettings.ReceiverPort);
                Assert.Equal(38400, held.ReceiverPortSettings.BaudRate);
                Assert.Equal(40000, held.InternetSettings.Port);
                Assert.Equal(OmniSTARServiceType.OmniSTARServiceType_HP, held.OmniSTARSettings.ServiceType);
                Assert.Equal(1557.8615, held.OmniSTARSettings.Frequency);
                Assert.Equal(1200, held.OmniSTARSettings.DataRate);
                Assert.True(held.SBASSettings.AllowTestMode);
                Assert.Equal(RTKRadioFlagType.RTKRadioFlagType_UseCMRFromStationOnly, held.RTKRadioSettings.RTKFlags);
                Assert.Equal(250, held.RTKRadioSettings.StationID);
                Assert.True(held.RTKRadioSettings.EnableRTKRadio);
                Assert.Equal(2, held.ITRFEpochSettings.FrameFlag);
                Assert.Equal(2010, held.ITRFEpochSettings.Epoch);
                Assert.Equal("field", receiver.ReceiverSettings.ConnectionName);
                Assert.Equal(10, receiver.ReceiverSettings.MinimumElevationAngleMask);
            }
        }

        /// <summary>
        /// A client that is killed leaves its socket closed without a word; the server notices the
        /// close and serves the next client.
        /// </summary>
        [Fact]
        public void NextClientIsServedAfterAClientIsKilled()
        {
            StartListeningServer();
            // A bare socket on the server's fixed port. Disposing it at once closes the connection
            // without any packet being sent.
            using (TcpClient killed = new TcpClient())
                killed.Connect("127.0.0.1", 504);
            // Up to 30 s, longer than the default, for the server to log that it saw the close.
            WaitFor(() => ServerLog.Contains("Client: disconnected."), 30000);
            using (GNSSReceiver receiver = new GNSSReceiver())
            {
                string message;
                Assert.False(receiver.Authorize("AAAA", out message));
                // The refusal must not be the timeout message, which shows the server answered the
                // new client rather than hanging on the killed one.
                Assert.NotEqual("The connection to the server has timed out.", message);
            }
        }

        [Fact]
        public void SecondServerExits()
        {
            StartListeningServer();

            // Both servers get the same folder, so the second one's words end up in the one log
            // read below.
            Process second = StartServer();

            // The second process must end by itself within 15 s while the first keeps running.
            Assert.True(second.WaitForExit(15000));
            Assert.Contains("already running", ServerLog);
        }

        [Fact]
        public void TerminateWithTheServerGuidStopsTheServer()
        {
            Process server = StartListeningServer();
            using (GNSSReceiver receiver = new GNSSReceiver())
            {
                // A random GUID, which does not match the server's terminate GUID, so this packet
                // must leave the server running.
                receiver.Connection.Send(PacketFrame.ToTerminatePacket(Guid.NewGuid()));
                // Still served: the answer to Connect arrives.
                receiver.Connect();
                // Checked once Connect has returned, so the server has handled the earlier packet
                // by then.
                Assert.False(server.HasExited);

                // This time the terminate packet carries the server's own GUID.
                receiver.Connection.Send(PacketFrame.ToTerminatePacket(new Guid(PacketFrame.TERMINATE_SERVER_GUID)));
                Assert.True(server.WaitForExit(15000));
                // The client sees the server's end of the socket close and lets its connection go.
                WaitFor(() => receiver.Connection == null);
            }
            // Read after the process has exited, so the log holds its last line.
            Assert.Contains("Server has finished.", ServerLog);
        }
    }
}
