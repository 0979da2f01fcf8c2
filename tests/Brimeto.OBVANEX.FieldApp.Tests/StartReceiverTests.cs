/*
 * Boots the field app host against a temporary folder whose devices file lists three Bluetooth
 * receivers, then drives the view models through navigation and commands as the app would. The
 * constructor writes the files, points BluetoothManagement at them through an environment
 * variable, captures console output and boots, and Dispose undoes these process-wide changes. Boot
 * can be repeated within a test to check what survives a restart. WaitFor pumps the host's main
 * thread until a condition holds, so connects and saves finish before the asserts run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth;
using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using Brimeto.Ssi;
using FieldApp;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The receiver and settings screens as the start boots them (examples/FieldApp): the host's
    /// position source selector, its compass and the Bluetooth devices of the stand-ins' file.
    /// </summary>
    public class StartReceiverTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, since xUnit builds a new instance per test;
        /// everything the host saves goes under it, so tests don't share settings.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "StartReceiverTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captures console output: the second test reads alerts from it, and timeout messages
        /// include it.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private FieldAppHost _host;

        public StartReceiverTests()
        {
            Directory.CreateDirectory(_folder);
            // The puck's log, read when the puck is chosen; its latitude 4807.0380 N is degrees
            // and minutes, so 48 + 7.038/60 = 48.1173, the value the first test expects to see
            // shown.
            File.WriteAllLines(Path.Combine(_folder, "puck.nmea"), new[]
            {
                Host.Nmea("PGLNX,ID,PUCK-L1L2"),
                Host.Nmea("PGLNX,HW,76,1,1"),
                Host.Nmea("GNGSA,A,3,3,6,9,12,19,24,28,,,,,,1.6,0.9,1.3"),
                Host.Nmea("GPGST,123519.00,0.5,0.012,0.008,45.0,0.010,0.009,0.021"),
                Host.Nmea("GPRMC,123519.00,A,4807.0380,N,01131.0000,E,0.0,0.0,130326,,,A"),
                Host.Nmea("GPGGA,123519.00,4807.0380,N,01131.0000,E,4,07,0.9,545.4,M,46.9,M,1.0,0021"),
            });
            // Holds only an identity sentence; the second test expects this rover to fail to
            // connect.
            File.WriteAllLines(Path.Combine(_folder, "rover.nmea"), new[] { Host.Nmea("PGLNX,ID,ROVER-X9") });
            // Each line is address;name;source. missing.nmea is never written, so the third
            // device's source cannot be opened.
            File.WriteAllLines(Path.Combine(_folder, "devices.txt"), new[]
            {
                "00:11:22:33:44:01;Puck L1L2;file:puck.nmea",
                "00:11:22:33:44:02;Rover X9;file:rover.nmea",
                "00:11:22:33:44:03;Puck out of reach;file:missing.nmea",
            });
            // Process-wide and never cleared, so each test's constructor overwrites it with its
            // own folder.
            Environment.SetEnvironmentVariable(BluetoothManagement.DevicesVariable, Path.Combine(_folder, "devices.txt"));
            Console.SetOut(_output);
            Boot();
        }

        public void Dispose()
        {
            _host.Stop();
            Console.SetOut(_console);
            // The culture is static; clearing it keeps one test's locale from leaking into the
            // next.
            TerraFlexStrings.Culture = null;
            // A failed delete, for example of a file still in use, is ignored rather than failing
            // the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private void Boot()
        {
            // The default container is static, so it is reset before each boot and registrations
            // from an earlier boot don't carry over.
            SimpleIoc.Default.Reset();
            // Reporting a cellular network is what makes wifi-only sync hold the connection in the
            // settings test.
            SimpleIoc.Default.Register<INetworkReporter>(() => new CellularNetwork());
            // App data lives under the folder's app subfolder, so a later Boot in the same test
            // reopens what was saved.
            _host = FieldAppHost.Start(Path.Combine(_folder, "app"), null, new StringReader(""));
        }

        private void WaitFor(Func<bool> condition)
        {
            // Polls the condition and runs the host main thread's queued work between checks; it
            // fails after 15 seconds with the captured output in the message.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, "Timed out; output:\n" + _output);
                _host.MainThread.RunQueued(50);
            }
        }

        /// <summary>
        /// Opens the receiver list over the GNSS status view, as the status view's receiver row
        /// does, and lists the paired devices.
        /// </summary>
        private ReceiverListViewModel OpenReceivers()
        {
            ViewNavigator.ShowGnssStatus();
            _host.View.NavigateTo("ReceiversView");
            var receivers = Services.Get<ReceiverListViewModel>();
            receivers.StartDiscovery();
            // Three matches the devices file; the internal receiver is a different item type, so
            // OfType leaves it out of the count.
            WaitFor(() => receivers.ReceiverList.OfType<ReceiverListItem>().Count() == 3 && !receivers.IsDiscovering);
            return receivers;
        }

        private void Choose(ReceiverListViewModel receivers, string name)
        {
            // Single fails if no device, or more than one, has that name.
            receivers.ItemSelectedCommand.Execute(receivers.ReceiverList.OfType<ReceiverListItem>().Single(item => item.DeviceName == name));
        }

        [Fact]
        public void ReceiverList_ShowsTheInternalReceiverAndThePairedDevices_APuckConnectsAndItsStatusShows()
        {
            var receivers = OpenReceivers();
            Assert.Equal(TerraFlexStrings.Internal, ((ReceiverListItemInternal)receivers.ReceiverList[0]).Name);
            Assert.Equal(TerraFlexStrings.Connected, ((ReceiverListItemInternal)receivers.ReceiverList[0]).DeviceConnectionStatus);
            Assert.Equal(new[] { "Puck L1L2", "Rover X9", "Puck out of reach" }, receivers.ReceiverList.OfType<ReceiverListItem>().Select(item => item.DeviceName));
            // No SSI driver is offered: the licence is refused, so an SSI receiver can't be chosen.
            Assert.True(SsiPositionSource.LicenseError);
            Assert.Throws<DriverException>(() => Services.Get<IPositionSourceSelector>().SelectSsiPositionSourceBlueBottle());
            Assert.True(Services.Get<IPositionSourceSelector>().IsUsingInternal);

            var status = Services.Get<GnssStatusViewModel>();
            var shown = new List<string>();
            // Records each change together with its value at that moment via reflection, so the
            // asserts still see values shown while connected after the puck disconnects and they
            // change again.
            status.PropertyChanged += (sender, e) => shown.Add(e.PropertyName + " = " + typeof(GnssStatusViewModel).GetProperty(e.PropertyName).GetValue(status));
            Choose(receivers, "Puck L1L2");
            var positions = new List<GnssPosition>();
            ApplicationController.Instance.PositionSource.NewPosition += positions.Add;

            // Connected, the list went back to the status view; the log read, the puck disconnected.
            WaitFor(() => _host.View.CurrentPageKey == "GnssView" && positions.Count == 1
                && ApplicationController.Instance.PositionSource.ConnectionState == ConnectionState.Disconnected);
            // Last, because the status passes through other values while connecting before it
            // settles.
            Assert.Equal("ConnectionStatus = Not connected", shown.Last(line => line.StartsWith("ConnectionStatus", StringComparison.Ordinal)));
            Assert.Contains("PowerPercent = 76%", shown);
            Assert.Contains("IsCharging = True", shown);
            Assert.Contains("Latitude = 48.11730000°N", shown);
            Assert.Contains("SatellitesUsed = 7", shown);
            Assert.Contains("Dops = 1.6/0.9", shown);
            Assert.Contains("Accuracy = 1.3 cm", shown);
            Assert.Equal(CorrectionStatus.Type.DualBandFixed, positions[0].CorrectionStatus.TypeFlag);
            // Standing still and no compass on a desktop: the heading stays locked, not north.
            Assert.True(positions[0].IsHeadingLocked);
            // The chosen puck is saved to the settings by its Bluetooth address.
            Assert.Equal(PositionSourceType.BRANELOR, SettingsManager.Instance.PositionSourceType);
            Assert.Equal("00:11:22:33:44:01", SettingsManager.Instance.PositionSourceDeviceInfo.Identifier);
        }

        [Fact]
        public void ReceiverList_AnUnsupportedModelAndASourceThatCannotBeOpenedFailAndStayDisconnected()
        {
            foreach (string name in new[] { "Rover X9", "Puck out of reach" })
            {
                // Each from a fresh start: the message tells a failed connect from a lost one by
                // the state the main thread has reached, so the first connect is the one compared.
                _host.Stop();
                Boot();
                var receivers = OpenReceivers();
                // Cleared once the list is open, so only alerts caused by this choice are matched.
                _output.GetStringBuilder().Clear();
                Choose(receivers, name);
                WaitFor(() => _output.ToString().Contains("ALERT : " + TerraFlexStrings.FailedToConnectToExternalReceiver)
                    && ApplicationController.Instance.PositionSource.ConnectionState == ConnectionState.Disconnected);
                // A failed connect leaves the list open, whereas a successful one returns to
                // GnssView.
                Assert.Equal("ReceiversView", _host.View.CurrentPageKey);
            }
        }

        [Fact]
        public void Settings_WifiOnlySyncHoldsTheConnectionOnACellularNetwork_TheLocaleIsKept_TheTutorialClosesBackToThem()
        {
            SettingsManager.Instance.DebugOptionsEnabled = true;
            // Signed in, as the home view opens the settings: the connection is being monitored.
            ApplicationController.Instance.StartUserSession();
            ViewNavigator.ShowSettings();
            var settings = Services.Get<SettingsViewModel>();
            Assert.Equal("SettingsView", _host.View.CurrentPageKey);

            // The settings hold exactly one checkbox, the wifi-only sync option; Single fails the
            // test if that stops being true.
            settings.Elements.OfType<CheckboxElement>().Single().BooleanValue = true;
            settings.Save();
            // With the cellular reporter registered in Boot, saving wifi-only makes the monitor
            // hold the connection.
            WaitFor(() => ApplicationController.Instance.ConnectionMonitor.ConnectionStatus == ConnectionStatus.NotConnectedWifiOnly);

            settings.LocaleTestElement.Value = "de";
            // The change is raised explicitly after Value is set, and the next assert shows the
            // culture applied at once.
            settings.LocaleTestElement.RaiseValueChanged();
            Assert.Equal("de", TerraFlexStrings.Culture.Name);
            _host.View.NavigateTo("TutorialView");
            Services.Get<TutorialViewModel>().CloseCommand.Execute(null);
            // Closing the tutorial returns to the page it was opened over.
            Assert.Equal("SettingsView", _host.View.CurrentPageKey);
            _host.Stop();
            // Cleared before rebooting, so the German culture after Boot can only come from the
            // saved settings.
            TerraFlexStrings.Culture = null;
            Boot();
            Assert.Equal("de", TerraFlexStrings.Culture.Name);
            Assert.True(ApplicationController.Instance.ConnectionMonitor.ConnectOnWifiOnly);
        }

        /// <summary>
        /// Registered in Boot as the network reporter; it always reports a cellular network.
        /// </summary>
        class CellularNetwork : INetworkReporter
        {
            public NetworkType Type { get { return NetworkType.Cellular; } }
        }
    }
}
