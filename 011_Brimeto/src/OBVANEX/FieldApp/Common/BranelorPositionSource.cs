/*
 * Turns events from a shared receiver workflow and GNSS engine into the app's position,
 * connection, hardware and real-time correction updates. The static Initialize must run once
 * before any instance is built, because the constructor subscribes straight away to the static
 * workflow and engine, and to the compass. Most handlers post their work to the main thread. There
 * they build app-side objects from the engine's data, cache the newest ones in fields and raise
 * the matching event or base-class callback. A chosen real-time configuration is checked against
 * the receiver's capabilities, applied through the configuration handler and published with fresh,
 * empty status objects. Dispose unsubscribes everything and stops both timers.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;

using TerraFlexStrings = Brimeto.OBVANEX.Resources.TerraFlexStrings;

using Android.Content;
using Android.Hardware;

using Oyster.Core.Services;
using Brimeto.Ssi.DriverManagement.Android;

using Brimeto.BRANELOR.GalneNix.Oyster;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.Receiver;

using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;

using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events;

using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

using GalaSoft.MvvmLight.Ioc;


namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Every instance shares the static workflow and engine, so each live instance receives every
    /// receiver event until it is disposed.
    /// </summary>
    public class BranelorPositionSource : PositionSourceBase, IRealtimeStatusProvider, IRealtimeConfigurationManager, IDisposable
    {
        /// <summary>
        /// Keeps state from one autonomous solution to the next. Each solution feeds its east and
        /// north velocity in, and CreateGnssPosition then reads the resulting heading and lock
        /// flag.
        /// </summary>
        private HeadingCalculator _headingCalculator = new HeadingCalculator();

        private readonly DataManager _dataManager;
        private readonly SettingsManager _settingsManager;

        /// <summary>
        /// Static and set only by Initialize. Every instance shares them, which is why Dispose must
        /// detach each handler the constructor added.
        /// </summary>
        private static ReceiverWorkflow _receiverWorkflow;
        private static IGNSSEngineAdapter _gnssEngine;

        private static ApplicationPaths _applicationPaths;

        /// <summary>
        /// Receiver that Connect and RetryConnection pass to the workflow; Connect does nothing
        /// while it is null.
        /// </summary>
        private ISupportedDevice _device;

        /// <summary>
        /// One-shot watchdog that each autonomous solution re-arms to 3000 ms. When it fires,
        /// positions are reported as stopped.
        /// </summary>
        private Timer _receivingPositionsTimer;
        /// <summary>
        /// Retry timer, created disarmed. RetryConnection keeps it running at 5000 ms until an
        /// attempt succeeds.
        /// </summary>
        private Timer _connectionTimer;

        /// <summary>
        /// Configuration most recently passed to the private LoadConfiguration, possibly null. It
        /// is checked again when a receiver finishes initializing.
        /// </summary>
        private FieldSystemConfiguration _lastConfiguration;

        private RealtimeCoordinateTransformer _realtimeCoordinateTransformer;
        private BranelorRealtimeConfigurationHandler _realtimeConfigurationHandler;
        private ConfiguredRealtimeSources _configuredRealtimeSources;
        /// <summary>
        /// Source type taken from the latest position solution. UpdateRealtimeSourceType resets it
        /// to None when positions stop, and OnDisconnected resets it too; RTC status events copy it
        /// into their status.
        /// </summary>
        private RealtimeSourceType _realtimeSourceType;
        /// <summary>
        /// Latest status objects. Each is stored just before its event is raised, so the getters
        /// below always match the last event. OnDisconnected sets them back to null.
        /// </summary>
        private RealtimeStatus _realtimeStatus;
        private RealtimeStatusExternal _realtimeStatusExternal;
        private RealtimeStatusOmniStar _realtimeStatusOmniStar;
        private RealtimeStatusRtx _realtimeStatusRtx;
        private RealtimeStatusSbas _realtimeStatusSbas;
        /// <summary>
        /// Limits the internet connection error alert to one showing. LoadConfiguration and
        /// OnDisconnected clear it so a later error can alert again.
        /// </summary>
        private bool _realtimeConnectionErrorShown;
        /// <summary>
        /// Set after the low battery alert so that alert shows once per drop below the low level.
        /// It is cleared when power rises above that level or when a different device is assigned.
        /// </summary>
        private bool _batteryLowShown;

        private ICompass _compass;
        /// <summary>
        /// True while the last position took its heading from the compass. compass_HeadingReceived
        /// forwards compass headings only while this holds.
        /// </summary>
        private bool _usingCompassHeading;


        private static SimpleIoc DefaultIoc => SimpleIoc.Default;
        private static IAlertService AlertService => DefaultIoc.GetInstance<IAlertService>();


        /// <summary>
        /// Must be called once before any constructor runs, because the constructor dereferences
        /// the static workflow and engine and would throw on null. The registered factories return
        /// the objects captured here, so IDiscovery and IDeviceCatalog both resolve to the same
        /// BluetoothManagement, built on the shared device metadata.
        /// </summary>
        public static void Initialize()
        {
            var deviceMetadata = new DeviceMetadata(SettingsManager.Instance);

            DefaultIoc.Register<IDeviceMetadata>(() => deviceMetadata);

            var bluetoothManagement = new BluetoothManagement(deviceMetadata);

            DefaultIoc.Register<IDiscovery>(() => bluetoothManagement);
            DefaultIoc.Register<IDeviceCatalog>(() => bluetoothManagement);

            _applicationPaths = new ApplicationPaths();
            _receiverWorkflow = new ReceiverWorkflow(_applicationPaths);
            _gnssEngine = _receiverWorkflow.GnssEngine;
        }


        /// <summary>
        /// Builds the configuration handler on the static engine, so Initialize must already have
        /// run. Both timers start disarmed with Timeout.Infinite and do nothing until something
        /// arms them.
        /// </summary>
        public BranelorPositionSource()
        {
            _dataManager = ApplicationController.Instance.DataManager;
            _settingsManager = SettingsManager.Instance;
            _compass = DefaultIoc.GetInstance<ICompass>();

            _configuredRealtimeSources = new ConfiguredRealtimeSources();
            _realtimeCoordinateTransformer = new RealtimeCoordinateTransformer(_dataManager);
            _realtimeConfigurationHandler = new BranelorRealtimeConfigurationHandler(_gnssEngine, _realtimeCoordinateTransformer);

            AntennaSettings = _settingsManager.AntennaSettings;

            // Each subscription here has a matching removal in Dispose; adding one here without
            // removing it there would keep disposed instances reacting to receiver events.
            _receiverWorkflow.ReceiverConnecting += receiverWorkflow_ReceiverConnecting;
            _receiverWorkflow.ReceiverInitialized += receiverWorkflow_ReceiverInitialized;
            _receiverWorkflow.ReceiverDisconnect += receiverWorkflow_ReceiverDisconnect;
            _receiverWorkflow.ReceiverFailed += receiverWorkflow_ReceiverFailed;

            _gnssEngine.PositionSolutionReceived += gnssEngine_PositionSolutionReceived;
            _gnssEngine.HardwareStatusReceived += gnssEngine_HardwareStatusReceived;

            _gnssEngine.RTCStatusReceived += gnssEngine_RTCStatusReceived;
            _gnssEngine.InternetStatusReceived += gnssEngine_InternetStatusReceived;
            _gnssEngine.OmniSTARStatusReceived += gnssEngine_OmniSTARStatusReceived;
            _gnssEngine.RTXSubscriptionStatusReceived += gnssEngine_RTXSubscriptionStatusReceived;
            _gnssEngine.SBASStatusReceived += gnssEngine_SBASStatusReceived;

            _compass.HeadingReceived += compass_HeadingReceived;

            _receivingPositionsTimer = new Timer(receivingPositionsTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
            _connectionTimer = new Timer(RetryConnection, null, Timeout.Infinite, Timeout.Infinite);
        }


        /// <summary>
        /// Undoes each subscription the constructor made. Because the workflow and engine are
        /// static, a missed removal would keep calling this disposed instance and keep it
        /// reachable. Timers are disarmed and disposed before the base class is disposed.
        /// </summary>
        public override void Dispose()
        {
            _receiverWorkflow.ReceiverConnecting -= receiverWorkflow_ReceiverConnecting;
            _receiverWorkflow.ReceiverInitialized -= receiverWorkflow_ReceiverInitialized;
            _receiverWorkflow.ReceiverDisconnect -= receiverWorkflow_ReceiverDisconnect;
            _receiverWorkflow.ReceiverFailed -= receiverWorkflow_ReceiverFailed;

            _gnssEngine.PositionSolutionReceived -= gnssEngine_PositionSolutionReceived;
            _gnssEngine.HardwareStatusReceived -= gnssEngine_HardwareStatusReceived;

            _gnssEngine.RTCStatusReceived -= gnssEngine_RTCStatusReceived;
            _gnssEngine.InternetStatusReceived -= gnssEngine_InternetStatusReceived;
            _gnssEngine.OmniSTARStatusReceived -= gnssEngine_OmniSTARStatusReceived;
            _gnssEngine.RTXSubscriptionStatusReceived -= gnssEngine_RTXSubscriptionStatusReceived;
            _gnssEngine.SBASStatusReceived -= gnssEngine_SBASStatusReceived;

            _compass.HeadingReceived -= compass_HeadingReceived;

            // Disarming first stops any pending due time before the timer is released.
            _receivingPositionsTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _receivingPositionsTimer.Dispose();

            _connectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _connectionTimer.Dispose();

            base.Dispose();
        }


        #region IPositionSource

        public override bool SupportsRealTimeCorrections => true;

        public override bool SupportsSatelliteCount => true;

        public override bool SupportsDops => true;

        public override bool SupportsBatteryLevel => true;

        private IGNSSEngineAdapter GNSSEngine => _gnssEngine;

        public override string ReceiverIdentification
        {
            get
            {
                // Null when the engine is not connected or reports no receiver info. One device ID
                // is swapped for a longer display string. OnConnected passes this value on to
                // choose default antenna settings.
                var identification = _gnssEngine.IsConnected ? _gnssEngine.ReceiverInfo?.DeviceID : null;
                if (identification == "PG200") identification = "R1/PG200";
                return identification;
            }
        }

        public bool IsDisconnecting => _receiverWorkflow.CurrentState == WorkflowStatus.Disconnecting;


        /// <summary>
        /// Returns without acting when no device is set. A failed attempt is neither logged nor
        /// retried here.
        /// </summary>
        public override void Connect()
        {
            if (_device != null && _receiverWorkflow.EstablishControl(_device))
                Log.Instance.InfoFormat("Receiver Workflow established a connection to {0}", _device.Name);
        }

        /// <summary>
        /// Callback of the retry timer. On success it disarms the timer. On failure it sets both
        /// the due time and the period to 5000 ms, so attempts repeat every five seconds until one
        /// succeeds or ResetConnectionTImer disarms the timer.
        /// </summary>
        private void RetryConnection(object state)
        {
            if (_receiverWorkflow.EstablishControl(_device))
            {
                Log.Instance.InfoFormat("Receiver Workflow established a connection to {0} on a retry", _device.Name);
                _connectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else
            {
                var milliSecondsBetweenAttempts = 5000;

                _connectionTimer.Change(milliSecondsBetweenAttempts, milliSecondsBetweenAttempts);

                Log.Instance.InfoFormat("Receiver Workflow failed again to established a connection to {0} will try again in {1} milliseconds",
                                        _device.Name, milliSecondsBetweenAttempts);
            }
        }

        /// <summary>
        /// Stops further retries but keeps the timer, so it can be armed again later.
        /// </summary>
        public void ResetConnectionTImer()
        {
            if (_connectionTimer != null)
                _connectionTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public override void Disconnect()
        {
            _receiverWorkflow.RelinquishControl();
        }

        public override bool IsReceiverSiRF => _gnssEngine.ReceiverInfo.Protocol == "SiRF"; 

        public ISupportedDevice Device
        {
            get { return _device; }
            // Assigning a different device clears _batteryLowShown, so the new receiver's first
            // low reading raises an alert. Reassigning the same device leaves the flag as it is.
            set
            {
                if (_device != value)
                {
                    _batteryLowShown = false;
                }
                _device = value;
            }
        }

        #endregion


        #region IRealtimeConfigurationManager

        /// <summary>
        /// Resolves the ID, where a null ID means no real-time configuration. An unsupported
        /// configuration triggers an alert, clears the saved MobileConfigurationID and falls back
        /// to no real-time configuration. Either way the private overload below is the one that
        /// applies the result.
        /// </summary>
        public void LoadConfiguration(Guid? configurationID)
        {
            var fieldSystemConfiguration = configurationID == null ? null :
                                           FieldSystemConfiguration.GetFieldConfigurationByID(_dataManager, configurationID.Value);

            if (fieldSystemConfiguration != null && !IsConfigurationSupported(fieldSystemConfiguration))
            {
                AlertService.Show("", TerraFlexStrings.RealTimeConfigurationNotSupported);

                _settingsManager.MobileConfigurationID = null;
                fieldSystemConfiguration = null;
            }

            LoadConfiguration(fieldSystemConfiguration);
        }

        #endregion


        #region IRtkCorrectionProviderEvents

        public event ConfiguredRealtimeSourcesEventHandler ConfiguredRealtimeSourcesChanged;
        public event RealtimeStatusEventHandler RealtimeStatusReceived;
        public event RealtimeStatusExternalEventHandler RealtimeStatusExternalReceived;
        public event RealtimeStatusOmniStarEventHandler RealtimeStatusOmniStarReceived;
        public event RealtimeStatusRtxEventHandler RealtimeStatusRtxReceived;
        public event RealtimeStatusSbasEventHandler RealtimeStatusSbasReceived;

        #endregion


        #region IRtkCorrectionProvider

        public ConfiguredRealtimeSources ConfiguredRealtimeSources => _configuredRealtimeSources;
        public RealtimeStatus RealtimeStatus => _realtimeStatus;
        public RealtimeStatusExternal RealtimeStatusExternal => _realtimeStatusExternal;
        public RealtimeStatusOmniStar RealtimeStatusOmniStar => _realtimeStatusOmniStar;
        public RealtimeStatusRtx RealtimeStatusRtx => _realtimeStatusRtx;
        public RealtimeStatusSbas RealtimeStatusSbas => _realtimeStatusSbas;

        #endregion


        public void InstallOption(string code)
        {
            if (_gnssEngine != null)
            {
                _gnssEngine.InstallOption(code);
            }
        }

        #region Position Sources / Receiver Workflow events

        /// <summary>
        /// Workflow events arrive off the main thread. Each workflow handler posts to the main
        /// thread, so connection state changes and alerts run there.
        /// </summary>
        private void receiverWorkflow_ReceiverConnecting(ReceiverWorkflow receiverWorkflow, BasicWorkflowEventArgs e)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                OnConnectionStateChanged(ConnectionState.Connecting);
            });
        }


        /// <summary>
        /// Before a receiver reports its capabilities, IsConfigurationSupported accepts any
        /// configuration. The last configuration is therefore checked again here, once the receiver
        /// is ready.
        /// </summary>
        private void receiverWorkflow_ReceiverInitialized(ReceiverWorkflow receiverWorkflow, BasicWorkflowEventArgs e)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                OnConnectionStateChanged(ConnectionState.Connected);

                // Check that the last set configuration is supported by the attached rover. If it is not the configuration is removed.
                if (_lastConfiguration != null)
                {
                    if (!IsConfigurationSupported(_lastConfiguration))
                    {
                        AlertService.Show("", TerraFlexStrings.RealTimeConfigurationNotSupported);

                        _settingsManager.MobileConfigurationID = null;
                        LoadConfiguration((FieldSystemConfiguration)null);
                    }
                }
            });
        }


        private void receiverWorkflow_ReceiverDisconnect(ReceiverWorkflow receiverWorkflow, BasicWorkflowEventArgs e)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                OnConnectionStateChanged(ConnectionState.Disconnected);
            });
        }

        private void receiverWorkflow_ReceiverFailed(ReceiverWorkflow receiverWorkflow, FailedWorkflowEventArgs e)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                // The state is captured on the main thread, after the Connecting queued before it
                // and before Failed overwrites it. The message then tells a failed connect apart
                // from a lost connection.
                ConnectionState previousConnectionState = ConnectionState;
                OnConnectionStateChanged(ConnectionState.Failed);

                // Show error message
                if (previousConnectionState == ConnectionState.Connecting)
                {
                    AlertService.Show("", TerraFlexStrings.FailedToConnectToExternalReceiver);
                }
                else
                {
                    AlertService.Show("", TerraFlexStrings.ConnectionToExternalReceiverLost);
                }
            });
        }

        #endregion


        #region GNSS Engine events

        /// <summary>
        /// On the main thread the steps run in this order: update the real-time source, send the
        /// new position, set the receiving flag, then send the solution state. Listeners of
        /// RealtimeStatusReceived therefore hear of a source change before the position that caused
        /// it.
        /// </summary>
        private void gnssEngine_PositionSolutionReceived(IPositionSolution positionSolution)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                bool receivingPositions = false;
                GnssPosition gnssPosition = null;
                RealtimeSourceType realtimeSourceType = RealtimeSourceType.None;

                // Only the Autonomous solution mode counts as receiving. Any other mode builds no
                // position, reports not receiving and sets the source to None right away.
                if (positionSolution.SolutionMode == PositionSolutionModeType.Autonomous)
                {
                    receivingPositions = true;
                    gnssPosition = CreateGnssPosition(positionSolution);

                    // Re-arms the one-shot watchdog. If no autonomous solution follows within 3000
                    // ms, receivingPositionsTimer_Elapsed reports that positions stopped.
                    _receivingPositionsTimer.Change(3000, Timeout.Infinite);

                    // Check the real-time source
                    var augmentation = positionSolution.Augmentation;
                    // Unlisted augmentation sources become Unknown rather than None, so an
                    // autonomous solution never reports None here.
                    switch (augmentation.Source)
                    {
                        case Augmentation.SourceType.InternetRTX: realtimeSourceType = RealtimeSourceType.Internet; break;
                        case Augmentation.SourceType.OmniSTAR: realtimeSourceType = RealtimeSourceType.OmniStar; break;
                        case Augmentation.SourceType.SBAS: realtimeSourceType = RealtimeSourceType.Sbas; break;
                        default: realtimeSourceType = RealtimeSourceType.Unknown; break;
                    }
                    // An RTK engine overrides the mapped value with Source1 of the configured
                    // sources set by LoadConfiguration.
                    if (augmentation.Engine == Augmentation.EngineType.RTK)
                    {
                        realtimeSourceType = _configuredRealtimeSources.Source1;
                    }

                    // Uses the chosen source type, so the RTK override above must run before this
                    // call.
                    _realtimeCoordinateTransformer.ApplyRealtimeDatumShiftIfNecessary(gnssPosition, realtimeSourceType);

                    // Update antenna height settings
                    gnssPosition.AntennaHeight = AntennaSettings.AntennaHeight.HasValue ? AntennaSettings.AntennaHeight.Value : 0;
                    // Example: an altitude of 100.0 with GetActualAntennaHeight returning 2.0
                    // gives an adjusted altitude of 98.0. AntennaHeight above records the
                    // configured value, or 0 when none is set.
                    gnssPosition.AntennaAdjustedAltitude = gnssPosition.Altitude - AntennaSettings.GetActualAntennaHeight();
                }

                // Raises a status event only when the type differs from the cached one.
                UpdateRealtimeSourceType(realtimeSourceType);

                if (gnssPosition != null)
                {
                    OnNewPosition(gnssPosition);
                }
                OnReceivingPositionsChanged(receivingPositions);

                // Create and send the position solution state event
                int numberOfSatellitesUsed = 0;
                double hdop = double.NaN;
                double pdop = double.NaN;
                // Missing satellites give a count of 0. Missing DOP info leaves both DOP values as
                // NaN instead of 0, so an unknown value stays distinct from a real one.
                if (positionSolution.Satellites != null) numberOfSatellitesUsed = positionSolution.Satellites.Length;
                if (positionSolution.DOPInfo != null)
                {
                    hdop = positionSolution.DOPInfo.HDOP;
                    pdop = positionSolution.DOPInfo.PDOP;
                }
                var positionSolutionState = new SolutionState
                {
                    SatelliteCount = numberOfSatellitesUsed,
                    HDOP = hdop,
                    PDOP = pdop
                };
                OnSolutionStateChanged(positionSolutionState);
            });
        }


        /// <summary>
        /// PowerPercent is multiplied by 100 for HardwareState and for the alert text; for example
        /// 0.42 becomes 42. SupportsPowerLevel is always set to true.
        /// </summary>
        private void gnssEngine_HardwareStatusReceived(IHardwareStatus hardwareStatus)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                var hardwareState = new HardwareState()
                {
                    AntennaConnected = hardwareStatus.AntennaConnected,
                    ExternalAntenna = hardwareStatus.ExternalAntenna,
                    PowerPercent = hardwareStatus.PowerPercent * 100,
                    SupportsPowerLevel = true,
                    IsCharging = hardwareStatus.IsCharging
                };

                // Check battery levels
                if (hardwareStatus.PowerPercent > hardwareStatus.BatteryLowPercent)
                {
                    _batteryLowShown = false;
                }
                else if (!hardwareStatus.IsCharging && hardwareStatus.BatteryDeadPercent >= hardwareStatus.PowerPercent)
                {
                    AlertService.Show(TerraFlexStrings.BatteryCritical,
                                      TerraFlexStrings.ReceiverBatteryCriticalWarningFormat((int)(hardwareStatus.PowerPercent * 100)));
                }
                else if (!_batteryLowShown && !hardwareStatus.IsCharging && hardwareStatus.BatteryLowPercent >= hardwareStatus.PowerPercent)
                {
                    _batteryLowShown = true;
                    AlertService.Show(TerraFlexStrings.BatteryLow,
                                      TerraFlexStrings.ReceiverBatteryLowWarningFormat((int)(hardwareStatus.PowerPercent * 100)));
                }

                OnHardwareStateChanged(hardwareState);
            });
        }


        /// <summary>
        /// Takes Source from the last position solution's type, not from the RTC data itself.
        /// </summary>
        private void gnssEngine_RTCStatusReceived(IRTCStatus rtcStatus)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                var realtimeStatus = new RealtimeStatus()
                {
                    Source = _realtimeSourceType,
                    CorrectionAge = rtcStatus.RTCAge,
                    StationID = rtcStatus.StationID
                };
                OnRealtimeStatus(realtimeStatus);
            });
        }


        /// <summary>
        /// The error test and the wait run on the thread that raised the event. Only the first
        /// non-Success error since the flag was cleared waits and may lead to an alert.
        /// </summary>
        private void gnssEngine_InternetStatusReceived(IRTCStatusInternet internetStatus)
        {
            bool showErrorMessage = internetStatus.ConnectionError != InternetConnectionError.Success && !_realtimeConnectionErrorShown;
            if (showErrorMessage)
            {
                // Crude wait - need to wait for the engines state changed to finish before cutting connection and re-connecting
                Thread.Sleep(500);
            }

            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                if (showErrorMessage)
                {
                    string errorMessage = "";
                    switch (internetStatus.ConnectionError)
                    {
                        case InternetConnectionError.AccessDenied: errorMessage = TerraFlexStrings.NtripServerHasDeniedAccess; break;
                        case InternetConnectionError.DetailsInvalid: errorMessage = TerraFlexStrings.RealTimeConnectionFailedSettingsInvalid; break;
                        case InternetConnectionError.InvalidCredentials: errorMessage = TerraFlexStrings.RealTimeConnectionFailed; break;
                        case InternetConnectionError.Unreachable: errorMessage = TerraFlexStrings.NtripServerNotResponding; break;
                        case InternetConnectionError.NoNetwork: errorMessage = TerraFlexStrings.RealTimeConnectionFailedNoNetwork; break;
                        case InternetConnectionError.NoData: errorMessage = TerraFlexStrings.RealTimeConnectionDropped; break;
                        // None gives an empty message, so no alert shows and the flag stays clear;
                        // a later real error can still alert.
                        case InternetConnectionError.None: errorMessage = ""; break;
                        default: errorMessage = TerraFlexStrings.RealTimeConnectionFailedUnexpectedError; break;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _realtimeConnectionErrorShown = true;

                        AlertService.Show("", errorMessage);
                    }
                }

                // Published on every report, whether or not an error was shown.
                var realtimeStatusExternal = new RealtimeStatusExternal()
                {
                    BytesReceived = internetStatus.BytesReceived,
                    IsConnected = internetStatus.IsConnected,
                    TimeConnected = internetStatus.TimeConnected
                };
                OnRealtimeStatusExternal(realtimeStatusExternal);
            });
        }


        private void gnssEngine_OmniSTARStatusReceived(IRTCStatusOmniSTAR omniStarStatus)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                var status = OmniStarStatus.None;
                // Any unlisted status keeps None.
                switch (omniStarStatus.Status)
                {
                    case OmniSTARStatusType.None: status = OmniStarStatus.None; break;
                    case OmniSTARStatusType.Off: status = OmniStarStatus.Off; break;
                    case OmniSTARStatusType.Search: status = OmniStarStatus.Searching; break;
                    case OmniSTARStatusType.Acquired: status = OmniStarStatus.Acquired; break;
                }

                var realtimeStatusOmniStar = new RealtimeStatusOmniStar()
                {
                    Status = status
                };
                OnRealtimeStatusOmniStar(realtimeStatusOmniStar);
            });
        }


        private void gnssEngine_RTXSubscriptionStatusReceived(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus)
        {
            var rtxSubscriptionType = RtxSubscriptionType.None;
            DateTime? startDate = null;
            DateTime? endDate = null;

            IRTCStatusRTXSubscription rtxSubscription;
            // Subscriptions are checked in a fixed order (G2, then G2_Pro, then G2_Lite) and the
            // first one valid right now wins; its dates are reported. With none valid, the type
            // stays None and the dates are those of the first subscription in that order, so an
            // expired one shows as expired.
            if (rtxSubscriptionStatus.TryGetValue(RTXType.G2, out rtxSubscription) && IsRtxSubscriptionValid(rtxSubscription))
            {
                rtxSubscriptionType = RtxSubscriptionType.Standard;
            }
            else if (rtxSubscriptionStatus.TryGetValue(RTXType.G2_Pro, out rtxSubscription) && IsRtxSubscriptionValid(rtxSubscription))
            {
                rtxSubscriptionType = RtxSubscriptionType.Lite;
            }
            else if (rtxSubscriptionStatus.TryGetValue(RTXType.G2_Lite, out rtxSubscription) && IsRtxSubscriptionValid(rtxSubscription))
            {
                rtxSubscriptionType = RtxSubscriptionType.LiteL1;
            }

            // The OR chain stops at its first true test. When a valid subscription was found, the
            // short-circuit keeps rtxSubscription from the chain above. Otherwise it holds the
            // first present subscription in the fixed order, and when none of the three is present
            // both dates stay null.
            if (rtxSubscriptionType != RtxSubscriptionType.None
                || rtxSubscriptionStatus.TryGetValue(RTXType.G2, out rtxSubscription)
                || rtxSubscriptionStatus.TryGetValue(RTXType.G2_Pro, out rtxSubscription)
                || rtxSubscriptionStatus.TryGetValue(RTXType.G2_Lite, out rtxSubscription))
            {
                startDate = rtxSubscription.StartDate;
                endDate = rtxSubscription.EndDate;
            }

            // Cached and raised directly. OnDisconnected clears it, but LoadConfiguration does not
            // reset it.
            _realtimeStatusRtx = new RealtimeStatusRtx()
            {
                ActiveRTXSubscription = rtxSubscriptionType,
                StartDate = startDate,
                EndDate = endDate
            };

            RealtimeStatusRtxReceived?.Invoke(_realtimeStatusRtx);
        }


        private void gnssEngine_SBASStatusReceived(IRTCStatusSBAS sbasStatus)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                int satelliteNumber = 0;
                double signalQuality = 0.0;
                // A null satellite list is treated as empty.
                foreach (var sat in sbasStatus.Satellites ?? new ISatellite[0])
                {
                    // Only display used sattelites
                    if (!sat.IsUsed) continue;

                    // Find the satellite with strongest signal quality (dBHz)
                    foreach (var band in sat.Bands.Values)
                    {
                        // The comparison is strictly greater, so ties keep the first band found.
                        // With no used satellite or no positive SNR, the result stays satellite 0
                        // with 0.0.
                        if (band.SNR > signalQuality)
                        {
                            satelliteNumber = sat.ID.PRN;
                            signalQuality = band.SNR;
                        }
                    }
                }

                var satellitesSbasStatus = new RealtimeStatusSbas()
                {
                    SatelliteNumber = satelliteNumber,
                    SNR = signalQuality
                };
                OnRealtimeStatusSbas(satellitesSbasStatus);
            });
        }

        #endregion


        #region Compass

        private void compass_HeadingReceived(float magneticHeading, float trueHeading)
        {
            // Forwards a compass heading only while connected and while positions take their
            // heading from the compass. The heading must also differ from MostRecentHeading by
            // more than the fixed threshold, so small changes raise no event.
            if (IsConnected && _usingCompassHeading && Math.Abs(trueHeading - MostRecentHeading) > 0.03490658476948738)
            {
                OnNewHeading(trueHeading);
            }
        }

        #endregion


        #region Timers

        /// <summary>
        /// Fires when no autonomous solution arrived within 3000 ms. It goes through the override
        /// below, which also resets the source type to None.
        /// </summary>
        private void receivingPositionsTimer_Elapsed(object state)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                OnReceivingPositionsChanged(false);
            });
        }

        #endregion


        protected override void OnConnected()
        {
            base.OnConnected();

            // ReceiverIdentification is non-null only while the engine reports connected, so this
            // runs after base.OnConnected.
            _settingsManager.ConfigureDefaultAntennaSettings(ReceiverIdentification);
        }


        /// <summary>
        /// Clears the cached statuses and the one-shot flags so the next connection starts fresh.
        /// The configured sources and _lastConfiguration are kept and still apply after
        /// reconnecting.
        /// </summary>
        protected override void OnDisconnected()
        {
            base.OnDisconnected();

            _realtimeSourceType = RealtimeSourceType.None;
            _realtimeStatusOmniStar = null;
            _realtimeStatus = null;
            _realtimeStatusExternal = null;
            _realtimeStatusRtx = null;
            _realtimeStatusSbas = null;
            _realtimeConnectionErrorShown = false;
            _usingCompassHeading = false;
        }


        protected override void OnReceivingPositionsChanged(bool receivingPositions)
        {
            base.OnReceivingPositionsChanged(receivingPositions);

            // Stopping positions resets the source type, which raises a status event unless the
            // type is already None.
            if (!receivingPositions)
            {
                UpdateRealtimeSourceType(RealtimeSourceType.None);
            }
        }


        /// <summary>
        /// When a cached status exists it is changed and re-raised, which keeps its other values
        /// such as the correction age. Otherwise a new status is started. Nothing happens when the
        /// type is unchanged.
        /// </summary>
        private void UpdateRealtimeSourceType(RealtimeSourceType realtimeSourceType)
        {
            if (_realtimeSourceType != realtimeSourceType)
            {
                _realtimeSourceType = realtimeSourceType;

                if (_realtimeStatus == null)
                {
                    _realtimeStatus = new RealtimeStatus();
                }
                _realtimeStatus.Source = realtimeSourceType;

                OnRealtimeStatus(_realtimeStatus);
            }
        }


        /// <summary>
        /// Each On* helper caches before raising, so a handler reading the matching property sees
        /// the new value.
        /// </summary>
        private void OnRealtimeStatus(RealtimeStatus realtimeStatus)
        {
            _realtimeStatus = realtimeStatus;
            RealtimeStatusReceived?.Invoke(realtimeStatus);
        }


        private void OnRealtimeStatusExternal(RealtimeStatusExternal realtimeStatusExternal)
        {
            _realtimeStatusExternal = realtimeStatusExternal;
            RealtimeStatusExternalReceived?.Invoke(realtimeStatusExternal);
        }


        private void OnRealtimeStatusOmniStar(RealtimeStatusOmniStar realtimeStatusOmniStar)
        {
            _realtimeStatusOmniStar = realtimeStatusOmniStar;
            RealtimeStatusOmniStarReceived?.Invoke(realtimeStatusOmniStar);
        }


        private void OnRealtimeStatusSbas(RealtimeStatusSbas realtimeStatusSbas)
        {
            _realtimeStatusSbas = realtimeStatusSbas;
            RealtimeStatusSbasReceived?.Invoke(realtimeStatusSbas);
        }


        /// <summary>
        /// Only SourceChoice1 is checked, and only RTX and RTXL need a capability. With no engine,
        /// or with capabilities not yet known, the configuration is accepted.
        /// </summary>
        private bool IsConfigurationSupported(FieldSystemConfiguration fieldSystemConfiguration)
        {
            var retVal = true;

            var realtimeConfig = fieldSystemConfiguration.Settings.RealtimeConfiguration;
            if (_gnssEngine != null && _gnssEngine.ReceiverCapabilities != null)
            {
                if (realtimeConfig.SourceChoice1 == RtcRealtimeSourceType.RTX && !_gnssEngine.ReceiverCapabilities.RTXCapable)
                {
                    retVal = false;
                }
                else if (realtimeConfig.SourceChoice1 == RtcRealtimeSourceType.RTXL && !_gnssEngine.ReceiverCapabilities.RTXLBandCapable)
                {
                    retVal = false;
                }
            }

            return retVal;
        }


        /// <summary>
        /// The steps run in order: apply the configuration to the receiver, replace and announce
        /// the configured sources, then replace every cached status except RTX with an empty one. A
        /// null configuration applies no real-time configuration and leaves both sources None.
        /// </summary>
        private void LoadConfiguration(FieldSystemConfiguration fieldSystemConfiguration)
        {
            _lastConfiguration = fieldSystemConfiguration;

            _realtimeConnectionErrorShown = false;
            var realtimeSourceType = RealtimeSourceType.None;
            var fallbackRealtimeSourceType = RealtimeSourceType.None;

            // Apply the real time configuration to the receiver
            if (fieldSystemConfiguration == null)
            {
                _realtimeConfigurationHandler.ApplyNoRealtimeConfiguration();
                Log.Instance.Info("GNSS Realtime set to: None");
            }
            else
            {
                var realtimeConfiguration = fieldSystemConfiguration.Settings.RealtimeConfiguration;
                _realtimeConfigurationHandler.ApplyRealtimeConfiguration(realtimeConfiguration);
                Log.Instance.InfoFormat("GNSS Realtime Set to: " + _gnssEngine.RealtimeSettings.RTCSettings.Source);

                // Source1 is the one that gnssEngine_PositionSolutionReceived uses for RTK
                // solutions. Source2 is stored as the fallback.
                realtimeSourceType = ConfiguredRealtimeSources.ConvertRtcRealtimeSourceType(realtimeConfiguration.SourceChoice1);
                fallbackRealtimeSourceType = ConfiguredRealtimeSources.ConvertRtcRealtimeSourceType(realtimeConfiguration.SourceChoice2);
            }

            _configuredRealtimeSources = new ConfiguredRealtimeSources() { Source1 = realtimeSourceType, Source2 = fallbackRealtimeSourceType };
            ConfiguredRealtimeSourcesChanged?.Invoke(_configuredRealtimeSources);

            OnRealtimeStatus(new RealtimeStatus());
            OnRealtimeStatusExternal(new RealtimeStatusExternal());
            OnRealtimeStatusOmniStar(new RealtimeStatusOmniStar());
            OnRealtimeStatusSbas(new RealtimeStatusSbas());
        }


        /// <summary>
        /// Velocity goes into the heading calculator before its heading is read, so the heading
        /// reflects this solution.
        /// </summary>
        private GnssPosition CreateGnssPosition(IPositionSolution positionSolution)
        {
            var position3D = positionSolution.Position;
            var velocity3D = positionSolution.Velocity3D;
            _headingCalculator.Calculate(velocity3D.East, velocity3D.North);

            var gnssPosition = new GnssPosition(position3D.Latitude, position3D.Longitude, position3D.Altitude);
            // Horizontal speed only; a north velocity of 3 and an east velocity of 4 give 5.
            // Vertical velocity is ignored.
            gnssPosition.Speed = Math.Sqrt(velocity3D.North * velocity3D.North + velocity3D.East * velocity3D.East);
            gnssPosition.Heading = _headingCalculator.Heading;
            gnssPosition.IsHeadingLocked = _headingCalculator.IsHeadingLocked;
            // When the calculator reports a locked heading and the compass has a value, the
            // compass heading replaces it and the lock is cleared. The flag set here switches
            // compass_HeadingReceived forwarding on or off for the following compass events.
            if (gnssPosition.IsHeadingLocked && !Single.IsNaN(_compass.TrueHeading))
            {
                gnssPosition.Heading = _compass.TrueHeading;
                gnssPosition.IsHeadingLocked = false;
                _usingCompassHeading = true;
            }
            else
            {
                _usingCompassHeading = false;
            }
            // Converts milliseconds to seconds; for example 123456789 gives 123456.789.
            gnssPosition.GPSTime = positionSolution.WeekTime.TimeMS / 1000.0;
            gnssPosition.HorizontalAccuracy = positionSolution.CEA.Horizontal;
            gnssPosition.VerticalAccuracy = positionSolution.CEA.Vertical;
            if (positionSolution.DOPInfo != null)
            {
                gnssPosition.PDOP = (float)positionSolution.DOPInfo.PDOP;
                gnssPosition.HDOP = (float)positionSolution.DOPInfo.HDOP;
            }
            gnssPosition.ProviderType = ProviderType.GNSS;
            var augmentation = positionSolution.Augmentation;
            // An Automatic solution is marked not current, with no type, occupation or engine. Any
            // other solution is marked current, with a type, an occupation and an engine derived
            // by the helpers below.
            if (augmentation.Solution == Augmentation.SolutionType.Automatic)
            {
                gnssPosition.CorrectionStatus = new CorrectionStatus(CorrectionStatus.Time.NotCurrent);
            }
            else
            {
                gnssPosition.CorrectionStatus = new CorrectionStatus(
                        CorrectionStatus.Time.Current,
                        CorrectionTypeFromAugmentation(augmentation),
                        CorrectionStatus.Source.RTCM,
                        OccupationTypeFromAugmentation(augmentation));
                gnssPosition.CorrectionEngine = CorrectionEngineFromAugmentation(augmentation);
            }

            return gnssPosition;
        }


        /// <summary>
        /// Example: SingleBand with Fixed gives SingleBandFixed, and a DualBand frequency with Code
        /// gives DualBandCode.
        /// </summary>
        private CorrectionStatus.Type CorrectionTypeFromAugmentation(Augmentation augmentation)
        {
            CorrectionStatus.Type type = CorrectionStatus.Type.Autonomous;
            // SingleBand alone is compared for equality; any frequency with the DualBand flag is
            // dual band. Anything else, or an unmatched solution type, stays Autonomous.
            if (augmentation.Frequency == Augmentation.FrequencyType.SingleBand)
            {
                switch (augmentation.Solution)
                {
                    case Augmentation.SolutionType.Float:
                        type = CorrectionStatus.Type.SingleBand;
                        break;
                    case Augmentation.SolutionType.Code:
                        type = CorrectionStatus.Type.SingleBandCode;
                        break;
                    case Augmentation.SolutionType.Fixed:
                        type = CorrectionStatus.Type.SingleBandFixed;
                        break;
                }
            }
            else if (augmentation.Frequency.HasFlag(Augmentation.FrequencyType.DualBand))
            {
                switch (augmentation.Solution)
                {
                    case Augmentation.SolutionType.Float:
                        type = CorrectionStatus.Type.DualBand;
                        break;
                    case Augmentation.SolutionType.Code:
                        type = CorrectionStatus.Type.DualBandCode;
                        break;
                    case Augmentation.SolutionType.Fixed:
                        type = CorrectionStatus.Type.DualBandFixed;
                        break;
                }
            }

            return type;
        }


        private CorrectionStatus.Occupation OccupationTypeFromAugmentation(Augmentation augmentation)
        {
            // Unknown is treated as Static, and any unlisted occupation also stays Static.
            var type = CorrectionStatus.Occupation.Static;
            switch (augmentation.Occupation)
            {
                case Augmentation.OccupationType.Unknown:
                case Augmentation.OccupationType.Static:
                    type = CorrectionStatus.Occupation.Static;
                    break;
                case Augmentation.OccupationType.Dynamic:
                    type = CorrectionStatus.Occupation.Dynamic;
                    break;
                case Augmentation.OccupationType.Base:
                    type = CorrectionStatus.Occupation.Base;
                    break;
            }

            return type;
        }


        private CorrectionEngine CorrectionEngineFromAugmentation(Augmentation augmentation)
        {
            var type = CorrectionEngine.None;
            // SBAS and NonRTK both map to SBAS. An RTK engine is refined by RTXPositionType, and
            // an unlisted type there leaves None. Any unlisted engine also stays None.
            switch (augmentation.Engine)
            {
                case Augmentation.EngineType.None:
                    type = CorrectionEngine.None;
                    break;
                case Augmentation.EngineType.SBAS:
                case Augmentation.EngineType.NonRTK:
                    type = CorrectionEngine.SBAS;
                    break;
                case Augmentation.EngineType.RTK:
                    switch (augmentation.RTXPositionType)
                    {
                        case RTXType.G2_75: type = CorrectionEngine.RTX_G2_75; break;
                        case RTXType.G2_525: type = CorrectionEngine.RTX_G2; break;
                        case RTXType.G2_Lite: type = CorrectionEngine.RTXfill_G2; break;
                        case RTXType.G2_LdB: type = CorrectionEngine.RTX_G2_LdB; break;
                        case RTXType.G2_San_Francisco_Study: type = CorrectionEngine.RTX_G2_SFS; break;
                        case RTXType.G2_Pro: type = CorrectionEngine.RTXfill_G2_Pro; break;
                        case RTXType.G2_Pro_PPP: type = CorrectionEngine.RTXfill_G2_Pro_PPP; break;
                    }
                    break;
                case Augmentation.EngineType.RTX:
                    type = CorrectionEngine.RTX_G1;
                    break;
                case Augmentation.EngineType.RTK2:
                    type = CorrectionEngine.RTK2;
                    break;
            }

            return type;
        }


        /// <summary>
        /// Both ends are inclusive and compared against the current UTC time, and a missing start
        /// or end makes the subscription invalid. Example: a start one hour ago with an end one
        /// hour ahead is valid; an end one hour ago is not.
        /// </summary>
        private bool IsRtxSubscriptionValid(IRTCStatusRTXSubscription subscription)
        {
            var now = DateTime.UtcNow;
            return (subscription.StartDate != null) && (subscription.StartDate <= now) && (subscription.EndDate != null) && (subscription.EndDate >= now);
        }
    }
}
