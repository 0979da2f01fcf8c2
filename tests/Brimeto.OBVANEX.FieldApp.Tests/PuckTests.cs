/*
 * Connects receivers through the app's device catalog and position source, then checks what
 * reaches the screens, settings and forms. A paired device points either at an NMEA log file or at
 * a loopback socket. ConnectAndWatch plays a log file to its end and records each value the GNSS
 * status screen shows. With a LivePuck socket, the test writes sentences and reads the resulting
 * positions, headings and realtime reports. The connection workflow may refuse a request while the
 * previous one finishes, so LivePuck repeats Connect and Disconnect until the awaited state
 * arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// A puck chosen from the paired devices connects through PuckApp's workflow; the GNSS status
    /// screen shows what its NMEA log reports.
    /// </summary>
    public class PuckTests
    {
        /// <summary>
        /// A receiver identification, a status sentence, RMC, GSA, and a GGA with fix quality 4.
        /// Tests reuse Log[4] alone to send one more position.
        /// </summary>
        static readonly string[] Log =
        {
            Host.Nmea("PGLNX,ID,PUCK-L1L2"),
            Host.Nmea("PGLNX,HW,80,0,1"),
            Host.Nmea("GPRMC,123519,A,4807.038,N,01131.000,E,000.0,000.0,230394,003.1,W"),
            Host.Nmea("GPGSA,A,3,04,05,09,12,,,,,,,,,2.5,1.3,2.1"),
            Host.Nmea("GPGGA,123519,4807.038,N,01131.000,E,4,08,1.3,545.4,M,46.9,M,1.0,0021"),
        };

        /// <summary>
        /// Connects the paired device as the receiver list's host does, with the status screen
        /// open, and returns every value the screen showed until the log ended.
        /// </summary>
        List<string> ConnectAndWatch(string identifier, Action<BranelorPositionSource> watch)
        {
            // The catalog resolves the identifier through the device file that PairDevices wrote.
            var device = SimpleIoc.Default.GetInstance<IDeviceCatalog>().Create(identifier);
            var status = new GnssStatusViewModel();
            var source = new BranelorPositionSource { Device = device };
            var states = new BlockingCollection<ConnectionState>();
            // Subscribed before connecting, so the Connecting state is not missed.
            source.ConnectionStateChanged += states.Add;
            // Lets the test attach its own handlers before anything is received.
            watch(source);
            ApplicationController.Instance.PositionSource = source;
            // The screen reads the app's position source, so the source is set first.
            status.Initialize(null);
            // Reads the property by name through reflection and formats it as "name = value", the
            // form the asserts look for.
            Func<string, string> show = name => name + " = " + typeof(GnssStatusViewModel).GetProperty(name).GetValue(status);
            // The starting values are recorded first, since PropertyChanged reports only later
            // changes.
            var shown = new List<string> { show("RealtimeConfigName"), show("RealtimeSourceChoice1"), show("RealtimeSourceChoice2"), show("IsExternalSourceVisible") };
            status.PropertyChanged += (sender, e) => shown.Add(show(e.PropertyName));

            source.Connect();

            Assert.Equal(ConnectionState.Connecting, Host.Take(states));
            // The log file ends, so the app reports the lost connection; the state then reaches
            // Disconnected.
            Assert.Equal(TerraFlexStrings.ConnectionToExternalReceiverLost, Host.Take(Host.Alerts));
            while (Host.Take(states) != ConnectionState.Disconnected) { }
            status.Cleanup();
            source.Dispose();
            return shown;
        }

        [Fact]
        public void PuckFromTheDeviceListShowsItsStatus()
        {
            Host.Start();
            SettingsManager.Instance.MobileConfigurationID = null;
            // Sets antenna code "E" and a 1.5 m height before connecting. The puck replaces the
            // code, and the height stays.
            SettingsManager.Instance.AntennaTypeCode = "E";
            SettingsManager.Instance.AntennaHeight = 1.5;
            // The device's source is the log file, named relative to the host folder.
            Host.PairDevices(Tuple.Create("puck-1", "Puck 1", Host.LogFile(Log)));
            var positions = new BlockingCollection<GnssPosition>();

            var shown = ConnectAndWatch("puck-1", source => source.NewPosition += positions.Add);

            // ConnectionStatus shows the identified model while connected and Not connected after
            // the log ends.
            Assert.Contains("ConnectionStatus = PUCK-L1L2", shown);
            Assert.Contains("PowerPercent = 80%", shown);
            // 4807.038 is 48° + 7.038/60 = 48.1173°, and 01131.000 is 11° + 31/60 ≈ 11.51666667°.
            Assert.Contains("Latitude = 48.11730000°N", shown);
            Assert.Contains("Longitude = 11.51666667°E", shown);
            // 545.4 m from the GGA minus the 1.534 m antenna gives 543.866, shown as 543.87 m.
            Assert.Contains("Height = 543.87 m", shown);
            // The GSA lists four satellite numbers. Its PDOP of 2.5 and HDOP of 1.3 make up the
            // Dops value.
            Assert.Contains("SatellitesUsed = 4", shown);
            Assert.Contains("Dops = 2.5/1.3", shown);
            // Fix quality 4 shows as 3 cm.
            Assert.Contains("Accuracy = 3 cm", shown);
            Assert.Contains("ConnectionStatus = Not connected", shown);
            var position = Host.Take(positions);
            // Quality 4 from this dual-band model is a dual-band fixed solution.
            Assert.Equal(CorrectionStatus.Type.DualBandFixed, position.CorrectionStatus.TypeFlag);
            // The puck's own antenna replaced "E" (no internal antenna); its offset is in the height.
            Assert.Equal("PB", SettingsManager.Instance.AntennaTypeCode);
            // 1.534 is the 1.5 m entered plus the puck antenna's 0.034 m.
            Assert.Equal(545.4 - 1.534, position.AntennaAdjustedAltitude, 6);
        }

        [Fact]
        public void NtripConfigurationReachesTheEngineAndItsStatusShows()
        {
            Host.Start();
            var configuration = new FieldSystemConfiguration { ID = Guid.NewGuid(), Name = "Caster north" };
            var realtime = configuration.Settings.RealtimeConfiguration;
            // The internet source comes first and SBAS second, with a caster address, mount point
            // details and credentials.
            realtime.SourceChoice1 = RtcRealtimeSourceType.RtcRealtimeSourceExternal;
            realtime.SourceChoice2 = RtcRealtimeSourceType.SBAS;
            realtime.ExternalInternetConfiguration.Url = "http://127.0.0.1";
            realtime.ExternalInternetConfiguration.Port = 2101;
            realtime.ExternalInternetConfiguration.ServerDetails = "STR;MOUNT1;North";
            realtime.ExternalInternetConfiguration.UserID = "surveyor";
            realtime.ExternalInternetConfiguration.Password = "secret";
            // Stored and selected before connecting, so the engine is set up with it.
            ApplicationController.Instance.DataManager.StoreFieldSystemConfiguration(configuration);
            SettingsManager.Instance.MobileConfigurationID = configuration.ID;
            Host.PairDevices(Tuple.Create("puck-2", "Puck 2", Host.LogFile(Log)));
            var links = new BlockingCollection<RealtimeStatusExternal>();
            // A form's point with the correction status and realtime source fields.
            var correctionField = new EntryElement("Correction");
            var sourceField = new EntryElement("Source");
            // Auto-field handlers for point features write each position's correction status and
            // realtime source into their elements.
            var correction = new GnssCorrectionStatusAutoFieldHandler { GeometryType = GeometryType.Point };
            var realtimeSource = new RealtimeCorrectionSourceAutoFieldHandler { GeometryType = GeometryType.Point };
            correction.AddElement(correctionField);
            realtimeSource.AddElement(sourceField);

            var shown = ConnectAndWatch("puck-2", source =>
            {
                // All three handlers attach before Connect, so the log's positions reach them.
                source.RealtimeStatusExternalReceived += links.Add;
                source.NewPosition += correction.OnGnssPosition;
                source.NewPosition += realtimeSource.OnGnssPosition;
            });

            Assert.Contains("RealtimeConfigName = Caster north", shown);
            Assert.Contains("RealtimeSourceChoice1 = Internet", shown);
            Assert.Contains("RealtimeSourceChoice2 = Sbas", shown);
            Assert.Contains("RealtimeStatus = IN USE", shown);
            // The GGA's age of correction, 1.0, shows as the last correction.
            Assert.Contains(shown, line => line.StartsWith("LastCorrection = 1.0", StringComparison.Ordinal));
            Assert.Contains("RtxSubscriptionString = No subscription", shown);
            // The engine took the NTRIP source: its corrected fixes count as a live internet link.
            Host.Take(links);
            Assert.True(Host.Take(links).IsConnected);
            // Quality 4 over the internet source fills the form fields with the carrier-corrected
            // and internet texts.
            Assert.Equal(TerraFlexStrings.CarrierCorrected, correctionField.StringValue);
            Assert.Equal(TerraFlexStrings.Internet, sourceField.StringValue);
        }

        [Fact]
        public void DeviceThatCannotBeOpenedFailsAndStaysDisconnected()
        {
            Host.Start();
            // The log file does not exist in the host folder, so opening the device fails.
            Host.PairDevices(Tuple.Create("puck-3", "Puck 3", "file:missing.nmea"));
            var source = new BranelorPositionSource { Device = SimpleIoc.Default.GetInstance<IDeviceCatalog>().Create("puck-3") };
            var states = new BlockingCollection<ConnectionState>();
            source.ConnectionStateChanged += states.Add;
            ApplicationController.Instance.PositionSource = source;

            source.Connect();

            // A failed open gives a different alert from a lost connection.
            Assert.Equal(TerraFlexStrings.FailedToConnectToExternalReceiver, Host.Take(Host.Alerts));
            // States before Disconnected are skipped.
            while (Host.Take(states) != ConnectionState.Disconnected) { }
            Assert.False(source.IsConnected);
            source.Dispose();
        }
    
        /// <summary>
        /// A puck on a loopback socket, paired and connected as the receiver list's host does; it
        /// sends what the test hands it and stays connected until disposed.
        /// </summary>
        internal class LivePuck : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which is paired as the device's
            /// tcp address.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly TcpClient _client;
            private readonly BlockingCollection<ConnectionState> _states = new BlockingCollection<ConnectionState>();

            public LivePuck(string identifier, string model = "PUCK-L1L2")
            {
                _listener.Start();
                Host.PairDevices(Tuple.Create(identifier, "Puck", "tcp://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port));
                Source = new BranelorPositionSource { Device = SimpleIoc.Default.GetInstance<IDeviceCatalog>().Create(identifier) };
                Source.ConnectionStateChanged += _states.Add;
                ApplicationController.Instance.PositionSource = Source;
                Source.Connect();
                // The accepted socket shows that the app has opened the connection.
                var accept = _listener.AcceptTcpClientAsync();
                // The workflow refuses a request while it still finishes the last connection: asked again.
                for (int tries = 0; !accept.Wait(200); tries++)
                {
                    // 50 tries of 200 ms give about ten seconds before the test fails.
                    Assert.True(tries < 50, "the puck was not connected");
                    Source.Connect();
                }
                _client = accept.Result;
                // The identification is sent before waiting for Connected. The model string is
                // what the RTX theory varies.
                Send(Host.Nmea("PGLNX,ID," + model));
                while (Host.Take(_states) != ConnectionState.Connected) { }
            }

            public BranelorPositionSource Source { get; private set; }

            /// <summary>
            /// The stand-in engine behind the position source, for the subscriptions only a test sets.
            /// </summary>
            public GNSSEngine Engine
            {
                get
                {
                    // Reads the source's private static adapter, then the adapter's private
                    // engine. A renamed field makes GetField return null, and this line throws.
                    var adapter = typeof(BranelorPositionSource).GetField("_gnssEngine", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    return (GNSSEngine)typeof(GNSSEngineAdapter).GetField("_gnssEngine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adapter);
                }
            }

            public void Send(params string[] lines)
            {
                // Each line gets CRLF, the NMEA line ending, and all lines go out in one write.
                var bytes = Encoding.ASCII.GetBytes(string.Concat(lines.Select(line => line + "\r\n")));
                _client.GetStream().Write(bytes, 0, bytes.Length);
            }

            public void Dispose()
            {
                // The workflow refuses a request while it still finishes the connection: asked again.
                ConnectionState state;
                // Loops until a Disconnected state is taken. Any other state, or 200 ms of
                // silence, asks again.
                for (int tries = 0; !_states.TryTake(out state, 200) || state != ConnectionState.Disconnected; tries++)
                {
                    Assert.True(tries < 50, "not disconnected");
                    Source.Disconnect();
                }
                // The socket and listener close only after the app has disconnected.
                _client.Close();
                _listener.Stop();
                Source.Dispose();
            }
        }

        [Fact]
        public void RtxOptionCodeIsRefused()
        {
            Host.Start();
            using (var puck = new LivePuck("puck-4"))
            {
                var subscriptions = new BlockingCollection<RealtimeStatusRtx>();
                var rtx = new RtxSubscriptionViewModel();
                rtx.Initialize(null);
                puck.Source.RealtimeStatusRtxReceived += subscriptions.Add;

                rtx.SubscriptionKey = "RTX-CODE-1";
                rtx.SubmitSubscription();

                // The receiver rejects the key, so no subscription is active, and the typed key
                // stays in the field.
                Assert.Equal(RtxSubscriptionType.None, Host.Take(subscriptions).ActiveRTXSubscription);
                Assert.Equal(TerraFlexStrings.NoSubscription, rtx.SubscriptionTypeFriendlyName);
                Assert.Equal("RTX-CODE-1", rtx.SubscriptionKey);
                rtx.Cleanup();
            }
        }

        [Theory]
        [InlineData("R2", true)]
        [InlineData("PUCK-L1", false)]
        [InlineData("PG200", true)]
        public void RtxRowShowsOnlyForTheReceiversTheCodeNames(string model, bool shown)
        {
            Host.Start();
            // The identifier includes the model, so each case pairs its own device.
            using (new LivePuck("puck-8-" + model, model))
            {
                var settings = new SettingsViewModel();
                settings.Initialize(null);

                Assert.Equal(shown, settings.RtxSubscriptionElement.Visible);
                settings.Cleanup();
            }
        }

        [Fact]
        public void RtxSubscriptionSetByTheTestShowsItsDatesOrExpired()
        {
            Host.Start();
            using (var puck = new LivePuck("puck-9", "R2"))
            {
                var subscriptions = new BlockingCollection<RealtimeStatusRtx>();
                var rtx = new RtxSubscriptionViewModel();
                rtx.Initialize(null);
                var settings = new SettingsViewModel();
                settings.Initialize(null);
                puck.Source.RealtimeStatusRtxReceived += subscriptions.Add;
                // The receiver's report at its identification (no subscription) comes first.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => puck.Source.RealtimeStatusRtx != null, 10000));
                // One day in the past and one year ahead; the loops below match reports by these
                // exact end dates.
                var expired = DateTime.UtcNow.AddDays(-1);
                var valid = DateTime.UtcNow.AddYears(1);

                // An expired subscription grants nothing, but its dates show it expired.
                puck.Engine.SetRTXSubscription(RTXType.G2, expired.AddYears(-1), expired);
                RealtimeStatusRtx status;
                // Earlier reports may still be queued, so this takes reports until the one
                // carrying this end date.
                while ((status = Host.Take(subscriptions)).EndDate != expired) { }
                Assert.Equal(RtxSubscriptionType.None, status.ActiveRTXSubscription);
                Assert.Equal(TerraFlexStrings.ExpiredSubscription, rtx.SubscriptionTypeFriendlyName);
                Assert.Equal(expired, rtx.SubscriptionEndDate);
                // For an expired subscription the settings row shows no subscription, while the
                // subscription screen says expired.
                Assert.Equal(TerraFlexStrings.NoSubscription, settings.RtxSubscriptionElement.Value);

                // Now valid for a year. It becomes Standard, and both screens show the same
                // subscription name.
                puck.Engine.SetRTXSubscription(RTXType.G2, expired, valid);
                while ((status = Host.Take(subscriptions)).EndDate != valid) { }
                Assert.Equal(RtxSubscriptionType.Standard, status.ActiveRTXSubscription);
                Assert.Equal(TerraFlexStrings.CenterPoint, rtx.SubscriptionTypeFriendlyName);
                Assert.Equal(valid, rtx.SubscriptionEndDate);
                Assert.Equal(TerraFlexStrings.CenterPoint, settings.RtxSubscriptionElement.Value);
                settings.Cleanup();
                rtx.Cleanup();
            }
        }

        [Fact]
        public void AntennaChosenForThePuckAdjustsItsHeights()
        {
            Host.Start();
            // Metric, so the height entry is read in metres.
            SettingsManager.Instance.UnitSystem = UnitSystem.Metric;
            using (var puck = new LivePuck("puck-5"))
            {
                var positions = new BlockingCollection<GnssPosition>();
                puck.Source.NewPosition += positions.Add;
                var antenna = new AntennaSettingsViewModel();
                antenna.Initialize(null);

                // Only the puck's own antenna is offered for this model.
                Assert.Equal(new[] { "Puck L1L2 antenna" }, antenna.AntennaDefinitionsElement.StringChoices);
                antenna.MeasurementMethodsElement.Value = "1";
                // The antenna screen has a single EntryElement, which takes the 2.00 m height.
                antenna.Elements.OfType<EntryElement>().Single().Value = "2.00";
                antenna.Save();
                antenna.Cleanup();
                // A new GGA after saving carries the new antenna.
                puck.Send(Log[4]);

                Assert.Equal("PB", SettingsManager.Instance.AntennaTypeCode);
                Assert.Equal("1", SettingsManager.Instance.MeasurementMethodCode);
                var position = Host.Take(positions);
                Assert.Equal(2.0, position.AntennaHeight);
                // The 2.00 m is the long side of a right triangle with a 0.06 m leg: √(4 − 0.0036)
                // ≈ 1.9991 m. Adding 0.024 m gives about 2.0231 m, so 545.4 becomes about 543.3769
                // m.
                Assert.Equal(545.4 - (Math.Sqrt(2.0 * 2.0 - 0.06 * 0.06) + 0.024), position.AntennaAdjustedAltitude, 6);
            }
        }

        [Fact]
        public void HeadingComesFromTheMovingReceiverElseFromTheCompass()
        {
            Host.Start();
            using (var puck = new LivePuck("puck-6"))
            {
                var positions = new BlockingCollection<GnssPosition>();
                var headings = new BlockingCollection<double>();
                puck.Source.NewPosition += positions.Add;
                puck.Source.NewHeading += headings.Add;
                // The compass points to 1.0 rad before any fix arrives.
                Host.Compass.Turn(1.0f);

                // Moving east at 2 knots: the receiver's own heading.
                puck.Send(Host.Nmea("GPRMC,123520,A,4807.038,N,01131.000,E,002.0,090.0,230394,003.1,W"), Log[4]);
                var moving = Host.Take(positions);
                // 90° is π/2 radians.
                Assert.Equal(Math.PI / 2, moving.Heading, 6);
                Assert.False(moving.IsHeadingLocked);

                // Standing still: the compass's heading, and its turns while no fix comes.
                puck.Send(Host.Nmea("GPRMC,123521,A,4807.038,N,01131.000,E,000.0,000.0,230394,003.1,W"), Log[4]);
                // At speed 0, the heading comes from the compass.
                Assert.Equal(1.0, Host.Take(positions).Heading, 6);
                // A 0.02 rad turn raises no heading; the first heading taken is from the 1.5 turn.
                Host.Compass.Turn(1.02f);
                Host.Compass.Turn(1.5f);
                Assert.Equal(1.5, Host.Take(headings), 6);
                // Back to NaN, because all tests share the compass.
                Host.Compass.Turn(float.NaN);
            }
        }

        [Fact]
        public void NtripCredentialsEnteredInSettingsReachTheEngine()
        {
            Host.Start();
            var configuration = new FieldSystemConfiguration { ID = Guid.NewGuid(), Name = "Caster south" };
            var realtime = configuration.Settings.RealtimeConfiguration;
            realtime.SourceChoice1 = RtcRealtimeSourceType.RtcRealtimeSourceExternal;
            realtime.ExternalInternetConfiguration.Url = "http://127.0.0.1";
            realtime.ExternalInternetConfiguration.Port = 2102;
            // NTRIP server type, with credentials needed but none stored.
            realtime.ExternalInternetConfiguration.ServerType = RtcInternetServerType.RtcInternetServerNtrip;
            realtime.ExternalInternetConfiguration.ServerDetails = "STR;MOUNT2;South";
            realtime.ExternalInternetConfiguration.NtripCredentialsNeeded = true;
            ApplicationController.Instance.DataManager.StoreFieldSystemConfiguration(configuration);
            // No configuration selected yet; the settings screen picks it below.
            SettingsManager.Instance.MobileConfigurationID = null;
            using (var puck = new LivePuck("puck-7"))
            {
                var links = new BlockingCollection<RealtimeStatusExternal>();
                puck.Source.RealtimeStatusExternalReceived += links.Add;
                var settings = new SettingsViewModel();
                settings.Initialize(null);
                // Selecting the configuration by name brings a group with its credential entries,
                // user first and password second.
                settings.MobileConfigurationSelectionElement.Value = "Caster south";
                var credentials = settings.Elements.OfType<GroupElement>().Single().ChildElements.OfType<EntryElement>().ToList();
                string error;

                credentials[0].StringValue = "surveyor";
                // The user name alone is not enough.
                Assert.False(settings.IsValidMobileConfiguration(out error));
                Assert.Equal(TerraFlexStrings.ErrorNTRIPCredentials, error);
                credentials[1].StringValue = "secret";
                Assert.True(settings.IsValidMobileConfiguration(out error));
                // Saving selects the configuration and stores the credentials in it.
                settings.Save();
                settings.Cleanup();

                Assert.Equal(configuration.ID, SettingsManager.Instance.MobileConfigurationID);
                var stored = FieldSystemConfiguration.GetFieldConfigurationByID(ApplicationController.Instance.DataManager, configuration.ID);
                Assert.Equal("surveyor", stored.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID);
                Assert.Equal("secret", stored.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password);
                // The engine now takes its corrections over NTRIP: a corrected fix is a live link.
                puck.Send(Log[4]);
                // Reports before the engine switches may show no link, so this loops until a
                // connected one arrives.
                while (!Host.Take(links).IsConnected) { }
            }
        }
    }
}
