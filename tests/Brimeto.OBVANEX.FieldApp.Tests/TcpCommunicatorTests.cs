/*
 * Checks how SsiRealtimeConfigurationHandler turns an external NTRIP configuration into survey
 * settings and a shared TCP communicator, and that this communicator carries bytes both ways to a
 * loopback listener acting as the caster. The RTK survey, link and correction source are small
 * classes defined here that keep what the handler writes, so its output is read back from them. A
 * second test connects to a port that nothing listens on.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.Ssi.Connection;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    public class TcpCommunicatorTests
    {
        public TcpCommunicatorTests()
        {
            Host.Start();
        }

        [Fact]
        public void NtripSettingsReachTheCasterThroughTheLinksCommunicator()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var survey = new RecordingRtkSurvey();
                var handler = new SsiRealtimeConfigurationHandler(survey, new RealtimeCoordinateTransformer(null));
                var configuration = new RealtimeConfiguration { SourceChoice1 = RtcRealtimeSourceType.RtcRealtimeSourceExternal };
                // The address is given as a URL; the asserts below expect the scheme dropped,
                // leaving 127.0.0.1.
                configuration.ExternalInternetConfiguration.Url = "http://127.0.0.1";
                configuration.ExternalInternetConfiguration.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                configuration.ExternalInternetConfiguration.ServerType = RtcInternetServerType.RtcInternetServerNtrip;
                // Holds a name and a mount point separated by a semicolon; the source is expected
                // to get MOUNT1 as its mount point.
                configuration.ExternalInternetConfiguration.ServerDetails = "caster;MOUNT1";
                configuration.ExternalInternetConfiguration.UserID = "surveyor";
                configuration.ExternalInternetConfiguration.Password = "secret";

                // Started is only set in BeginStartSurvey, so the handler reaching it is how the
                // settings read below get recorded.
                handler.ApplyRealtimeConfiguration(configuration, null);

                // The casts hold because the survey's factory methods return an NtripSource and an
                // InternetLink.
                var source = (NtripSource)survey.Started.CorrectionDataSource;
                Assert.Equal("127.0.0.1", source.ServerAddress);
                Assert.Equal("MOUNT1", source.MountPoint);
                Assert.Equal("surveyor", source.User);
                // The static communicator is the same instance given to the link, so the driver
                // and the handler share one connection.
                var communicator = SsiRealtimeConfigurationHandler.CurrentTcpCommunicator;
                Assert.Same(communicator, ((InternetLink)survey.Started.LinkParameter).Communicator);

                // The receiver's driver opens the link to the address and port it was handed.
                communicator.IpAddress = source.ServerAddress;
                communicator.Port = source.ServerPort;
                var received = new StringBuilder();
                var gotBytes = new ManualResetEvent(false);
                // ManualResetEvents let the test thread wait for these callbacks, with a
                // five-second limit on each wait.
                communicator.MessageReceived = (sender, e) =>
                {
                    received.Append(Encoding.ASCII.GetString(e.Message, 0, e.Length));
                    gotBytes.Set();
                };
                var lost = new ManualResetEvent(false);
                communicator.ConnectionStateChanged += (sender, e) => lost.Set();
                Assert.True(communicator.Connect());
                using (var caster = listener.AcceptTcpClient())
                {
                    communicator.PushMessage(Encoding.ASCII.GetBytes("GET /MOUNT1"));
                    var buffer = new byte[11];
                    var stream = caster.GetStream();
                    // Read may return fewer bytes than asked for, so the loop repeats until all 11
                    // bytes of the request have arrived.
                    for (int read = 0; read < buffer.Length; read += stream.Read(buffer, read, buffer.Length - read)) { }
                    Assert.Equal("GET /MOUNT1", Encoding.ASCII.GetString(buffer));

                    // 10 is the byte length of the ASCII reply, and BytesReceived has to match it.
                    stream.Write(Encoding.ASCII.GetBytes("ICY 200 OK"), 0, 10);
                    Assert.True(gotBytes.WaitOne(5000));
                    Assert.Equal("ICY 200 OK", received.ToString());
                    Assert.Equal(10, communicator.BytesReceived);
                }

                // The caster closed the connection.
                Assert.True(lost.WaitOne(5000));
                // Disposing the accepted client closed its socket; the communicator reports Error
                // rather than a plain disconnect, and Disconnect still succeeds afterwards.
                Assert.Equal(ConnectionState.Error, communicator.ConnectionState);
                Assert.True(communicator.Disconnect());
                Assert.False(communicator.IsConnected);
            }
            finally
            {
                // Stopped in finally, so the port is released even when an assert fails.
                listener.Stop();
            }
        }

        [Fact]
        public void RefusedConnectionReportsFailure()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener right after it bound leaves a port nothing listens on, so the
            // connect is refused.
            listener.Stop();

            var communicator = new TCPCommunicator("127.0.0.1", port);

            Assert.False(communicator.Connect());
            Assert.False(communicator.IsConnected);
            Assert.Equal(0, communicator.TimeConnected);
        }

        /// <summary>
        /// Holds the communicator the handler gives the link, for the Assert.Same check.
        /// </summary>
        class InternetLink : ILinkParameterControllerInternetSettings
        {
            public ITCPCommunicator Communicator { get; set; }
        }

        /// <summary>
        /// Plain properties the handler fills from the configuration, read back by the asserts.
        /// </summary>
        class NtripSource : ICorrectionDataSourceNTRIPSettings
        {
            public string ServerAddress { get; set; }
            public int ServerPort { get; set; }
            public string MountPoint { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// The receiver's RTK survey as far as the handler drives it: it supports the internet
        /// link with NTRIP corrections and records the settings a survey is started with.
        /// </summary>
        class RecordingRtkSurvey : ISsiRtkSurvey
        {
            public SurveySettings Started { get; private set; }
            /// <summary>
            /// Derived from Started, so the handler sees InSurvey once a survey has begun and
            /// NotStarted after EndSurvey clears it.
            /// </summary>
            public SurveyState SurveyState { get { return Started == null ? SurveyState.NotStarted : SurveyState.InSurvey; } }
            /// <summary>
            /// Only the controller internet link and the Crd correction type are offered, leaving
            /// the handler no other choice.
            /// </summary>
            public IList<LinkParameterType> ListSupportedLinkParameterTypes() { return new[] { LinkParameterType.ControllerInternet }; }
            public IList<CorrectionDataSourceType> ListSupportedCorrectionDataSourceTypes(LinkParameterType type) { return new[] { CorrectionDataSourceType.Crd }; }
            public IList<RtkFeatureType> ListSupportedRtkFeatureTypes(CorrectionDataSourceType type) { return new RtkFeatureType[0]; }
            public bool IsSupported(CorrectionDataSourceType type, RtkFeatureType featureType) { return false; }
            public ILinkParameter CreateLinkParameter(LinkParameterType type) { return new InternetLink(); }
            public ICorrectionDataSource CreateCorrectionDataSource(CorrectionDataSourceType type) { return new NtripSource(); }
            public IRtkFeature CreateRtkFeature(RtkFeatureType type) { throw new NotSupportedException(); }
            public void EndStartSurvey(IAsyncResult result) { }
            public void EndSurvey() { Started = null; }

            public IAsyncResult BeginStartSurvey(SurveySettings settings, AsyncCallback callback)
            {
                Started = settings;
                return null;
            }
        }
    }
}
