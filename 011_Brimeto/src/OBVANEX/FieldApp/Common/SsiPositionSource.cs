/*
 * Adapts a GNSS receiver reached through the SSI driver layer into the app's position source. It
 * picks a driver and creates its sensor, then connects over Bluetooth, an Android service or an
 * unspecified link. Each batch of positioning observations becomes a GnssPosition with correction
 * status, antenna-adjusted altitude and a heading taken from velocity or the compass. Sensor and
 * timer callbacks arrive off the main thread and are passed through IMainThreadInvoker before most
 * base-class events and alerts fire. A one-shot 3-second watchdog tracks whether positions are
 * still arriving, and a 10-second repeating task polls battery and RTX subscription state.
 * Real-time correction configurations are checked against the receiver's supported link types,
 * reapplied after each connection, and held back until a first position exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.Ssi;
using Brimeto.Ssi.Connection;
using Brimeto.Ssi.DriverManagement;
using Brimeto.Ssi.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Positioning;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;
using Brimeto.Ssi.Interfaces.Gnss.Satellites;
using Brimeto.Ssi.Interfaces.Gnss.Subscriptions;
using Brimeto.Ssi.Interfaces.Power;
using Brimeto.Ssi.Interfaces.Subscriptions;
using Brimeto.OBVANEX.Resources;
using ConnectionState = Brimeto.MGISSDK.Positions.ConnectionState;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class SsiPositionSource : PositionSourceBase, IRealtimeStatusProvider, IRealtimeConfigurationManager
    {
        /// <summary>
        /// Shared instance, set only by the two Initialize overloads and read through Instance; it
        /// is null until Initialize has run.
        /// </summary>
        private static SsiPositionSource _instance;
        private readonly SettingsManager _settingsManager;
        /// <summary>
        /// One-shot watchdog: every coordinate observation rearms it for 3000 ms, and if it fires
        /// the source reports that positions have stopped arriving.
        /// </summary>
        private Timer _receivingPositionsTimer;
        /// <summary>
        /// Repeating task that calls UpdateSensorStatus every 10000 ms; OnConnectionCompleted
        /// starts it after a successful connection and Disconnect stops it.
        /// </summary>
        private readonly TimerTask _statusTimer;
        /// <summary>
        /// Static, so the license state outlives any one instance; driverManager_LicenseException
        /// sets it and nothing in this class clears it except the public setter.
        /// </summary>
        private static bool _licenseInError;
        /// <summary>
        /// Starts empty and changes only through the LicenseErrorString setter; the license
        /// exception handler does not fill it.
        /// </summary>
        private static string _licenseErrorString = "";

        /// <summary>
        /// Searched by display name in SelectDriver and extended by the driver manager's NewDriver
        /// event as drivers are discovered.
        /// </summary>
        private List<IDriver> _drivers = new List<IDriver>();
        private IDriver _selectedDriver;
        private ISensor _sensor;
        /// <summary>
        /// Chooses which branch Connect takes; the BluetoothCommunicator and AndroidServiceSettings
        /// setters overwrite it, so whichever of them was set last decides the link.
        /// </summary>
        private ConnectionType _connectionType = ConnectionType.Unspecified;

        private ISsiPositioning _ssiPositioning;
        private ISsiSatellites _satellites;
        private ISsiRtkSurvey _rtkSurvey;
        private ICommunicator _bluetoothCommunicator;

        /// <summary>
        /// Configuration most recently passed to the private LoadConfiguration, null included;
        /// OnConnectionCompleted reapplies it after each connection if the receiver supports it.
        /// </summary>
        private FieldSystemConfiguration _lastConfiguration = null;
        /// <summary>
        /// Configuration held back because no position existed yet; the observation handler retries
        /// it once a coordinate arrives, and every LoadConfiguration call clears it first.
        /// </summary>
        private FieldSystemConfiguration _configurationWaitingForPosition = null;
        private RealtimeCoordinateTransformer _realtimeCoordinateTransformer;
        private SsiRealtimeConfigurationHandler _realtimeConfigurationHandler;
        /// <summary>
        /// Sources published by LoadConfiguration; the solution-type mappers read Source1 from it
        /// to name the link behind a corrected fix, and return Unknown while it is null.
        /// </summary>
        private ConfiguredRealtimeSources _configuredRealtimeSources = null;

        /// <summary>
        /// Caches of the last values raised through the realtime status events; the change checks
        /// in UpdateRealtimeStatus and UpdateRealtimeStatusExternal compare new readings against
        /// them.
        /// </summary>
        private RealtimeStatus _realtimeStatus = null;
        private RealtimeStatusExternal _realtimeStatusExternal = null;
        private RealtimeStatusOmniStar _realtimeStatusOmniStar = null;
        private RealtimeStatusRtx _realtimeStatusRtx = null;
        private RealtimeStatusSbas _realtimeStatusSbas = null;

        /// <summary>
        /// Starts at -1 so the first battery reading always differs and gets reported; later
        /// readings are reported only when the level changes.
        /// </summary>
        private int _previousBatteryLevel = -1;
        /// <summary>
        /// Latches so each battery alert is shown once; both reset when the receiver reports a
        /// normal battery state.
        /// </summary>
        private bool _batteryLowShown = false;
        private bool _batteryCriticalShown = false;
        /// <summary>
        /// Both states are written on the SSI callback thread and read inside the main-thread
        /// lambda of Sensor_ConnectionStateChanged to spot a failed connection attempt.
        /// </summary>
        private ConnectionState _currentConnectionState;
        private ConnectionState _previousConnectionState;
        private ICompass _compass;
        /// <summary>
        /// True only while the latest position took its heading from the compass;
        /// compass_HeadingReceived forwards headings only while it is set.
        /// </summary>
        private bool _usingCompassHeading = false;
        private IAndroidServiceConnectionSettingsProvider _androidServiceSettings;

        /// <summary>
        /// Replaces the shared instance with one whose driver list starts empty and is filled by
        /// NewDriver events.
        /// </summary>
        public static void Initialize(IDriverManager driverManager)
        {
            _instance = new SsiPositionSource(driverManager);
        }

        /// <summary>
        /// Seeds the instance with the caller's driver list; that same list object is later
        /// extended by NewDriver events.
        /// </summary>
        public static void Initialize(IDriverManager driverManager, List<IDriver> drivers)
        {
            _instance = new SsiPositionSource(driverManager, drivers);
        }

        /// <summary>
        /// Builds a new IsvDetails on every read from two constant values.
        /// </summary>
        public static IsvDetails IsvDetails
        {
            get
            {
                const string isvId = "00000000-0000-0000-0000-000000000000";
                return new IsvDetails("TerraFlex Mobile", isvId);
            }
        }

        /// <summary>
        /// Chains to the main constructor first, so timers and event hooks exist before the
        /// caller's list replaces the empty default list.
        /// </summary>
        private SsiPositionSource(IDriverManager driverManager, List<IDriver> drivers)
            : this(driverManager)
        {
            _drivers = drivers;
        }

        private SsiPositionSource(IDriverManager driverManager)
        {
            _settingsManager = SettingsManager.Instance;
            // Created disarmed, with infinite due time and period; only a coordinate observation
            // arms it.
            _receivingPositionsTimer = new Timer(receivingPositionsTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
            // The compass subscription lasts for the instance's lifetime and is removed in
            // Dispose.
            _compass = Services.Get<ICompass>();
            _compass.HeadingReceived += compass_HeadingReceived;
            // Only creates the task; OnConnectionCompleted calls Start on it after each successful
            // connection.
            _statusTimer = TimerTask.CreateRepeatingTimerTask(10000, UpdateSensorStatus);

            var dataManager = ApplicationController.Instance.DataManager;
            _realtimeCoordinateTransformer = new RealtimeCoordinateTransformer(dataManager);
            
            // Altitude adjustment in the observation handler reads these settings. The driver
            // manager casts that follow require the Android DriverManager; any other
            // IDriverManager throws InvalidCastException here.
            AntennaSettings = _settingsManager.AntennaSettings;

            ((Ssi.DriverManagement.Android.DriverManager) driverManager).LicenseException += driverManager_LicenseException;
            ((Ssi.DriverManagement.Android.DriverManager) driverManager).NewDriver += driverManager_NewDriver;
        }

        public override void Dispose()
        {
            // Runs the base cleanup first, then stops the watchdog before disposing it and
            // detaches the compass handler.
            base.Dispose();
            _receivingPositionsTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _receivingPositionsTimer.Dispose();
            _compass.HeadingReceived -= compass_HeadingReceived;
            // The transformer is disposed and the field nulled, so the instance must not process
            // observations after Dispose.
            _realtimeCoordinateTransformer.Dispose();
            _realtimeCoordinateTransformer = null;
        }

        /// <summary>
        /// Static flag set by driverManager_LicenseException or by this setter; reading it does not
        /// reset it.
        /// </summary>
        public static bool LicenseError
        {
            get
            {
                return _licenseInError;
            }
            set
            {
                _licenseInError = value;
            }
        }

        /// <summary>
        /// Message text kept for callers; this class writes it only through this setter.
        /// </summary>
        public static string LicenseErrorString
        {
            get
            {
                return _licenseErrorString;
            }
            set
            {
                _licenseErrorString = value;
            }
        }

        public static SsiPositionSource Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Connect handles only Unspecified, Bluetooth and AndroidService; the link setters below
        /// write this property rather than the field.
        /// </summary>
        public ConnectionType ConnectionType
        {
            get { return _connectionType; }
            set
            {
                _connectionType = value;
            }
        }

        public ICommunicator BluetoothCommunicator
        {
            get { return _bluetoothCommunicator; }
            set
            {
                _bluetoothCommunicator = value;
                // A communicator switches the link to Bluetooth; assigning null falls back to
                // Unspecified, even if an Android service link had been chosen before.
                ConnectionType = (_bluetoothCommunicator == null) ? ConnectionType.Unspecified : ConnectionType.Bluetooth;
            }
        }

        public IAndroidServiceConnectionSettingsProvider AndroidServiceSettings
        {
            get { return _androidServiceSettings; }
            set
            {
                _androidServiceSettings = value;
                // A settings provider switches the link to AndroidService; assigning null falls
                // back to Unspecified, even if Bluetooth had been chosen before.
                ConnectionType = (_androidServiceSettings == null) ? ConnectionType.Unspecified : ConnectionType.AndroidService;
            }
        }

        public IDriver SelectedDriver
        {
            get { return _selectedDriver; }
            // Assigning here skips SelectDriver, so no new sensor is created and Connect keeps
            // using the sensor built for the previously selected driver.
            set { _selectedDriver = value; }
        }

        public bool IsMockDriverSelected
        {
            // A driver counts as mock when its license name contains "Mock"; string.Contains
            // compares ordinally and case-sensitively, and with no driver selected the result is
            // false.
            get { return _selectedDriver != null && _selectedDriver.Information.LicenseName.Contains("Mock"); }
        }

        /// <summary>
        /// Returns display names in list order, duplicates included; SelectDriver matches against
        /// these same names.
        /// </summary>
        public List<string> GetDriverNames()
        {
            List<string> displayNames = new List<string>();
            foreach (IDriver driver in _drivers)
            {
                displayNames.Add(driver.Information.DisplayName);
            }

            return displayNames;
        }

        public void SelectDriver(string displayName)
        {
            Log.Instance.InfoFormat("Ssi SelectDriver: {0}", displayName);
            // Reselecting the current driver keeps the existing sensor, its connection and its
            // subscriptions untouched.
            if (_selectedDriver != null && _selectedDriver.Information.DisplayName == displayName)
            {
                return;
            }
            
            // The loop does not stop at the first hit, so if several drivers share a display name
            // the last one in the list is selected.
            foreach (IDriver driver in _drivers)
            {
                if (driver.Information.DisplayName == displayName)
                {
                    _selectedDriver = driver;
                }
            }

            if (_selectedDriver == null)
            {
                throw new DriverException("SSI driver was not found", DriverExceptionType.DriverNotFound);
            }

            // The previous sensor's state handler is detached and the sensor disposed before a
            // replacement is created.
            if (_sensor != null)
            {
                _sensor.ConnectionStateChanged -= Sensor_ConnectionStateChanged;
                _sensor.Dispose();
            }
            _sensor = _selectedDriver.CreateSensor();
            // CreateSensor may return null; _sensor then stays null and a later Connect ends in
            // its catch with ConnectionFailed.
            if (_sensor != null)
            {
                _sensor.ConnectionStateChanged += Sensor_ConnectionStateChanged;
                _sensor.ErrorOccurred += Sensor_ErrorOccurred;
            }
        }

        /// <summary>
        /// Sensor errors are only logged; connection state changes reach the app only through
        /// Sensor_ConnectionStateChanged.
        /// </summary>
        void Sensor_ErrorOccurred(object sender, SensorErrorEventArgs e)
        {
            Log.Instance.ErrorFormat("Sensor_ErrorOccurred: {0}", e.Exception.Message);
            Log.Instance.ErrorFormat(e.Exception.StackTrace);
        }

        public override bool SupportsRealTimeCorrections
        {
            get { return true; }
        }

        public override bool SupportsSatelliteCount
        {
            get { return true; }
        }

        public override bool SupportsDops
        {
            get { return true; }
        }

        public override bool SupportsBatteryLevel
        {
            get { return true; }
        }

        public override string ReceiverIdentification
        {
            get
            {
                // Defaults to an empty string, which is returned whenever the sensor is not
                // connected or exposes no model property.
                string result = string.Empty;
                // An Android service link reports a name held in settings instead of querying the
                // sensor.
                if (ConnectionType == ConnectionType.AndroidService)
                {
                    result = SettingsManager.BlueBottleName;
                }
                else if (_sensor != null && _sensor.ConnectionState == Ssi.Connection.ConnectionState.Connected)
                {
                    // The model is read only while the sensor reports Connected, because the
                    // property interface is queried from the live sensor.
                    var sensorProperties = _sensor.GetInterface<Ssi.Interfaces.SensorProperties.ISsiSensorProperties>();
                    if (sensorProperties != null)
                    {
                        var modelProperty = sensorProperties.GetProperty<Ssi.Interfaces.SensorProperties.ISensorModelProperty>();
                        if (modelProperty != null)
                        {
                            result = modelProperty.Value;
                            // Two specific model strings are shortened to short labels; any other
                            // model string is returned unchanged.
                            if (result == "Brimeto PG200")
                            {
                                result = "R1/PG200";
                            }
                            else if (result == "Brimeto R2")
                            {
                                result = "R2";
                            }
                        }
                    }                    
                }
                return result;
            }
        }

        public override void Connect()
        {
            Log.Instance.InfoFormat("Ssi Connect using connection type {0}", _connectionType);
            // Filled only by the Bluetooth and AndroidService branches; the Unspecified branch
            // passes settings without a parameter list.
            var parameters = new List<IConnectionParameter>();
	
            // Connecting is raised before BeginConnect; a synchronous failure raises ConnectionFailed.
            OnConnectionStateChanged(ConnectionState.Connecting);
            try
            {
                if (_connectionType == ConnectionType.Unspecified)
                {
                    // With no link chosen, the settings carry only the Unspecified connection
                    // type.
                    _sensor.BeginConnect(new ConnectionSettings(_connectionType), OnConnectionCompleted);
                }
                else if (_connectionType == ConnectionType.Bluetooth)
                {
                    // The ExternalSettings parameter carries the communicator assigned through
                    // BluetoothCommunicator; the cast assumes the sensor returns that parameter
                    // type for this request.
                    IConnectionParameterExternalSettings connectionParameter = (IConnectionParameterExternalSettings)_sensor.CreateConnectionParameter(ConnectionParameterType.ExternalSettings);
                    connectionParameter.Communicator = _bluetoothCommunicator;

                    parameters.Add(connectionParameter);

                    _sensor.BeginConnect(new ConnectionSettings(ConnectionType.Bluetooth, parameters), OnConnectionCompleted);
                }
                else if (_connectionType == ConnectionType.AndroidService)
                {
                    // The AndroidServiceSettings parameter carries the provider assigned through
                    // AndroidServiceSettings; the cast assumes the sensor returns that parameter
                    // type.
                    IConnectionParameterAndroidServiceSettings connectionParameter = (IConnectionParameterAndroidServiceSettings)_sensor.CreateConnectionParameter(ConnectionParameterType.AndroidServiceSettings);
                    connectionParameter.AndroidServiceConnectionSettingsProvider = AndroidServiceSettings;

                    parameters.Add(connectionParameter);

                    _sensor.BeginConnect(new ConnectionSettings(_connectionType, parameters), OnConnectionCompleted);

                }
            }
            catch (System.Exception ex)
            {
                // Reached for synchronous failures, including a null _sensor; asynchronous
                // failures are reported later by OnConnectionCompleted.
                Log.Instance.ErrorFormat("Ssi connect failed: {0}", ex.Message);
                Log.Instance.ErrorFormat(ex.StackTrace);
                OnConnectionStateChanged(ConnectionState.ConnectionFailed);
            }
        }

        public override void Disconnect()
        {
	        Log.Instance.Info("Ssi Disconnect");
            // Clearing the flag before disconnecting stops compass_HeadingReceived from forwarding
            // headings during teardown.
            _usingCompassHeading = false;
	        // Stopping polling first keeps UpdateSensorStatus from querying the sensor while it
	        // disconnects; _sensor has no null guard, so SelectDriver must have run.
	        _statusTimer.Stop();
            _sensor.BeginDisconnect(OnDisconnectCompleted);
        }

        public void LoadConfiguration(Guid? configurationID)
        {
            DataManager dataManager = ApplicationController.Instance.DataManager;
            // A null ID or an ID with no stored configuration both lead to the no-realtime path in
            // the private overload.
            var configuration = (configurationID == null) ? null : FieldSystemConfiguration.GetFieldConfigurationByID(dataManager, (Guid)configurationID);

            // An unsupported configuration is announced, its stored ID is cleared and null is
            // loaded instead, so the receiver runs without realtime corrections.
            if (configuration != null && !IsConfigurationSupported(configuration))
            {
                Services.Get<IAlertService>().Show("", TerraFlexStrings.RealTimeConfigurationNotSupported);
                _settingsManager.MobileConfigurationID = null;
                configuration = null;
            }

            LoadConfiguration(configuration);
        }

        public void InstallOption(string code)
        {
            // Without a sensor or an option-code interface the call silently does nothing.
            if (_sensor != null)
            {
                ISsiOptionCode optionCode = _sensor.GetInterface<ISsiOptionCode>();
                if (optionCode != null)
                {
                    try
                    {
                        // Only synchronous start failures are caught and logged; the completion
                        // callback OnCodeInstalled refreshes RTX subscription status whatever the
                        // outcome.
                        optionCode.BeginInstallOptionCode(code, OnCodeInstalled);
                    }
                    catch (System.Exception ex)
                    {
                        Log.Instance.ErrorFormat("Error installing code: {0}", ex.Message);
                    }
                }
            }
        }

        public event ConfiguredRealtimeSourcesEventHandler ConfiguredRealtimeSourcesChanged;
        public event RealtimeStatusEventHandler RealtimeStatusReceived;
        public event RealtimeStatusExternalEventHandler RealtimeStatusExternalReceived;
        public event RealtimeStatusOmniStarEventHandler RealtimeStatusOmniStarReceived;
        public event RealtimeStatusRtxEventHandler RealtimeStatusRtxReceived;
        public event RealtimeStatusSbasEventHandler RealtimeStatusSbasReceived;

        public ConfiguredRealtimeSources ConfiguredRealtimeSources
        {
            get { return _configuredRealtimeSources; }
        }

        public RealtimeStatus RealtimeStatus
        {
            get { return _realtimeStatus; }
        }

        public RealtimeStatusExternal RealtimeStatusExternal
        {
            get { return _realtimeStatusExternal; }
        }

        public RealtimeStatusOmniStar RealtimeStatusOmniStar
        {
            get { return _realtimeStatusOmniStar; }
        }

        public RealtimeStatusRtx RealtimeStatusRtx
        {
            get { return _realtimeStatusRtx; }
        }

        public RealtimeStatusSbas RealtimeStatusSbas
        {
            get { return _realtimeStatusSbas; }
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            // Antenna defaults depend on ReceiverIdentification, which reads the model only while
            // the sensor reports Connected, so this must run after the connection is up.
            _settingsManager.ConfigureDefaultAntennaSettings(ReceiverIdentification);
        }

        protected override void OnDisconnected()
        {
            // After the base handling, the cached statuses are cleared so their getters return
            // null until new data arrives; ConfiguredRealtimeSources is kept.
            base.OnDisconnected();

            _realtimeStatus = null;
            _realtimeStatusExternal = null;
            _realtimeStatusRtx = null;
            _realtimeStatusSbas = null;   
        }

        protected override void OnReceivingPositionsChanged(bool receivingPositions)
        {
            base.OnReceivingPositionsChanged(receivingPositions);
            // When positions stop, the realtime status falls back to None with age 0;
            // UpdateRealtimeStatus publishes this only if it differs from the cached status.
            if (!receivingPositions)
            {
                UpdateRealtimeStatus(RealtimeSourceType.None, 0);
            }
        }

        private void driverManager_LicenseException(object sender, System.Exception ex)
        {
            // Logs and sets the static flag only; LicenseErrorString is left as it was.
            Log.Instance.Error("DriverManager license exception in SsiPositionSource", ex);
            _licenseInError = true;
        }

        private void driverManager_NewDriver(object sender, Ssi.Core.Portable.NewDriverEventArgs e)
        {
            // Appends to whatever list _drivers refers to, including a list handed in through
            // Initialize.
            _drivers.Add(e.Driver);
        }

        private void ssiPositioning_NewPositioningObservations(object sender, PositioningObservationEventArgs e)
        {
            // The SSI thread only queues work; reading the observations, building the position and
            // raising base events all happen on the main thread.
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                IObservationContainer observationContainer = e.GetObservations();
                bool receivingPositions = false;
                GnssPosition gnssPosition = null;
                RealtimeSourceType realtimeSourceType = RealtimeSourceType.None;

                // Only batches carrying a coordinate count as positions and rearm the watchdog;
                // other batches still refresh realtime status and solution state.
                if (observationContainer.HasObservation<ICoordinateObservation>(ObservationType.Coordinate))
                {
                    receivingPositions = true;
                    gnssPosition = CreateGnssPosition(observationContainer, out realtimeSourceType);

                    // Wait 3 seconds for a new position, otherwise disable receiving K positions
                    _receivingPositionsTimer.Change(3000, Timeout.Infinite);
                }

                // Correction age is zero when absent and truncated to whole seconds, so 2.9 s
                // becomes 2 and the status changes only when the whole-second value changes.
                TimeSpan correctionAge = new TimeSpan();
                GetObservation<ICorrectionAgeObservation>(observationContainer, ObservationType.CorrectionAge, obs => { correctionAge = obs.Age; });
                // For a batch without a coordinate the source stays None, so status may flip to
                // None with age 0 until the next position.
                UpdateRealtimeStatus(realtimeSourceType, (int) correctionAge.TotalSeconds);
                UpdateRealtimeStatusExternal();

                if (gnssPosition != null)
                {
                    // The datum shift is applied before the antenna values. Example: altitude
                    // 100.0 with an actual antenna height of 2.0 gives AntennaAdjustedAltitude
                    // 98.0; AntennaHeight reports 0 when no height is set.
                    _realtimeCoordinateTransformer.ApplyRealtimeDatumShiftIfNecessary(gnssPosition, realtimeSourceType);
                    gnssPosition.AntennaHeight = AntennaSettings.AntennaHeight.HasValue ? AntennaSettings.AntennaHeight.Value : 0;
                    gnssPosition.AntennaAdjustedAltitude = gnssPosition.Altitude - AntennaSettings.GetActualAntennaHeight();
                    OnNewPosition(gnssPosition);
                }

                // Raised after OnNewPosition, so listeners for receiving state see the new
                // position already published.
                OnReceivingPositionsChanged(receivingPositions);

                // Missing observations leave zero satellites and NaN DOPs; the DOP values pass
                // through float on the way.
                int satelliteCount = 0;
                double hdop = Double.NaN;
                double pdop = Double.NaN;

                GetObservation<ISatellitesObservation>(observationContainer, ObservationType.Satellites, obs => { satelliteCount = obs.NumberOfSatellites; });
                GetObservation<IDilutionOfPrecisionObservation>(observationContainer, ObservationType.DilutionOfPrecision, obs => { hdop = (float)obs.HDOP; });
                GetObservation<IDilutionOfPrecisionObservation>(observationContainer, ObservationType.DilutionOfPrecision, obs => { pdop = (float)obs.PDOP; });

                var solutionState = new SolutionState() { SatelliteCount = satelliteCount, HDOP = hdop, PDOP = pdop };
                OnSolutionStateChanged(solutionState);

                // Retries a configuration held back for lack of a position; if MostRecentPosition
                // is still null, LoadConfiguration holds it back again.
                if (receivingPositions && _configurationWaitingForPosition != null)
                {
                    LoadConfiguration(_configurationWaitingForPosition);
                }
            });
        }

        private void Sensor_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            Log.Instance.InfoFormat("SSi Sensor_ConnectionStateChanged {0}", e.ConnectionState);
            // The previous state is kept so the main-thread code can tell a failed attempt,
            // Connecting then ConnectionFailed, from a link lost later.
            _previousConnectionState = _currentConnectionState;
            // SSI states outside the five mapped values become ConnectionFailed.
            _currentConnectionState = ConnectionStateFromSsiConnectionState(e.ConnectionState);
	    
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                OnConnectionStateChanged(_currentConnectionState);
                // The failed-to-connect alert needs ConnectionFailed directly after Connecting;
                // ConnectionLost shows its own alert whatever the previous state was.
                if (_previousConnectionState == ConnectionState.Connecting && _currentConnectionState == ConnectionState.ConnectionFailed)
                {
                    Services.Get<IAlertService>().Show("", TerraFlexStrings.FailedToConnectToExternalReceiver);
                }
                else if (_currentConnectionState == ConnectionState.ConnectionLost)
                {
                    Services.Get<IAlertService>().Show("", TerraFlexStrings.ConnectionToExternalReceiverLost);
                }
		
                OnConnectionStateChanged(_currentConnectionState);
            });
        }

        private void Sensor_SatellitesUpdate(object sender, SatelliteUpdateEventArgs e)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                // Picks the SBAS satellite with the highest SNR1; on a tie the first one seen
                // wins.
                var satellites = e.SatelliteContainer.Satellites;
                double strongestSbasSnr = 0;
                int satelliteNumber = 0;
                foreach (ISatellite satellite in satellites)
                {
                    if (satellite.SatelliteType == SatelliteType.Sbas && satellite.SNR1 > strongestSbasSnr)
                    {
                        strongestSbasSnr = satellite.SNR1;
                        satelliteNumber = satellite.Number;
                    }
                }
                // With no SBAS satellite in view this publishes satellite number 0 and SNR 0; it
                // is raised on every update, with no change check.
                var realtimeStatusSbas = new RealtimeStatusSbas { SatelliteNumber = satelliteNumber, SNR = strongestSbasSnr };
                OnRealtimeStatusSbas(realtimeStatusSbas);
            });
        }

        /// <summary>
        /// Runs on the timer thread 3 s after the last coordinate and passes the stopped state to
        /// the main thread.
        /// </summary>
        private void receivingPositionsTimer_Elapsed(object state)
        {
            // No position in last 3 seconds
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() => { OnReceivingPositionsChanged(false); });
        }

        private void compass_HeadingReceived(float magneticHeading, float trueHeading)
        {
            // Forwards a compass heading only while connected and while positions use compass
            // heading, and only when the difference from MostRecentHeading, scaled by
            // Constants.DegreesPerRadian, exceeds 2.0.
            if (IsConnected && _usingCompassHeading && Math.Abs(trueHeading - MostRecentHeading) * Constants.DegreesPerRadian > 2.0)
            {
                OnNewHeading(trueHeading);
            }
        }

        /// <summary>
        /// Runs on the SSI callback thread. The interfaces must be resolved before positioning and
        /// streaming start, and any exception turns into a ConnectionFailed state on the main
        /// thread. The last configuration is reapplied on the main thread.
        /// </summary>
        private void OnConnectionCompleted(IAsyncResult ar)
        {
            Log.Instance.InfoFormat("Ssi OnConnectionCompleted");
            try
            {
                // If EndConnect throws, control jumps to the catch, so no interfaces are resolved
                // and the status timer stays stopped.
                _sensor.EndConnect(ar);

                ConnectToSensorInterfaces();

                // Positioning and satellite streaming start independently whenever their interface
                // exists, but observation handlers are attached only when both exist.
                if (_ssiPositioning != null)
                {
                    StartPositioning();
                }

                if (_satellites != null)
                {
                    _satellites.StartSatelliteStreaming();
                }

                // The Connected state and the configuration reload are queued as separate
                // main-thread calls.
                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    OnConnectionStateChanged(ConnectionState.Connected);
                });

                // The configuration is checked again with the freshly resolved RTK interface, so
                // one chosen while disconnected is tested against the connected receiver.
                if (_lastConfiguration != null && IsConfigurationSupported(_lastConfiguration))
                {
                    Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() => { LoadConfiguration(_lastConfiguration); });
                }

                // Polling starts only when every earlier step succeeded; an exception before this
                // leaves the timer stopped.
                _statusTimer.Start();
            }
            catch (System.Exception ex)
            {
                Log.Instance.ErrorFormat("on connect failed : {0}", ex.Message);
                Log.Instance.Error(ex.StackTrace);
                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    OnConnectionStateChanged(ConnectionState.ConnectionFailed);
                });

            }
        }

        private void StartPositioning()
        {
            // Each parameter is added only when the positioning interface reports support for it;
            // unsupported ones are left out of the settings.
            var parameters = new PositioningSettings();
            if (_ssiPositioning.IsSupported(PositioningParameterType.MotionState))
            {
                var motionState = (IPositioningParameterMotionState)_ssiPositioning.CreatePositioningParameter(PositioningParameterType.MotionState);
                motionState.State = MotionState.Logging;
                parameters.Add(motionState);
            }
            if (_ssiPositioning.IsSupported(PositioningParameterType.Rate))
            {
                var rate = (IPositioningParameterRate) _ssiPositioning.CreatePositioningParameter(PositioningParameterType.Rate);
                // Positions are requested at 1 Hz, which the 3-second watchdog tolerates with room
                // for two missed epochs.
                rate.Rate = PositionRate._1HZ;
                parameters.Add(rate);
            }
            _ssiPositioning.StartPositioning(parameters);
        }

        private void OnDisconnectCompleted(IAsyncResult ar)
        {
            Log.Instance.InfoFormat("OnDisconnectCompleted");
            try
            {
                _sensor.EndDisconnect(ar);
                // Unsubscribing only when both interfaces exist mirrors ConnectToSensorInterfaces,
                // which subscribes only in that case.
                if (_ssiPositioning != null && _satellites != null)
                {
                    _ssiPositioning.NewPositioningObservations -= ssiPositioning_NewPositioningObservations;
                    _satellites.SatellitesUpdate -= Sensor_SatellitesUpdate;
                }
                // Nulling the RTK interface makes LoadConfiguration only remember configurations
                // and IsConfigurationSupported accept them until the next connection.
                _ssiPositioning = null;
                _rtkSurvey = null;
                _satellites = null;

                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    OnConnectionStateChanged(ConnectionState.Disconnected);
                });
            }
            catch (System.Exception)
            {
                // If EndDisconnect throws, the interface references and subscriptions are kept and
                // ConnectionFailed is reported instead of Disconnected.
                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    OnConnectionStateChanged(ConnectionState.ConnectionFailed);
                });
            }
        }
        
        private void OnCodeInstalled(IAsyncResult ar)
        {
            // The IAsyncResult is not inspected; status is refreshed after any completion of the
            // install.
            UpdateRtxSubscriptionStatus();
        }

        private void ConnectToSensorInterfaces()
        {
            _ssiPositioning = _sensor.GetInterface<ISsiPositioning>();
            _satellites = _sensor.GetInterface<ISsiSatellites>();
            // When both interfaces are missing only the positioning warning is logged, and no
            // handler is attached in either missing case.
            if (_ssiPositioning == null || _satellites == null)
            {
                if (_ssiPositioning == null)
                {
                    Log.Instance.Warn("ISsiPositioning interface not found");
                }
                else
                {
                    Log.Instance.Warn("ISsiSatellites interface not found");
                }
            }
            else
            {
                Log.Instance.Info("Ssi Subscribing to events");
                _ssiPositioning.NewPositioningObservations += ssiPositioning_NewPositioningObservations;
                _satellites.SatellitesUpdate += Sensor_SatellitesUpdate;
            }

            _rtkSurvey = _sensor.GetInterface<ISsiRtkSurvey>();
            // Rebuilt on every connection around the current RTK interface, which may be null when
            // the sensor lacks it.
            _realtimeConfigurationHandler = new SsiRealtimeConfigurationHandler(_rtkSurvey, _realtimeCoordinateTransformer);
        }

        private void GetObservation<TObservation>(IObservationContainer observationContainer, ObservationType<TObservation> observationType,
            Action<TObservation> assignmentDelegate) where TObservation : class, IObservation
        {
            // Calls the delegate only when the observation is present and non-null, so the
            // caller's defaults survive a missing observation.
            if (observationContainer.HasObservation(observationType))
            {
                TObservation obs = observationContainer.GetObservation(observationType);
                if (obs != null)
                {
                    assignmentDelegate(obs);
                }
            }
        }

        private void UpdateRealtimeStatus(RealtimeSourceType realtimeSourceType, int correctionAge)
        {
            // Publishes only on change. Example: Internet with age 2 followed by Internet with age
            // 2 raises nothing; a later age 3 raises a new status.
            if (_realtimeStatus == null || _realtimeStatus.Source != realtimeSourceType ||_realtimeStatus.CorrectionAge != correctionAge)
            {
                var status = new RealtimeStatus {Source = realtimeSourceType, CorrectionAge = correctionAge};
                OnRealtimeStatus(status);
            }
        }

        private void UpdateRealtimeStatusExternal()
        {
            bool isConnected = false;
            int bytesReceived = 0;
            int timeConnected = 0;

            // RealtimeStatusExternal gets updated every position, need to cache the values to avoid excessive UI updates
            TCPCommunicator communicator = SsiRealtimeConfigurationHandler.CurrentTcpCommunicator;

            if (communicator != null)
            {
                isConnected = communicator.IsConnected;
                bytesReceived = communicator.BytesReceived;
                timeConnected = communicator.TimeConnected;
            }

            // All three values are compared, so any change in bytes received or connected time, or
            // in the connected flag, publishes a new status.
            if (_realtimeStatusExternal == null || _realtimeStatusExternal.IsConnected != isConnected ||
                _realtimeStatusExternal.BytesReceived != bytesReceived || _realtimeStatusExternal.TimeConnected != timeConnected)
            {
                var status = new RealtimeStatusExternal { IsConnected = isConnected, BytesReceived = bytesReceived, TimeConnected = timeConnected};
                OnRealtimeStatusExternal(status);
            }
        }

        private void OnRealtimeStatus(RealtimeStatus realtimeStatus)
        {
            // The cache is set before handlers run, so a handler reading RealtimeStatus sees the
            // value being raised.
            _realtimeStatus = realtimeStatus;
            if (RealtimeStatusReceived != null)
            {
                RealtimeStatusReceived(realtimeStatus);
            }
        }

        private void OnRealtimeStatusExternal(RealtimeStatusExternal realtimeStatusExternal)
        {
            // Cache first, then the event, matching OnRealtimeStatus.
            _realtimeStatusExternal = realtimeStatusExternal;
            if (RealtimeStatusExternalReceived != null)
            {
                RealtimeStatusExternalReceived(realtimeStatusExternal);
            }
        }

        private void OnRealtimeStatusOmniStar(RealtimeStatusOmniStar realtimeStatusOmniStar)
        {
            // Cache first, then the event; in this class it is called only from LoadConfiguration.
            _realtimeStatusOmniStar = realtimeStatusOmniStar;
            if (RealtimeStatusOmniStarReceived != null)
            {
                RealtimeStatusOmniStarReceived(realtimeStatusOmniStar);
            }
        }

        private void OnRealtimeStatusSbas(RealtimeStatusSbas realtimeStatusSbas)
        {
            // Cache first, then the event, for both satellite updates and configuration resets.
            _realtimeStatusSbas = realtimeStatusSbas;
            if (RealtimeStatusSbasReceived != null)
            {
                RealtimeStatusSbasReceived(realtimeStatusSbas);
            }
        }

        private bool IsConfigurationSupported(FieldSystemConfiguration fieldSystemConfiguration)
        {
            // A configuration counts as supported unless the receiver lists its link types and the
            // first source choice needs one missing from that list.
            bool isSupported = true;
            RealtimeConfiguration realtimeConfiguration = fieldSystemConfiguration.Settings.RealtimeConfiguration;

            // With no RTK interface, or when the receiver returns no list, every configuration is
            // accepted.
            if (_rtkSurvey != null)
            {
                var supportedLinkParameterTypes = _rtkSurvey.ListSupportedLinkParameterTypes();
                if (supportedLinkParameterTypes != null)
                {
                    // A serial-port source needs RTCM port settings, and an RTX source needs the
                    // RTX link; other first choices and the second choice are not checked.
                    if (realtimeConfiguration.SourceChoice1 == RtcRealtimeSourceType.SerialPort &&
                        !supportedLinkParameterTypes.Contains(LinkParameterType.RtcmPortSettings))
                    {
                        isSupported = false;
                    }
                    else if (realtimeConfiguration.SourceChoice1 == RtcRealtimeSourceType.Rtx &&
                        !supportedLinkParameterTypes.Contains(LinkParameterType.RtxLink))
                    {
                        isSupported = false;
                    }
                }
            }

            Log.Instance.InfoFormat("Ssi FieldSystemConfiguration supported = {0}", isSupported);
            return isSupported;
        }

        private void LoadConfiguration(FieldSystemConfiguration fieldSystemConfiguration)
        {
            // Remembered before any check, so even a configuration that cannot be applied now is
            // reapplied by OnConnectionCompleted.
            _lastConfiguration = fieldSystemConfiguration;
            _configurationWaitingForPosition = null;
            // Without an RTK interface nothing is sent or published; sources and statuses keep
            // their previous values.
            if (_rtkSurvey == null)
            {
                return;
            }
			RealtimeSourceType source1 = RealtimeSourceType.None;
			RealtimeSourceType source2 = RealtimeSourceType.None;
	        
            if (fieldSystemConfiguration == null)
            {
                // Clears realtime on the receiver; the published sources become None for both
                // choices.
                _realtimeConfigurationHandler.ApplyNoRealtimeConfiguration();
                Log.Instance.Info("GNSS Realtime set to: None");
            }
            else
            {
                var realtimeConfiguration = fieldSystemConfiguration.Settings.RealtimeConfiguration;

                // RTX requires a position before you can configure it, so delay configurating until position is received
                if (MostRecentPosition == null)
                {
                    // Held back until a position arrives, because the handler is given
                    // MostRecentPosition; no sources or statuses are published yet.
                    _configurationWaitingForPosition = fieldSystemConfiguration;
                    return;
                }

                _realtimeConfigurationHandler.ApplyRealtimeConfiguration(realtimeConfiguration, MostRecentPosition);
                Log.Instance.InfoFormat("GNSS Realtime Set to: " + realtimeConfiguration.SourceChoice1);
                // Both configured choices are converted so the solution-type mappers can name the
                // correction link.
                source1 = ConfiguredRealtimeSources.ConvertRtcRealtimeSourceType(realtimeConfiguration.SourceChoice1);
                source2 = ConfiguredRealtimeSources.ConvertRtcRealtimeSourceType(realtimeConfiguration.SourceChoice2);
            }

            // Listeners get the new sources first, then every status is reset to an empty object
            // so values from the previous configuration are dropped.
            _configuredRealtimeSources = new ConfiguredRealtimeSources { Source1 = source1, Source2 = source2};

            if (ConfiguredRealtimeSourcesChanged != null)
            {
                ConfiguredRealtimeSourcesChanged(_configuredRealtimeSources);
            }
            // The resets also overwrite the caches, so the next UpdateRealtimeStatus call compares
            // against an empty status.
            OnRealtimeStatus(new RealtimeStatus());
            OnRealtimeStatusExternal(new RealtimeStatusExternal());
            OnRealtimeStatusOmniStar(new RealtimeStatusOmniStar());
            OnRealtimeStatusSbas(new RealtimeStatusSbas());
            
        }

        private GnssPosition CreateGnssPosition(IObservationContainer observationContainer, out RealtimeSourceType realtimeSourceType)
        {
            // Callers check for a coordinate observation first; this reads it without a null
            // check.
            var coordObs = observationContainer.GetObservation(ObservationType.Coordinate);

            var gnssPosition = new GnssPosition(coordObs.Coordinates.Latitude, coordObs.Coordinates.Longitude, coordObs.Coordinates.Height);

            // Accuracy: The estimated accuracy of this position. This is the distance to the known "true" position for 95% of the measurements.
            // For ex. if Accuracy is 2.5, then 95% of the measurements fall within 2.5 meters of the known true position.
            GetObservation<IPrecisionObservation>(observationContainer, ObservationType.Precision, obs => { gnssPosition.HorizontalAccuracy = obs.HorizontalPrecision; });
            GetObservation<IPrecisionObservation>(observationContainer, ObservationType.Precision, obs => { gnssPosition.VerticalAccuracy = obs.VerticalPrecision; });
            GetObservation<IGpsTimeObservation>(observationContainer, ObservationType.GpsTime, obs => { gnssPosition.GPSTime = GpsTimeConverter.FromUtc(obs.GpsTime); });
            GetObservation<IDilutionOfPrecisionObservation>(observationContainer, ObservationType.DilutionOfPrecision, obs => { gnssPosition.HDOP = (float) obs.HDOP; });
            GetObservation<IDilutionOfPrecisionObservation>(observationContainer, ObservationType.DilutionOfPrecision, obs => { gnssPosition.PDOP = (float) obs.PDOP; });

            // The HD solution type takes precedence when present; with neither solution type the
            // source stays None.
            realtimeSourceType = RealtimeSourceType.None;
            CorrectionStatus.Type correctionType = CorrectionStatus.Type.None;

            if (observationContainer.HasObservation<IHDSolutionTypeObservation>(ObservationType.HDSolutionType))
            {
                HDSolutionType solution = observationContainer.GetObservation(ObservationType.HDSolutionType).HDSolutionType;
                realtimeSourceType = RealtimeSourceTypeFromHDSolutionType(solution);
                correctionType = CorrectionTypeFromHDSolutionType(solution);
            }
            else if (observationContainer.HasObservation<ISolutionTypeObservation>(ObservationType.SolutionType))
            {
                SolutionType solution = observationContainer.GetObservation(ObservationType.SolutionType).SolutionType;
                realtimeSourceType = RealtimeSourceTypeFromSolutionType(solution);
                correctionType = CorrectionTypeFromSolutionType(solution);
            }

            // None or Unknown yields a status with no real-time corrections; any named source
            // yields real-time corrections marked as coming from the SSI engine.
            if (realtimeSourceType == RealtimeSourceType.None || realtimeSourceType == RealtimeSourceType.Unknown)
            {
                gnssPosition.CorrectionStatus = new CorrectionStatus(CorrectionStatus.Time.None);
            }
            else
            {
                // epoch observation must be present to be in occupation mode, otherwise assume it's stop and go
                var occupation = (observationContainer.HasObservation<IEpochObservation>(ObservationType.Epoch))
                    ? CorrectionStatus.Occupation.Occupation
                    : CorrectionStatus.Occupation.StopAndGo;
                gnssPosition.CorrectionStatus = new CorrectionStatus(CorrectionStatus.Time.Real, correctionType, CorrectionStatus.Source._3rdParty, occupation);
                gnssPosition.CorrectionEngine = CorrectionEngine.Ssi;
            }

            if (observationContainer.HasObservation<IVelocityObservation>(ObservationType.Velocity))
            {
                var velocityObservation = observationContainer.GetObservation<IVelocityObservation>(ObservationType.Velocity);
                gnssPosition.Heading = velocityObservation.Heading;
                gnssPosition.Speed = velocityObservation.Horizontal;
                // Heading from velocity counts as locked below 0.35 horizontal speed; without a
                // velocity observation the heading is locked.
                gnssPosition.IsHeadingLocked = velocityObservation.Horizontal < 0.35;
            }
            else
            {
                 gnssPosition.IsHeadingLocked = true;
            }

            // if heading is still locked then check compass
            if (gnssPosition.IsHeadingLocked && !float.IsNaN(_compass.TrueHeading))
            {
                // A locked heading is replaced by the compass reading when the compass has one
                // (not NaN), and the flag enables compass_HeadingReceived.
                gnssPosition.Heading = _compass.TrueHeading;
                gnssPosition.IsHeadingLocked = false;
                _usingCompassHeading = true;
            }
            else
            {
                // Any position that does not use the compass clears the flag, which stops compass
                // headings from being forwarded.
                _usingCompassHeading = false;
            }

            return gnssPosition;
        }

        private RealtimeSourceType RealtimeSourceTypeFromSolutionType(SolutionType solutionType)
        {
            // Unknown is the default for solution types not listed in the switch.
            RealtimeSourceType realtimeSourceType = RealtimeSourceType.Unknown;
            switch (solutionType)
            {
                case SolutionType.Autonomous:
                    // Autonomous maps to None even before any sources are configured.
                    realtimeSourceType = RealtimeSourceType.None;
                    break;
                case SolutionType.DGPS:
                case SolutionType.RTKFixed:
                case SolutionType.RTKFloat:
                    // DGPS and RTK fixes name the link from configured Source1; for example
                    // RTKFixed with Source1 Internet yields Internet, and a Source1 outside the
                    // four listed stays Unknown.
                    if (_configuredRealtimeSources == null)
                    {
                        return RealtimeSourceType.Unknown;
                    }
                    if (_configuredRealtimeSources.Source1 == RealtimeSourceType.Internet)
                    {
                        realtimeSourceType = RealtimeSourceType.Internet;
                    }
                    else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.SerialPort)
                    {
                        realtimeSourceType = RealtimeSourceType.SerialPort;
                    }
                    else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxInternet)
                    {
                        realtimeSourceType = RealtimeSourceType.RtxInternet;
                    }
                    else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxSatellite)
                    {
                        realtimeSourceType = RealtimeSourceType.RtxSatellite;
                    }
                    break;
                case SolutionType.SBAS:
                    // SBAS maps directly, without consulting the configured sources.
                    realtimeSourceType = RealtimeSourceType.Sbas;
                    break;
                case SolutionType.RTXFast:
                case SolutionType.RTX:
                    // RTX fixes map only to the two RTX sources; any other configured Source1
                    // leaves the result Unknown.
                    if (_configuredRealtimeSources == null)
                    {
                        return RealtimeSourceType.Unknown;
                    }                    
                    if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxInternet)
                    {
                        realtimeSourceType = RealtimeSourceType.RtxInternet;
                    }
                    else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxSatellite)
                    {
                        realtimeSourceType = RealtimeSourceType.RtxSatellite;
                    }
                    break;
                default:
                    realtimeSourceType = RealtimeSourceType.Unknown;
                    break;
            }
            return realtimeSourceType;
        }

		private RealtimeSourceType RealtimeSourceTypeFromHDSolutionType(HDSolutionType solutionType)
		{
			RealtimeSourceType realtimeSourceType = RealtimeSourceType.Unknown;
		    // Unlike the plain solution mapper, this returns Unknown for every HD solution,
		    // Autonomous and Sbas included, while no sources are configured.
		    if (_configuredRealtimeSources != null)
		    {
		        switch (solutionType)
		        {
		            case HDSolutionType.Autonomous:
		                realtimeSourceType = RealtimeSourceType.None;
		                break;
		            // Float RTK and DGPS take their link from Source1 in the same way as the plain
		            // mapper.
		            case HDSolutionType.FloatRtk:
		            case HDSolutionType.Dgps:
                        if (_configuredRealtimeSources == null)
                        {
                            return RealtimeSourceType.Unknown;
                        }
		                if (_configuredRealtimeSources.Source1 == RealtimeSourceType.Internet)
		                {
		                    realtimeSourceType = RealtimeSourceType.Internet;
		                }
		                else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.SerialPort)
		                {
		                    realtimeSourceType = RealtimeSourceType.SerialPort;
		                }
		                else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxInternet)
		                {
		                    realtimeSourceType = RealtimeSourceType.RtxInternet;
		                }
		                else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxSatellite)
		                {
		                    realtimeSourceType = RealtimeSourceType.RtxSatellite;
		                }
		                break;
		            case HDSolutionType.Sbas:
		                realtimeSourceType = RealtimeSourceType.Sbas;
		                break;
		            // RTX fixes map only to the two RTX sources; any other Source1 stays Unknown.
		            case HDSolutionType.Rtx:
		            case HDSolutionType.RtxFast:
                        if (_configuredRealtimeSources == null)
                        {
                            return RealtimeSourceType.Unknown;
                        }
		                if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxInternet)
		                {
		                    realtimeSourceType = RealtimeSourceType.RtxInternet;
		                }
		                else if (_configuredRealtimeSources.Source1 == RealtimeSourceType.RtxSatellite)
		                {
		                    realtimeSourceType = RealtimeSourceType.RtxSatellite;
		                }
		                break;
		            default:
		                realtimeSourceType = RealtimeSourceType.Unknown;
		                break;
		        }
            }
			return realtimeSourceType;
		}

        private CorrectionStatus.Type CorrectionTypeFromSolutionType(SolutionType solutionType)
        {
            // None is kept for Autonomous and every solution type not listed.
            CorrectionStatus.Type correctionType = CorrectionStatus.Type.None;
            switch (solutionType)
            {
                // Maps each corrected solution type to an accuracy class; for example RTKFloat
                // gives _1m and RTKFixed gives Rtk.
                case SolutionType.DGPS:
                    correctionType = CorrectionStatus.Type._30cm;
                    break;
                case SolutionType.RTKFixed:
                    correctionType = CorrectionStatus.Type.Rtk;
                    break;
                case SolutionType.RTKFloat:
                    correctionType = CorrectionStatus.Type._1m;
                    break;
                case SolutionType.RTX:
                    correctionType = CorrectionStatus.Type.Rtk;
                    break;
                case SolutionType.RTXFast:
                    correctionType = CorrectionStatus.Type.Rtk;
                    break;
                case SolutionType.SBAS:
                    correctionType = CorrectionStatus.Type._1m;
                    break;
            }
            return correctionType;
        }

		private CorrectionStatus.Type CorrectionTypeFromHDSolutionType(HDSolutionType solutionType)
		{
			// None is kept for Autonomous and every HD solution type not listed.
			CorrectionStatus.Type correctionType = CorrectionStatus.Type.None;
			switch  (solutionType)
			{
				// This HD mapping gives FloatRtk the Rtk class and Dgps the _1m class.
				case HDSolutionType.FloatRtk:
                    correctionType = CorrectionStatus.Type.Rtk;
					break;
                case HDSolutionType.Dgps:
                    correctionType = CorrectionStatus.Type._1m;
                    break;
                case HDSolutionType.Rtx:
                    correctionType = CorrectionStatus.Type.Rtk;
                    break;
                case HDSolutionType.RtxFast:
                    correctionType = CorrectionStatus.Type.Rtk;
                    break;                
                case HDSolutionType.Sbas:
                    correctionType = CorrectionStatus.Type._1m;
                    break;                
			}
			return correctionType;
		}

        private ConnectionState ConnectionStateFromSsiConnectionState(Ssi.Connection.ConnectionState state)
        {
            // ConnectionFailed is the fallback for any SSI state not matched below.
            ConnectionState connectionState = ConnectionState.ConnectionFailed;
            switch (state)
            {
                case Ssi.Connection.ConnectionState.Connected:
                    connectionState = ConnectionState.Connected;
                    break;
                case Ssi.Connection.ConnectionState.Connecting:
                    connectionState = ConnectionState.Connecting;
                    break;
                case Ssi.Connection.ConnectionState.ConnectionLost:
                    connectionState = ConnectionState.ConnectionLost;
                    break;
                case Ssi.Connection.ConnectionState.Disconnected:
                    connectionState = ConnectionState.Disconnected;
                    break;
                case Ssi.Connection.ConnectionState.Disconnecting:
                    connectionState = ConnectionState.Disconnecting;
                    break;
            }
            return connectionState;
        }

        private void UpdateHardwareStatus()
        {
            // Runs on the status timer's thread; only battery-powered receivers pass through the
            // main thread.
            if (_sensor.IsSupported<ISsiPower>())
            {
                ISsiPower powerInterface = _sensor.GetInterface<ISsiPower>();
                if (powerInterface != null)
                {
                    IPowerSource powerSource = powerInterface.CurrentPowerSource;
                    IBattery battery = powerSource as IBattery;
                    IExternalPower externalPower = powerSource as IExternalPower;

                    if (battery != null)
                    {
                        int powerLevel = battery.Level;
                        // Nothing is reported while the level is unchanged, so a change in
                        // charging state alone waits for the next level change.
                        if (powerLevel == _previousBatteryLevel)
                        {
                            return;
                        }
                        _previousBatteryLevel = powerLevel;
                        BatteryChargingState chargingState = battery.ChargingState;
                        bool charging = (chargingState == BatteryChargingState.Charging);
                        bool supportsChargingState = (chargingState != BatteryChargingState.Unsupported);
                        BatteryState batteryState = battery.State;
                        // Built here so the lambda captures values read on the timer thread rather
                        // than reading the battery again.
                        var hardwareState = new HardwareState { PowerPercent = powerLevel, SupportsPowerLevel = true, IsCharging = charging };

                        Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                        {
                            // Don't show there is a battery warning if we are charging
                            if (supportsChargingState && batteryState == BatteryState.Normal)
                            {
                                // If the state is normal, then we want to show the warnings the next time the battery levels
                                // reach the low warning level.  This is to cover the scenario where someone is actively using the device
                                // so we cancel the warning, then puts their device on the charger and starts using it again.
                                _batteryLowShown = false;
                                _batteryCriticalShown = false;
                            }
                            else if (!charging)
                            {
                                if (!_batteryCriticalShown && batteryState == BatteryState.Critical)
                                {
                                    _batteryCriticalShown = true;
                                    _batteryLowShown = true; // if we just show the critical battery, don't need to show the low battery warning anymore... 
                                    Services.Get<IAlertService>().Show(TerraFlexStrings.BatteryCritical, TerraFlexStrings.ReceiverBatteryCriticalWarningFormat(powerLevel));
                                }
                                else if (!_batteryLowShown && batteryState == BatteryState.Low)
                                {
                                    _batteryLowShown = true;
                                    Services.Get<IAlertService>().Show(TerraFlexStrings.BatteryLow, TerraFlexStrings.ReceiverBatteryLowWarningFormat(powerLevel));
                                }
                            }
                            OnHardwareStateChanged(hardwareState);
                        });
                    }
                    else if (externalPower != null)
                    {
                        // External power is reported on the timer thread without a change check,
                        // so it is raised on every poll.
                        var hardwareState = new HardwareState { SupportsPowerLevel = false };
                        OnHardwareStateChanged(hardwareState);
                    }
                }
            }
        }

        private void UpdateRtxSubscriptionStatus()
        {
            if (_sensor.IsSupported<ISsiSubscriptions>())
            {
                DateTime? endDate = null;
                DateTime? startDate = null;
                RtxSubscriptionType rtxSubscriptionType = RtxSubscriptionType.None;
                ISsiSubscriptions subscriptionsInterface = _sensor.GetInterface<ISsiSubscriptions>();
                if (subscriptionsInterface != null)
                {
                    ISubscription rtxSubscription = null;
                    // The first subscription found in this order wins; RTX and RTXFast both map to
                    // Standard.
                    if (subscriptionsInterface.HasSubscription(SubscriptionTypeGnss.RTX))
                    {
                        rtxSubscription = subscriptionsInterface.GetSubscription<ISubscription>(SubscriptionTypeGnss.RTX);
                        rtxSubscriptionType = RtxSubscriptionType.Standard;
                    }
                    else if (subscriptionsInterface.HasSubscription(SubscriptionTypeGnss.RTXFast))
                    {
                        rtxSubscription = subscriptionsInterface.GetSubscription<ISubscription>(SubscriptionTypeGnss.RTXFast);
                        rtxSubscriptionType = RtxSubscriptionType.Standard;
                    }
                    else if (subscriptionsInterface.HasSubscription(SubscriptionTypeGnss.RangePointRTX))
                    {
                        rtxSubscription = subscriptionsInterface.GetSubscription<ISubscription>(SubscriptionTypeGnss.RangePointRTX);
                        rtxSubscriptionType = RtxSubscriptionType.Lite;
                    }
                    else if (subscriptionsInterface.HasSubscription(SubscriptionTypeGnss.ViewPointRTX))
                    {
                        rtxSubscription = subscriptionsInterface.GetSubscription<ISubscription>(SubscriptionTypeGnss.ViewPointRTX);
                        rtxSubscriptionType = RtxSubscriptionType.LiteL1;
                    }
                    else if (subscriptionsInterface.HasSubscription(SubscriptionTypeGnss.xFill))
                    {
                        rtxSubscription = subscriptionsInterface.GetSubscription<ISubscription>(SubscriptionTypeGnss.xFill);
                        rtxSubscriptionType = RtxSubscriptionType.xFill;
                    }

                    // Dates stay null when no subscription matched or the interface was missing.
                    if (rtxSubscription != null)
                    {
                        startDate = rtxSubscription.Start;
                        endDate = rtxSubscription.End;
                    }
                }

                // The cache is written on the calling thread, while the event is raised later on
                // the main thread with whatever value the field holds then.
                _realtimeStatusRtx = new RealtimeStatusRtx {ActiveRTXSubscription = rtxSubscriptionType, StartDate = startDate, EndDate = endDate};
                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    if (RealtimeStatusRtxReceived != null)
                    {
                        RealtimeStatusRtxReceived(_realtimeStatusRtx);
                    }
                });
            }
        }

        private void UpdateSensorStatus()
        {
            // Polling happens only over a connected Bluetooth communicator, so Android service and
            // unspecified links get no battery or subscription updates from here.
            if (BluetoothCommunicator == null || BluetoothCommunicator.ConnectionState != Ssi.Connection.ConnectionState.Connected)
            {
                return;
            }
            UpdateHardwareStatus();
            UpdateRtxSubscriptionStatus();
        }
    }
}
