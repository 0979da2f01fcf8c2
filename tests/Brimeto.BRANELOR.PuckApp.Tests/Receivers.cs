/*
 * Test helpers that play the receiver and watch the workflow. LoopbackReceiver and Nmea.FileDevice
 * both produce NmeaStreamDevice instances, one pointing at a tcp URI on a local listener and the
 * other at a file path, and Nmea builds the checksummed sentences they carry. WorkflowEvents
 * queues every workflow event as it is raised and lets a test take them in order, each within 10
 * seconds, so an event that never arrives fails the test instead of hanging it. Take and Retry use
 * that same limit.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brimeto.BRANELOR.GalneNix.CoralReef.Transports;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events;
using Xunit;

namespace Brimeto.BRANELOR.PuckApp.Tests
{
    /// <summary>
    /// A receiver on a loopback socket: sends its NMEA lines to the first client and keeps the
    /// connection open until disposed.
    /// </summary>
    sealed class LoopbackReceiver : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back to build the
        /// device URI.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient _client;

        public LoopbackReceiver(string identifier, params string[] lines)
        {
            _listener.Start();
            var port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Device = new NmeaStreamDevice(identifier, "Puck " + identifier, new Uri("tcp://127.0.0.1:" + port));
            // Only one client is accepted; it gets every line once, each ended with CRLF, encoded
            // as ASCII.
            _listener.BeginAcceptTcpClient(ar =>
            {
                try
                {
                    // This runs on the accept callback's thread; if Dispose comes first, _client
                    // stays null.
                    _client = _listener.EndAcceptTcpClient(ar);
                    var bytes = Encoding.ASCII.GetBytes(string.Concat(lines.Select(l => l + "\r\n")));
                    _client.GetStream().Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }, null);
        }

        public NmeaStreamDevice Device { get; private set; }

        public void Dispose()
        {
            // Stopping the listener first makes a still-pending accept end in the callback's
            // catch.
            _listener.Stop();
            if (_client != null)
            {
                // Closing the client ends the stream the workflow is reading.
                _client.Close();
            }
        }
    }

    static class Nmea
    {
        public static string Sentence(string body)
        {
            // The checksum is the XOR of every character of the body, written as two uppercase hex
            // digits; for example, the body "A" (0x41) gives "$A*41".
            int sum = body.Aggregate(0, (s, c) => s ^ c);
            return string.Format(CultureInfo.InvariantCulture, "${0}*{1:X2}", body, sum);
        }

        public static string Id(string model)
        {
            // Gives "$PGLNX,ID,<model>*hh", the sentence the workflow reads the model from.
            return Sentence("PGLNX,ID," + model);
        }

        /// <summary>
        /// A device whose stream is a log file holding the lines.
        /// </summary>
        public static NmeaStreamDevice FileDevice(params string[] lines)
        {
            // The path doubles as the device identifier, and callers delete the file once they are
            // done with it.
            var path = Path.Combine(Path.GetTempPath(), "puck-" + Guid.NewGuid().ToString("N") + ".nmea");
            File.WriteAllLines(path, lines);
            return new NmeaStreamDevice(path, "Logged puck", new Uri(path));
        }
    }

    /// <summary>
    /// Collects the workflow's events in the order they are raised.
    /// </summary>
    sealed class WorkflowEvents
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// A BlockingCollection lets handlers running on workflow threads add events while the test
        /// thread waits to take them.
        /// </summary>
        private readonly BlockingCollection<BasicWorkflowEventArgs> _events = new BlockingCollection<BasicWorkflowEventArgs>();

        public WorkflowEvents(ReceiverWorkflow workflow)
        {
            workflow.ReceiverConnecting += Add;
            workflow.ReceiverInitializing += Add;
            workflow.ReceiverInitialized += Add;
            workflow.ReceiverDisconnecting += Add;
            workflow.ReceiverDisconnect += Add;
            workflow.ReceiverFailed += Add;
        }

        void Add(ReceiverWorkflow workflow, BasicWorkflowEventArgs args)
        {
            _events.Add(args);
        }

        /// <summary>
        /// Waits for the next events and checks their statuses and device.
        /// </summary>
        public void Expect(object device, params WorkflowStatus[] statuses)
        {
            // Each status uses up one event, so an event that is missing, comes out of order or
            // belongs to another device fails the test.
            foreach (var status in statuses)
            {
                BasicWorkflowEventArgs args;
                Assert.True(_events.TryTake(out args, Timeout), "no " + status + " event");
                Assert.Equal(status, args.Status);
                Assert.Same(device, args.Selected);
            }
        }

        /// <summary>
        /// Takes the next event, which has to be a FailedWorkflowEventArgs for the device, and
        /// returns its reason; its Status is not checked.
        /// </summary>
        public FailureReason ExpectFailed(object device)
        {
            BasicWorkflowEventArgs args;
            Assert.True(_events.TryTake(out args, Timeout), "no Failed event");
            Assert.Same(device, args.Selected);
            return Assert.IsType<FailedWorkflowEventArgs>(args).Reason;
        }

        public static T Take<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, Timeout), "no " + typeof(T).Name);
            return item;
        }

        /// <summary>
        /// Control requests made while the workflow is busy are dropped, so a caller repeats them.
        /// </summary>
        public static void Retry(Func<bool> request)
        {
            // The request is made at least once, then polled every 10 ms until it returns true or
            // the shared 10-second limit passes.
            var end = DateTime.UtcNow + Timeout;
            while (!request())
            {
                Assert.True(DateTime.UtcNow < end, "request kept being dropped");
                Thread.Sleep(10);
            }
        }
    }
}
