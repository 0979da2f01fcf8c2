using System;
using System.Collections.Generic;
using System.Threading;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.Ssi;
using Brimeto.Ssi.Connection;
using Brimeto.Ssi.DriverManagement.Android;
using Brimeto.Ssi.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Positioning;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using Brimeto.Ssi.Interfaces.Gnss.Satellites;
using FieldApp;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    public class SsiTests
    {
        [Fact]
        public void DriverManagerRefusesTheAppsLicenceSoNoDriverIsOffered()
        {
            Host.Start();
            var driverManager = new DriverManager(SsiPositionSource.IsvDetails);
            SsiPositionSource.Initialize(driverManager);

            driverManager.Start();

            Assert.True(SsiPositionSource.LicenseError);
            Assert.Empty(SsiPositionSource.Instance.GetDriverNames());
            Assert.Throws<DriverException>(() => SsiPositionSource.Instance.SelectDriver("Any driver"));
            Assert.False(SsiPositionSource.Instance.IsMockDriverSelected);
        }

        [Fact]
        public void ReconnectedSensor_EachObservationIsHandledOnce_TheConfigurationIsReappliedOnTheMainThread()
        {
            Host.Start();
            var configuration = new FieldSystemConfiguration { ID = Guid.NewGuid(), Name = "Caster east" };
            ApplicationController.Instance.DataManager.StoreFieldSystemConfiguration(configuration);
            var receiver = new TestReceiver();
            SsiPositionSource.Initialize(new DriverManager(SsiPositionSource.IsvDetails), new List<IDriver> { receiver });
            SsiPositionSource source = SsiPositionSource.Instance;
            source.SelectDriver(receiver.DisplayName);
            var calling = SimpleIoc.Default.GetInstance<IMainThreadInvoker>();
            var mainThread = new ConsoleMainThread();
            SimpleIoc.Default.Unregister<IMainThreadInvoker>();
            SimpleIoc.Default.Register<IMainThreadInvoker>(() => mainThread);
            try
            {
                source.Connect();
                receiver.Observe();
                mainThread.RunQueued(0);
                source.LoadConfiguration(configuration.ID);
                source.Disconnect();
                mainThread.RunQueued(0);

                int positions = 0;
                var threads = new List<Thread>();
                source.NewPosition += p => positions++;
                source.ConfiguredRealtimeSourcesChanged += s => threads.Add(Thread.CurrentThread);
                source.Connect();
                receiver.Observe();
                mainThread.RunQueued(0);
                source.Disconnect();
                mainThread.RunQueued(0);

                Assert.Equal(1, positions);
                Assert.Equal(new[] { Thread.CurrentThread }, threads);
            }
            finally
            {
                SimpleIoc.Default.Unregister<IMainThreadInvoker>();
                SimpleIoc.Default.Register<IMainThreadInvoker>(() => calling);
            }
        }

        /// <summary>
        /// A receiver behind the SSI contracts (driver, sensor, its interfaces and one coordinate
        /// observation). A connect or disconnect completes on a thread of its own, as SSI's do.
        /// </summary>
        sealed class TestReceiver : IDriver, IDriverInformation, ISensor, ISsiPositioning, ISsiSatellites, ISsiRtkSurvey, IObservationContainer, ICoordinateObservation
        {
            public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
            public event EventHandler<SensorErrorEventArgs> ErrorOccurred;
            public event EventHandler<PositioningObservationEventArgs> NewPositioningObservations;
            public event EventHandler<SatelliteUpdateEventArgs> SatellitesUpdate;

            public void Observe() { NewPositioningObservations(this, new PositioningObservationEventArgs(this)); }

            private static IAsyncResult Complete(AsyncCallback callback)
            {
                var thread = new Thread(() => callback(null));
                thread.Start();
                thread.Join();
                return null;
            }

            public IDriverInformation Information { get { return this; } }
            public ISensor CreateSensor() { return this; }
            public Guid UniqueId { get { return Guid.Empty; } }
            public string DisplayName { get { return "Test receiver"; } }
            public string Version { get { return "1.0"; } }
            public string Copyright { get { return ""; } }
            public string LicenseName { get { return "Test"; } }

            public Brimeto.Ssi.Connection.ConnectionState ConnectionState { get { return Brimeto.Ssi.Connection.ConnectionState.Connected; } }
            public IConnectionParameter CreateConnectionParameter(ConnectionParameterType type) { return null; }
            public IAsyncResult BeginConnect(ConnectionSettings settings, AsyncCallback callback) { return Complete(callback); }
            public void EndConnect(IAsyncResult result) { }
            public IAsyncResult BeginDisconnect(AsyncCallback callback) { return Complete(callback); }
            public void EndDisconnect(IAsyncResult result) { }
            public bool IsSupported<T>() { return false; }
            public T GetInterface<T>() { return this is T ? (T)(object)this : default(T); }
            public void Dispose() { }

            public bool IsSupported(PositioningParameterType type) { return false; }
            public IPositioningParameter CreatePositioningParameter(PositioningParameterType type) { return null; }
            public void StartPositioning(PositioningSettings settings) { }
            public void StartSatelliteStreaming() { }

            public SurveyState SurveyState { get { return SurveyState.NotStarted; } }
            public IList<LinkParameterType> ListSupportedLinkParameterTypes() { return null; }
            public IList<CorrectionDataSourceType> ListSupportedCorrectionDataSourceTypes(LinkParameterType linkParameterType) { return null; }
            public IList<RtkFeatureType> ListSupportedRtkFeatureTypes(CorrectionDataSourceType correctionDataSourceType) { return null; }
            public bool IsSupported(CorrectionDataSourceType correctionDataSourceType, RtkFeatureType featureType) { return false; }
            public ILinkParameter CreateLinkParameter(LinkParameterType type) { return null; }
            public ICorrectionDataSource CreateCorrectionDataSource(CorrectionDataSourceType type) { return null; }
            public IRtkFeature CreateRtkFeature(RtkFeatureType type) { return null; }
            public IAsyncResult BeginStartSurvey(SurveySettings settings, AsyncCallback callback) { return null; }
            public void EndStartSurvey(IAsyncResult result) { }
            public void EndSurvey() { }

            public bool HasObservation<TObservation>(ObservationType<TObservation> type) where TObservation : IObservation { return (object)type == ObservationType.Coordinate; }
            public TObservation GetObservation<TObservation>(ObservationType<TObservation> type) where TObservation : IObservation { return (TObservation)(object)this; }
            public Coordinates Coordinates { get { return new Coordinates(7.44, 46.95, 540.0); } }
        }
    }
}
