/*
 * Drives ReceiverWorkflow end to end against NMEA streams served by LoopbackReceiver sockets or
 * written to temporary files, and checks the order of workflow events for each device and the
 * failure reason on each failing path. Each test builds WorkflowEvents before its first control
 * request, so no event is missed. Connect wraps EstablishControl in Retry and then expects
 * Connecting, Initializing and Initialized in that order. The PGLNX,ID sentence carries the
 * receiver model: a stream without one, or with an unknown model, fails. File-backed streams end
 * once the file has been read, and the workflow treats that as the receiver going away.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Brimeto.BRANELOR.GalneNix.CoralReef.Transports;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.BRANELOR.PuckApp.Core.Common.Settings;
using Xunit;
using static Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.WorkflowStatus;

namespace Brimeto.BRANELOR.PuckApp.Tests
{
    public class ReceiverWorkflowTests
    {
        /// <summary>
        /// A fix at 48°07.038' N, 11°31.000' W and 545.4 m altitude; Nmea.Sentence adds the leading
        /// $ and the checksum.
        /// </summary>
        static readonly string Gga = Nmea.Sentence("GPGGA,123519,4807.038,N,01131.000,W,1,08,0.9,545.4,M,46.9,M,,");
        static readonly string Rmc = Nmea.Sentence("GPRMC,123519,A,4807.038,N,01131.000,W,022.4,084.4,230394,003.1,W");

        sealed class Paths : IApplicationPaths
        {
            public string LogDirectoryAbsolutePath { get { return Path.GetTempPath(); } }
        }

        /// <summary>
        /// Leaves the workflow Initialized on the device, or fails the test within the
        /// WorkflowEvents timeout.
        /// </summary>
        static void Connect(ReceiverWorkflow workflow, WorkflowEvents events, NmeaStreamDevice device)
        {
            WorkflowEvents.Retry(() => workflow.EstablishControl(device));
            events.Expect(device, Connecting, Initializing, Initialized);
        }

        /// <summary>
        /// The return value of RelinquishControl is ignored: the call is repeated until the
        /// workflow's state is no longer Initialized.
        /// </summary>
        static void Relinquish(ReceiverWorkflow workflow)
        {
            WorkflowEvents.Retry(() =>
            {
                workflow.RelinquishControl();
                return workflow.CurrentState != Initialized;
            });
        }

        [Fact]
        public void EstablishControl_InitializesAndForwardsThePositionsOfTheStream()
        {
            // Once connected, the loopback receiver sends the ID sentence and then one GGA
            // sentence.
            using (var receiver = new LoopbackReceiver("puck-a", Nmea.Id("PUCK-L1"), Gga))
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);
                var positions = new BlockingCollection<IPositionSolution>();
                // The handler is attached before connecting, so the first position is not lost.
                workflow.GnssEngine.PositionSolutionReceived += positions.Add;

                Connect(workflow, events, receiver.Device);

                // The model comes from the ID sentence the loopback receiver sends.
                Assert.Equal("PUCK-L1", receiver.Device.Model);
                var position = WorkflowEvents.Take(positions).Position;
                // Positions arrive in radians. 4807.038 N gives 48 + 7.038/60 = 48.1173°, and
                // 01131.000 W gives -(11 + 31/60) = -11.516667°.
                Assert.Equal(48.1173, position.Latitude * 180 / Math.PI, 6);
                Assert.Equal(-11.516667, position.Longitude * 180 / Math.PI, 6);
                Assert.Equal(545.4, position.Altitude, 6);
            }
        }

        [Fact]
        public void RelinquishControl_EndsDisconnected()
        {
            using (var receiver = new LoopbackReceiver("puck-a", Nmea.Id("PUCK-L1")))
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);
                Connect(workflow, events, receiver.Device);

                Relinquish(workflow);

                // The events that follow Initialized from Connect are Disconnecting and then
                // Disconnected, both for the same device.
                events.Expect(receiver.Device, Disconnecting, Disconnected);
                Assert.Null(workflow.SelectedDevice);
            }
        }

        [Fact]
        public void EstablishControl_OnAnotherDeviceWhileInitialized_SwitchesDevices()
        {
            using (var first = new LoopbackReceiver("puck-a", Nmea.Id("PUCK-L1")))
            using (var second = new LoopbackReceiver("puck-b", Nmea.Id("PUCK-L1L2")))
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);
                Connect(workflow, events, first.Device);

                // Switching devices needs no separate relinquish step: all of the first device's
                // disconnect events come before any connect event of the second.
                WorkflowEvents.Retry(() => workflow.EstablishControl(second.Device));

                events.Expect(first.Device, Disconnecting, Disconnected);
                events.Expect(second.Device, Connecting, Initializing, Initialized);
                Assert.Same(second.Device, workflow.SelectedDevice);
                // ReceiverInfo now reflects the second stream's ID sentence.
                Assert.Equal("PUCK-L1L2", workflow.GnssEngine.ReceiverInfo.DeviceID);
            }
        }

        [Fact]
        public void EstablishControl_OnADeviceWhoseStreamCannotOpen_FailsThenDisconnects()
        {
            // The URI points at a file name that is never created, so the stream cannot open.
            var missing = new NmeaStreamDevice("puck-x", "Missing", new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);

                // The request is accepted even though it will fail; the failure arrives only
                // through events.
                Assert.True(workflow.EstablishControl(missing));

                events.Expect(missing, Connecting);
                Assert.Equal(FailureReason.StreamOpenFailed, events.ExpectFailed(missing));
                // Here Failed is followed directly by Disconnected, with no Disconnecting in
                // between, unlike the unknown-receiver case.
                events.Expect(missing, Disconnected);
            }
        }

        [Fact]
        public void EstablishControl_OnAnUnknownReceiver_FailsNotSupportedThenDisconnects()
        {
            using (var receiver = new LoopbackReceiver("puck-a", Nmea.Id("OTHER-1"), Gga))
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);

                Assert.True(workflow.EstablishControl(receiver.Device));

                events.Expect(receiver.Device, Connecting, Initializing);
                Assert.Equal(FailureReason.UnsupportedReceiver, events.ExpectFailed(receiver.Device));
                // A stream that opened but held an unknown model goes through Disconnecting before
                // Disconnected.
                events.Expect(receiver.Device, Disconnecting, Disconnected);
            }
        }

        [Fact]
        public void StreamEndingWhileInitialized_FailsAsAnUnexpectedDisconnect()
        {
            // The file holds only the ID sentence and one GGA sentence, so the stream ends soon
            // after initialization.
            var device = Nmea.FileDevice(Nmea.Id("PUCK-L1"), Gga);
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);

                Connect(workflow, events, device);

                // The stream ending after Initialized is reported as UnexpectedReceiverDisconnect
                // and followed straight by Disconnected.
                Assert.Equal(FailureReason.UnexpectedReceiverDisconnect, events.ExpectFailed(device));
                events.Expect(device, Disconnected);
            }
            // The device identifier is the file's path, and the file is deleted only after the
            // workflow is disposed.
            File.Delete(device.Identifier);
        }

        [Fact]
        public void StreamEndingBeforeTheReceiverIdentifies_FailsAsGNSSFailedToConnect()
        {
            // There is no ID sentence, so the stream ends while the workflow is still
            // Initializing.
            var device = Nmea.FileDevice(Gga);
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);

                Assert.True(workflow.EstablishControl(device));

                events.Expect(device, Connecting, Initializing);
                Assert.Equal(FailureReason.GNSSFailedToConnect, events.ExpectFailed(device));
                events.Expect(device, Disconnected);
            }
            File.Delete(device.Identifier);
        }

        [Fact]
        public void BatteryStateLadderTestFilter_ReplacesTheReceiversBatteryWithALadderStepPerWeekTime()
        {
            // The PGLNX,HW sentence is the receiver's own hardware status, which the filter has to
            // replace; three identical RMC sentences follow it.
            var device = Nmea.FileDevice(Nmea.Id("PUCK-L1"), Nmea.Sentence("PGLNX,HW,50,0,1"), Rmc, Rmc, Rmc);
            using (var workflow = new ReceiverWorkflow(new Paths()))
            {
                var events = new WorkflowEvents(workflow);
                var statuses = new BlockingCollection<IHardwareStatus>();
                workflow.GnssEngine.HardwareStatusReceived += statuses.Add;
                // The filter is installed before connecting, so it sees the first status.
                workflow.GnssEngine.InstallFilter(new BatteryStateLadderTestFilter());

                Connect(workflow, events, device);

                // The power falls by 0.01 per status (1.0, 0.99, 0.98) even though the three RMC
                // sentences are identical, and every status reports not charging and high accuracy
                // on.
                foreach (var expected in new[] { 1.0, 0.99, 0.98 })
                {
                    var status = WorkflowEvents.Take(statuses);
                    Assert.Equal(expected, status.PowerPercent, 6);
                    Assert.False(status.IsCharging);
                    Assert.True(status.HighAccuracyEnabled);
                }
            }
            File.Delete(device.Identifier);
        }
    }
}
