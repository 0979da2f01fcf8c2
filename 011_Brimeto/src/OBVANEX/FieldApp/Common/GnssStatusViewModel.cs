/*
 * View model for the GNSS status screen. It follows the application's current position source and,
 * when that same object also implements IRealtimeStatusProvider, its real-time correction status,
 * turning each event into display strings and visibility flags for the view to bind to. Initialize
 * resets every shown value to placeholders, subscribes to application controller events, then
 * calls SetPositionSource, which attaches handlers and replays each one with the source's current
 * values so the screen fills in before the first event arrives. On a position source change the
 * old handlers are detached, position fields cleared and the new source attached; Cleanup detaches
 * everything.
 */
using System;

using Brimeto.MGISSDK.FieldWork;
using Brimeto.MGISSDK.Security;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.Welcome;


namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class GnssStatusViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// Captured once from the singleton; Initialize subscribes to its events and Cleanup
        /// removes them, so the two calls must be paired or the controller keeps this instance
        /// reachable and updating.
        /// </summary>
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        /// <summary>
        /// Holds Home until Initialize overwrites it with the string it is passed.
        /// </summary>
        private string _previousViewName = TerraFlexStrings.Home;
        /// <summary>
        /// Null whenever no source is attached; ClearPositionSource resets it and SetPositionSource
        /// fills it from the controller.
        /// </summary>
        private IPositionSource _positionSource;
        /// <summary>
        /// The same object as _positionSource, obtained through an as-cast in SetPositionSource;
        /// null when the source does not implement the interface.
        /// </summary>
        private IRealtimeStatusProvider _realtimeStatusProvider;
        /// <summary>
        /// Formats heights with fixed units chosen in the constructor, two decimals and a unit
        /// suffix.
        /// </summary>
        private readonly DistanceConverter _positionHeightConverter;
        /// <summary>
        /// Formats horizontal accuracy, built from the whole unit system rather than an explicit
        /// distance unit.
        /// </summary>
        private readonly DistanceConverter _positionAccuracyConverter;
        private bool _supportsSatelliteCount;
        private string _satellitesUsed;
        private string _accuracy;
        private string _latitude;
        private string _longitude;
        private string _height;
        private bool _supportsDops;
        private string _dops;
        private bool _supportsRealTimeCorrections;
        private string _realtimeConfigName;
        /// <summary>
        /// Placeholder shown until a correction age arrives; SetRealtimeStatus falls back to the
        /// same text for an empty age.
        /// </summary>
        private string _lastCorrection = "--";
        private bool _realTimeVisible;
        private bool _isExternalSourceVisible;
        private bool _supportsExternalSourceStatus;
        private bool _isRtxSourceVisible;
        private bool _isRtxInternetSourceVisible;
        private bool _isRtxSatelliteSourceVisible;
        private bool _isRealtimeInUse;
        private string _realtimeStatus;
        private string _realtimeSourceChoice1;
        private string _realtimeSourceChoice2;
        private string _rtxSubscriptionStringShort;
        private string _rtxSubscriptionString;
        private string _realtimeConnectionTime;
        private string _realtimeDataUsed;
        private string _omniStarSatelliteState;
        private bool _isSbasVisible;
        private bool _isSbasInUse;
        private string _sbasStatus;
        private string _sbasSnr;
        private string _connectionStatus;
        private string _powerPercent;
        private bool _isCharging;
        private int _powerPercentValue;
        private bool _supportsBatteryLevel;

        /// <summary>
        /// Unit choices are read once here, so a later change of the unit setting only affects a
        /// newly built instance.
        /// </summary>
        public GnssStatusViewModel() : base("GnssView")
        {
            UnitSystem unitSystem = SettingsManager.Instance.UnitSystem;
            // English maps to US feet for heights; every other unit system falls back to meters.
            DistanceUnits units = (unitSystem == UnitSystem.English) ? DistanceUnits.USFeet : DistanceUnits.Meters;
            _positionHeightConverter = new DistanceConverter(units)
            {
                DigitsOfPrecision = 2,
                ShowUnits = true,
                InsertSpaces = true
            };

            _positionAccuracyConverter = new DistanceConverter(unitSystem)
            {
                DigitsOfPrecision = -1,
                ShowUnits = true,
                InsertSpaces = true
            };
        }

        /// <summary>
        /// The data argument is cast to string, so any other type throws InvalidCastException; a
        /// null passes and leaves PreviousViewName null.
        /// </summary>
        public override void Initialize(Object data)
        {
            _previousViewName = (string)data;

            // Resets every shown value to a placeholder so nothing from a previous visit lingers
            // before the replay in SetPositionSource fills in real values.
            SatellitesUsed = "--";
            Accuracy = "--";
            Latitude = "--";
            Longitude = "--";
            Height = "--";
            Dops = "--/--";
            RealtimeConfigName = "--";
            LastCorrection = "--";
            RealtimeConnectionTime = "--";
            RealtimeDataUsed = "--";
            SbasSnr = "--";
            PowerPercentValue = 0;
            PowerPercent = "0%";

            // All section flags start hidden; RealTimeVisible is set directly here because
            // UpdateVisibility is only run from the configured-sources handler.
            RealTimeVisible = false;
            SupportsBatteryLevel = false;
            SupportsSatelliteCount = false;
            IsExternalSourceVisible = false;
            IsRtxSourceVisible = false;
            IsRtxInternetSourceVisible = false;
            IsRtxInternetSourceVisible = false;
            IsRtxInternetSourceVisible = false;
            IsRtxInternetSourceVisible = false;
            IsRtxSatelliteSourceVisible = false;
            IsRtxSatelliteSourceVisible = false;
            IsSbasVisible = false;

            // Status for an external source is supported for every configured source name except
            // BlueBottleName.
            SupportsExternalSourceStatus = SettingsManager.Instance.PositionSourceName != SettingsManager.BlueBottleName;
            
            // Attaches to the current source and replays its state; the realtime config name is
            // filled in separately just below.
            SetPositionSource();

            // Watch for realtime config changes.
            _applicationController.RealtimeConfigLoaded += applicationController_RealtimeConfigLoaded;

            // Watch for position source changes.
            _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;

            // Populate the realtime config name
            applicationController_RealtimeConfigLoaded(_applicationController, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches the position source first, then the controller events, and calls the base last;
        /// skipping this leaves handlers attached to long-lived objects.
        /// </summary>
        public override void Cleanup()
        {
            ClearPositionSource();

            _applicationController.RealtimeConfigLoaded -= applicationController_RealtimeConfigLoaded;
            _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;

            base.Cleanup();
        }

        /// <summary>
        /// The label properties are fixed captions read from the string resources on every get;
        /// none of them notify changes.
        /// </summary>
        public string EstimatedAccuracyLabel
        {
            get
            {
                return TerraFlexStrings.EstimatedAccuracy;
            }
        }

        public string ReceiverLabel
        {
            get
            {
                return TerraFlexStrings.Receiver;
            }
        }

        public string PositionLabel
        {
            get
            {
                // Upper-cased with the current culture, unlike the other labels.
                return TerraFlexStrings.Position.ToUpper();
            }
        }

        public string LatitudeLabel
        {
            get
            {
                return TerraFlexStrings.Latitude;
            }
        }

        public string LongitudeLabel
        {
            get
            {
                return TerraFlexStrings.Longitude;
            }
        }

        public string HeightLabel
        {
            get
            {
                return TerraFlexStrings.Height;
            }
        }

        public string PDOP_HDOPLabel
        {
            get
            {
                return TerraFlexStrings.PDOP_HDOP;
            }
        }

        public string LastCorrectionLabel
        {
            get
            {
                return TerraFlexStrings.LastCorrection;
            }
        }

        public string DataReceivedLabel
        {
            get
            {
                return TerraFlexStrings.DataReceived;
            }
        }

        public string ServiceLabel
        {
            get
            {
                return TerraFlexStrings.Service;
            }
        }

        public string ConnectionTimeLabel
        {
            get
            {
                return TerraFlexStrings.ConnectionTime;
            }
        }

        public string StateLabel
        {
            get
            {
                return TerraFlexStrings.State;
            }
        }

        public string SbasLabel
        {
            get
            {
                return TerraFlexStrings.Sbas;
            }
        }

        public string SnrLabel
        {
            get
            {
                return TerraFlexStrings.Snr;
            }
        }

        /// <summary>
        /// Exposes the string that Initialize received; it is never changed elsewhere in this
        /// class.
        /// </summary>
        public string PreviousViewName
        {
            get
            {
                return _previousViewName;
            }
        }

        /// <summary>
        /// Each bindable property below stores its value through the base class Set helper, passing
        /// an expression that names the property itself.
        /// </summary>
        public Boolean SupportsSatelliteCount
        {
            get
            {
                return _supportsSatelliteCount;
            }
            set
            {
                Set(() => this.SupportsSatelliteCount, ref _supportsSatelliteCount, value);
            }
        }

        public string SatellitesUsed
        {
            get
            {
                return _satellitesUsed;
            }
            set
            {
                Set(() => this.SatellitesUsed, ref _satellitesUsed, value);
            }
        }

        public string Accuracy
        {
            get
            {
                return _accuracy;
            }
            set
            {
                Set(() => this.Accuracy, ref _accuracy, value);
            }
        }

        public string Latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                Set(() => this.Latitude, ref _latitude, value);
            }
        }

        public string Longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                Set(() => this.Longitude, ref _longitude, value);
            }
        }

        public string Height
        {
            get
            {
                return _height;
            }
            set
            {
                Set(() => this.Height, ref _height, value);
            }
        }

        public Boolean SupportsDops
        {
            get
            {
                return _supportsDops;
            }
            set
            {
                Set(() => this.SupportsDops, ref _supportsDops, value);
            }
        }

        public string Dops
        {
            get
            {
                return _dops;
            }
            set
            {
                Set(() => this.Dops, ref _dops, value);
            }
        }

        public Boolean SupportsRealTimeCorrections
        {
            get
            {
                return _supportsRealTimeCorrections;
            }
            set
            {
                Set(() => this.SupportsRealTimeCorrections, ref _supportsRealTimeCorrections, value);
            }
        }

        public string RealtimeConfigName
        {
            get
            {
                return _realtimeConfigName;
            }
            set
            {
                Set(() => this.RealtimeConfigName, ref _realtimeConfigName, value);
            }
        }

        /// <summary>
        /// Set in Initialize and otherwise only by UpdateVisibility, which derives it from the
        /// three source visibility flags.
        /// </summary>
        public Boolean RealTimeVisible
        {
            get
            {
                return _realTimeVisible;
            }
            set
            {
                Set(() => this.RealTimeVisible, ref _realTimeVisible, value);
            }
        }

        public Boolean IsExternalSourceVisible
        {
            get
            {
                return _isExternalSourceVisible;
            }
            set
            {
                Set(() => this.IsExternalSourceVisible, ref _isExternalSourceVisible, value);
            }
        }

        public Boolean SupportsExternalSourceStatus
        {
            get
            {
                return _supportsExternalSourceStatus;
            }
            set
            {
                Set(() => this.SupportsExternalSourceStatus, ref _supportsExternalSourceStatus, value);
            }
        }


        /// <summary>
        /// True for either RTX variant; the two properties after it split that into the internet
        /// and satellite cases.
        /// </summary>
        public Boolean IsRtxSourceVisible
        {
            get
            {
                return _isRtxSourceVisible;
            }
            set
            {
                Set(() => this.IsRtxSourceVisible, ref _isRtxSourceVisible, value);
            }
        }

        public Boolean IsRtxInternetSourceVisible
        {
            get
            {
                return _isRtxInternetSourceVisible;
            }
            set
            {
                Set(() => this.IsRtxInternetSourceVisible, ref _isRtxInternetSourceVisible, value);
            }
        }

        public Boolean IsRtxSatelliteSourceVisible
        {
            get
            {
                return _isRtxSatelliteSourceVisible;
            }
            set
            {
                Set(() => this.IsRtxSatelliteSourceVisible, ref _isRtxSatelliteSourceVisible, value);
            }
        }

        public Boolean IsRealtimeInUse
        {
            get
            {
                return _isRealtimeInUse;
            }
            set
            {
                Set(() => this.IsRealtimeInUse, ref _isRealtimeInUse, value);
            }
        }

        public string RealtimeStatus
        {
            get
            {
                return _realtimeStatus;
            }
            set
            {
                Set(() => this.RealtimeStatus, ref _realtimeStatus, value);
            }
        }

        public string RealtimeSourceChoice1
        {
            get
            {
                return _realtimeSourceChoice1;
            }
            set
            {
                Set(() => this.RealtimeSourceChoice1, ref _realtimeSourceChoice1, value);
            }
        }

        public string RealtimeSourceChoice2
        {
            get
            {
                return _realtimeSourceChoice2;
            }
            set
            {
                Set(() => this.RealtimeSourceChoice2, ref _realtimeSourceChoice2, value);
            }
        }

        public string LastCorrection
        {
            get
            {
                return _lastCorrection;
            }
            set
            {
                Set(() => this.LastCorrection, ref _lastCorrection, value);
            }
        }

        public string RtxSubscriptionStringShort
        {
            get
            {
                return _rtxSubscriptionStringShort;
            }
            set
            {
                Set(() => this.RtxSubscriptionStringShort, ref _rtxSubscriptionStringShort, value);
            }
        }

        public string RtxSubscriptionString
        {
            get
            {
                return _rtxSubscriptionString;
            }
            set
            {
                Set(() => this.RtxSubscriptionString, ref _rtxSubscriptionString, value);
            }
        }

        public string RealtimeConnectionTime
        {
            get
            {
                return _realtimeConnectionTime;
            }
            set
            {
                Set(() => this.RealtimeConnectionTime, ref _realtimeConnectionTime, value);
            }
        }

        public string RealtimeDataUsed
        {
            get
            {
                return _realtimeDataUsed;
            }
            set
            {
                Set(() => this.RealtimeDataUsed, ref _realtimeDataUsed, value);
            }
        }

        public string OmniStarSatelliteState
        {
            get
            {
                return _omniStarSatelliteState;
            }
            set
            {
                Set(() => this.OmniStarSatelliteState, ref _omniStarSatelliteState, value);
            }
        }

        public Boolean IsSbasVisible
        {
            get
            {
                return _isSbasVisible;
            }
            set
            {
                Set(() => this.IsSbasVisible, ref _isSbasVisible, value);
            }
        }

        public Boolean IsSbasInUse
        {
            get
            {
                return _isSbasInUse;
            }
            set
            {
                Set(() => this.IsSbasInUse, ref _isSbasInUse, value);
            }
        }

        public string SbasStatus
        {
            get
            {
                return _sbasStatus;
            }
            set
            {
                Set(() => this.SbasStatus, ref _sbasStatus, value);
            }
        }

        public string SbasSnr
        {
            get
            {
                return _sbasSnr;
            }
            set
            {
                Set(() => this.SbasSnr, ref _sbasSnr, value);
            }
        }

        public string ConnectionStatus
        {
            get
            {
                return _connectionStatus;
            }
            set
            {
                Set(() => this.ConnectionStatus, ref _connectionStatus, value);
            }
        }

        public string PowerPercent
        {
            get
            {
                return _powerPercent;
            }
            set
            {
                Set(() => this.PowerPercent, ref _powerPercent, value);
            }
        }

        public Boolean IsCharging
        {
            get
            {
                return _isCharging;
            }
            set
            {
                Set(() => this.IsCharging, ref _isCharging, value);
            }
        }


        /// <summary>
        /// Integer form of the battery level alongside the PowerPercent text; several handlers
        /// reset it to 0 without touching the text.
        /// </summary>
        public int PowerPercentValue
        {
            get
            {
                return _powerPercentValue;
            }
            set
            {
                Set(() => this.PowerPercentValue, ref _powerPercentValue, value);
            }
        }

        public Boolean SupportsBatteryLevel
        {
            get
            {
                return _supportsBatteryLevel;
            }
            set
            {
                Set(() => this.SupportsBatteryLevel, ref _supportsBatteryLevel, value);
            }
        }


        /// <summary>
        /// Shows the real-time section when any of the external, RTX or SBAS groups is visible. It
        /// reads the backing fields, so it must run after those flags are assigned, as it does at
        /// the end of the configured-sources handler.
        /// </summary>
        private void UpdateVisibility()
        {
            RealTimeVisible = _isExternalSourceVisible || _isRtxSourceVisible || _isSbasVisible;
        }


        /// <summary>
        /// Connecting shows the connecting text, Connected shows the receiver's identification, and
        /// every other state, including any transition toward disconnected, shows not connected and
        /// clears satellites, the battery value and the position fields.
        /// </summary>
        void positionSource_ConnectionStateChanged(ConnectionState connectionState)
        {
            switch (connectionState)
            {
                case ConnectionState.TransitioningFromDisconnectedToConnected:
                {
                    ConnectionStatus = TerraFlexStrings.ConnectingEllipsis;

                    break;
                }

                case ConnectionState.Connected:
                {
                    // Reads _positionSource directly, so this relies on the handler only being
                    // attached while a source is set.
                    ConnectionStatus = _positionSource.ReceiverIdentification;

                    break;
                }

                default:
                {
                    ConnectionStatus = TerraFlexStrings.NotConnected;
                    SatellitesUsed = "--";
                    PowerPercentValue = 0;

                    ClearStatus();

                    break;
                }
            }
        }

        /// <summary>
        /// A null hardware state shows "--", zero and no battery support. Otherwise a PowerPercent
        /// of 87 gives the text "87%" and the value 87, with battery support and charging copied as
        /// reported.
        /// </summary>
        void positionSource_HardwareStateChanged(HardwareState hardwareState)
        {
            if (hardwareState == null)
            {
                PowerPercent = "--";
                PowerPercentValue = 0;
                SupportsBatteryLevel = false;
                return;
            }

            PowerPercent = (hardwareState.PowerPercent.ToString() + "%");
            PowerPercentValue = (int)hardwareState.PowerPercent;
            SupportsBatteryLevel = hardwareState.SupportsPowerLevel;
            IsCharging = hardwareState.IsCharging;
        }

        /// <summary>
        /// Runs once from Initialize and again on each config load; a null or empty configuration
        /// name shows the no-configuration text instead.
        /// </summary>
        void applicationController_RealtimeConfigLoaded(object sender, EventArgs e)
        {
            string currentConfiguration = SettingsViewModel.GetCurrentMobileConfigurationName();
            RealtimeConfigName = string.IsNullOrEmpty(currentConfiguration) ? TerraFlexStrings.NoRealTimeConfiguration : currentConfiguration;
        }

        /// <summary>
        /// The order matters: detaching first stops the old source from writing into the view,
        /// clearing drops its stale position, and attaching replays the new source's state.
        /// </summary>
        void applicationController_PositionSourceChanged(object sender, EventArgs e)
        {
            ClearPositionSource();
            ClearStatus();
            SetPositionSource();
        }

        /// <summary>
        /// Converts seconds connected into hours, minutes and seconds by repeated division and
        /// subtraction, and bytes into kilobytes. With an hour of 3600 s, 3725 s gives 1 hour, 125
        /// s left, then 2 minutes, 5 s left, shown as "01:02:05"; 5120 bytes shows "5.0" with the
        /// KB unit. A null status shows zero time and zero data.
        /// </summary>
        void realtimeStatusProvider_RealtimeStatusExternalReceived(RealtimeStatusExternal status)
        {
            double timeConnectedInSeconds = 0;
            long bytesReceived = 0;

            if (status != null)
            {
                timeConnectedInSeconds = status.TimeConnected;
                bytesReceived = status.BytesReceived;
            }

            // Update elapsed time.
            int hours = (int)(timeConnectedInSeconds / Constants.SecondsPerHour);
            // Removing the whole hours first leaves only the remainder for the minute step, so
            // minutes stay below 60; hours are not capped and can exceed two digits.
            timeConnectedInSeconds -= hours * Constants.SecondsPerHour;

            int minutes = (int)(timeConnectedInSeconds / Constants.SecondsPerMinute);
            timeConnectedInSeconds -= minutes * Constants.SecondsPerMinute;

            int seconds = (int)timeConnectedInSeconds;

            // Dividing by 1024.0 keeps the fraction; the format rounds it to one decimal.
            RealtimeDataUsed = string.Format("{0:0.0} {1}", bytesReceived / 1024.0, TerraFlexStrings.KB);
            RealtimeConnectionTime = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// Maps the satellite service state to display text; a null status, None, or any value not
        /// listed here shows "--".
        /// </summary>
        void realtimeStatusProvider_RealtimeStatusOmniStarReceived(RealtimeStatusOmniStar status)
        {
            string omniStarSatelliteState = "--";

            if (status != null)
            {
                switch (status.Status)
                {
                    case OmniStarStatus.None:
                    {
                        omniStarSatelliteState = "--";

                        break;
                    }

                    case OmniStarStatus.Off:
                    {
                        omniStarSatelliteState = TerraFlexStrings.Off;

                        break;
                    }

                    case OmniStarStatus.Searching:
                    {
                        omniStarSatelliteState = TerraFlexStrings.Searching;

                        break;
                    }

                    case OmniStarStatus.Acquired:
                    {
                        omniStarSatelliteState = TerraFlexStrings.Acquired;

                        break;
                    }
                }
            }

            OmniStarSatelliteState = omniStarSatelliteState;
        }

        /// <summary>
        /// Maps the active subscription to long and short display names; only None uses a different
        /// short form. A null status sets only the long form to Unknown and leaves the short form
        /// as it was.
        /// </summary>
        void realtimeStatusProvider_RealtimeStatusRtxReceived(RealtimeStatusRtx status)
        {
            if (status == null)
            {
                RtxSubscriptionString = TerraFlexStrings.Unknown;
                return;
            }

            switch (status.ActiveRTXSubscription)
            {
                case RtxSubscriptionType.Standard:
                {
                    RtxSubscriptionString = TerraFlexStrings.CenterPoint;
                    RtxSubscriptionStringShort = TerraFlexStrings.CenterPoint;
                    break;
                }
                case RtxSubscriptionType.Lite:
                {
                    RtxSubscriptionString = TerraFlexStrings.RangePoint;
                    RtxSubscriptionStringShort = TerraFlexStrings.RangePoint;
                    break;
                }
                case RtxSubscriptionType.LiteL1:
                {
                    RtxSubscriptionString = TerraFlexStrings.ViewPoint;
                    RtxSubscriptionStringShort = TerraFlexStrings.ViewPoint;
                    break;
                }
                case RtxSubscriptionType.None:
                {
                    RtxSubscriptionString = TerraFlexStrings.NoSubscription;
                    RtxSubscriptionStringShort = TerraFlexStrings.NoSub;
                    break;
                }
                default:
                {
                    RtxSubscriptionString = TerraFlexStrings.Unknown;
                    RtxSubscriptionStringShort = TerraFlexStrings.Unknown;
                    break;
                }
            }
        }

        /// <summary>
        /// A null status is shown as 0.0; otherwise the SNR is rounded to one decimal, so 42.37
        /// shows as "42.4" with the dB-Hz unit.
        /// </summary>
        void realtimeStatusProvider_RealtimeStatusSbasReceived(RealtimeStatusSbas status)
        {
            double sbasSnr = ((status == null) ? 0 : status.SNR);

            SbasSnr = string.Format("{0:0.0} {1}", sbasSnr, TerraFlexStrings.dBHz);
        }

        /// <summary>
        /// Decides which of the two status lines is in use from the reported source. Sbas marks
        /// SBAS in use; the internet, serial port and both RTX sources mark real-time in use with a
        /// correction age such as 1.25 showing as "1.3" seconds. None, a null status, and any
        /// source not listed, such as OmniStar, leave both waiting with no age.
        /// </summary>
        void realtimeStatusProvider_RealtimeStatusReceived(RealtimeStatus status)
        {
            Boolean isSbasInUse = false,
                    isRealtimeInUse = false;

            string lastCorrection = string.Empty;

            if (status != null)
            {
                switch (status.Source)
                {
                    case RealtimeSourceType.None:
                    {
                        break;
                    }

                    case RealtimeSourceType.Sbas:
                    {
                        isSbasInUse = true;

                        break;
                    }

                    case RealtimeSourceType.Internet:
                    case RealtimeSourceType.SerialPort:
                    case RealtimeSourceType.RtxInternet:
                    case RealtimeSourceType.RtxSatellite:
                    {
                        isRealtimeInUse = true;
                        lastCorrection = string.Format("{0:0.0} {1}", status.CorrectionAge, TerraFlexStrings.SecondsUnit);

                        break;
                    }

                    default:
                    {
                        break;
                    }
                }
            }

            // Every path ends here, so both status lines are rewritten on each report.
            SetRealtimeStatus(isSbasInUse, isRealtimeInUse, lastCorrection);
        }

        /// <summary>
        /// The two flags are independent, and each false flag shows the upper-cased waiting text.
        /// The status text is chosen by reading the property just assigned, so the flag must be set
        /// before it.
        /// </summary>
        private void SetRealtimeStatus(Boolean isSbasInUse, Boolean isRealtimeInUse, string lastCorrection)
        {
            IsSbasInUse = isSbasInUse;
            SbasStatus = IsSbasInUse ? TerraFlexStrings.InUse.ToUpper() : TerraFlexStrings.Waiting.ToUpper();

            IsRealtimeInUse = isRealtimeInUse;
            RealtimeStatus = IsRealtimeInUse ? TerraFlexStrings.InUse.ToUpper() : TerraFlexStrings.Waiting.ToUpper();

            // An empty age from the handler becomes the same "--" placeholder used at start-up.
            LastCorrection = string.IsNullOrEmpty(lastCorrection) ? "--" : lastCorrection;
        }

        /// <summary>
        /// A null report hides every source group and blanks both choice names. Otherwise the
        /// external and RTX groups depend only on Source1, while SBAS is shown if either source is
        /// SBAS. For example Source1 RtxSatellite with Source2 Sbas shows the RTX and RTX satellite
        /// groups and SBAS, hides the external group, and makes the real-time section visible.
        /// </summary>
        void realtimeStatusProvider_ConfiguredRealtimeSourcesChanged(ConfiguredRealtimeSources sources)
        {
            if (sources == null)
            {
                IsExternalSourceVisible = false;
                IsRtxSourceVisible = false;
                IsRtxInternetSourceVisible = false;
                IsRtxSatelliteSourceVisible = false;
                IsSbasVisible = false;

                RealtimeSourceChoice1 = "";
                RealtimeSourceChoice2 = "";
            }
            else
            {
                IsExternalSourceVisible = sources.Source1 == RealtimeSourceType.Internet ||
                                              sources.Source1 == RealtimeSourceType.SerialPort;

                IsRtxSourceVisible = sources.Source1 == RealtimeSourceType.RtxInternet ||
                                              sources.Source1 == RealtimeSourceType.RtxSatellite;

                IsRtxInternetSourceVisible = sources.Source1 == RealtimeSourceType.RtxInternet;

                IsRtxSatelliteSourceVisible = sources.Source1 == RealtimeSourceType.RtxSatellite;

                IsSbasVisible = (sources.Source1 == RealtimeSourceType.Sbas) ||
                                              (sources.Source2 == RealtimeSourceType.Sbas);
                RealtimeSourceChoice1 = SourceChoiceToString(sources.Source1);
                RealtimeSourceChoice2 = SourceChoiceToString(sources.Source2);
            }
            // Runs on both branches so RealTimeVisible always follows the flags just set.
            UpdateVisibility();
        }

        /// <summary>
        /// A null position is ignored and the previous values stay on screen. Latitude and
        /// longitude are shown in decimal degrees, height from the antenna-adjusted altitude, and
        /// accuracy from the horizontal accuracy.
        /// </summary>
        void positionSource_NewPosition(GnssPosition position)
        {
            if (position == null)
            {
                return;
            }

            Latitude = LatitudeConverter.Format(position.Latitude, AngleConverter.AngleFormatOption.DecimalDegrees);
            Longitude = LongitudeConverter.Format(position.Longitude, AngleConverter.AngleFormatOption.DecimalDegrees);
            Height = _positionHeightConverter.Format(position.AntennaAdjustedAltitude);
            Accuracy = _positionAccuracyConverter.Format(position.HorizontalAccuracy); 
        }

        /// <summary>
        /// Only the switch to not receiving acts, by clearing the position fields; resuming does
        /// nothing here because values return with the next NewPosition.
        /// </summary>
        void positionSource_ReceivingPositionsChanged(Boolean receivingPositions)
        {
            if (!receivingPositions)
            {
                ClearStatus();
            }
        }

        /// <summary>
        /// Resets the position and DOP fields but leaves the satellite count, which the connection
        /// and solution handlers manage.
        /// </summary>
        private void ClearStatus()
        {
            Accuracy = "--";
            Latitude = "--";
            Longitude = "--";
            Height = "--";
            Dops = "--/--";
        }

        /// <summary>
        /// Does nothing when the controller has no source, leaving the Initialize placeholders and
        /// flags. Capability flags are copied once from the source. Handlers are attached before
        /// the current values are replayed, so an event raised in between is still handled.
        /// </summary>
        private void SetPositionSource()
        {
            _positionSource = _applicationController.PositionSource;
            if (_positionSource != null)
            {
                SupportsRealTimeCorrections = _positionSource.SupportsRealTimeCorrections;
                SupportsSatelliteCount = _positionSource.SupportsSatelliteCount;
                SupportsDops = _positionSource.SupportsDops;
                SupportsBatteryLevel = _positionSource.SupportsBatteryLevel;

                _positionSource.SolutionStateChanged += positionSource_SolutionStateChanged;
                _positionSource.NewPosition += positionSource_NewPosition;
                _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
                _positionSource.ConnectionStateChanged += positionSource_ConnectionStateChanged;
                _positionSource.HardwareStateChanged += positionSource_HardwareStateChanged;

                // Replay order matters: the solution handler checks MostRecentPosition, and the
                // connection handler runs after NewPosition, so a source that is not connected
                // clears the position just shown.
                positionSource_SolutionStateChanged(_positionSource.SolutionState);
                positionSource_NewPosition(_positionSource.MostRecentPosition);
                positionSource_ReceivingPositionsChanged(_positionSource.ReceivingPositions);
                positionSource_ConnectionStateChanged(_positionSource.ConnectionState);
                positionSource_HardwareStateChanged(_positionSource.HardwareState);

                // The real-time handlers are attached and replayed the same way, but only when the
                // source also provides real-time status.
                _realtimeStatusProvider = _positionSource as IRealtimeStatusProvider;
                if(_realtimeStatusProvider != null)
                {
                    _realtimeStatusProvider.ConfiguredRealtimeSourcesChanged += realtimeStatusProvider_ConfiguredRealtimeSourcesChanged;
                    _realtimeStatusProvider.RealtimeStatusReceived += realtimeStatusProvider_RealtimeStatusReceived;
                    _realtimeStatusProvider.RealtimeStatusExternalReceived += realtimeStatusProvider_RealtimeStatusExternalReceived;
                    _realtimeStatusProvider.RealtimeStatusOmniStarReceived += realtimeStatusProvider_RealtimeStatusOmniStarReceived;
                    _realtimeStatusProvider.RealtimeStatusRtxReceived += realtimeStatusProvider_RealtimeStatusRtxReceived;
                    _realtimeStatusProvider.RealtimeStatusSbasReceived += realtimeStatusProvider_RealtimeStatusSbasReceived;

                    realtimeStatusProvider_ConfiguredRealtimeSourcesChanged(_realtimeStatusProvider.ConfiguredRealtimeSources);
                    realtimeStatusProvider_RealtimeStatusReceived(_realtimeStatusProvider.RealtimeStatus);
                    realtimeStatusProvider_RealtimeStatusExternalReceived(_realtimeStatusProvider.RealtimeStatusExternal);
                    realtimeStatusProvider_RealtimeStatusOmniStarReceived(_realtimeStatusProvider.RealtimeStatusOmniStar);
                    realtimeStatusProvider_RealtimeStatusRtxReceived(_realtimeStatusProvider.RealtimeStatusRtx);
                    realtimeStatusProvider_RealtimeStatusSbasReceived(_realtimeStatusProvider.RealtimeStatusSbas);
                }
            }
        }

        /// <summary>
        /// Removes the same handlers SetPositionSource added and forgets the source; does nothing
        /// when no source is attached. Shown values are left as they were, so callers clear them if
        /// needed.
        /// </summary>
        private void ClearPositionSource()
        {
            if (_positionSource != null)
            {
                _positionSource.SolutionStateChanged -= positionSource_SolutionStateChanged;
                _positionSource.NewPosition -= positionSource_NewPosition;
                _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;
                _positionSource.ConnectionStateChanged -= positionSource_ConnectionStateChanged;
                _positionSource.HardwareStateChanged -= positionSource_HardwareStateChanged;

                if(_realtimeStatusProvider != null)
                {
                    _realtimeStatusProvider.ConfiguredRealtimeSourcesChanged -= realtimeStatusProvider_ConfiguredRealtimeSourcesChanged;
                    _realtimeStatusProvider.RealtimeStatusReceived -= realtimeStatusProvider_RealtimeStatusReceived;
                    _realtimeStatusProvider.RealtimeStatusExternalReceived -= realtimeStatusProvider_RealtimeStatusExternalReceived;
                    _realtimeStatusProvider.RealtimeStatusOmniStarReceived -= realtimeStatusProvider_RealtimeStatusOmniStarReceived;
                    _realtimeStatusProvider.RealtimeStatusRtxReceived -= realtimeStatusProvider_RealtimeStatusRtxReceived;
                    _realtimeStatusProvider.RealtimeStatusSbasReceived -= realtimeStatusProvider_RealtimeStatusSbasReceived;
                }

                _positionSource = null;
            }
        }

        /// <summary>
        /// A null solution state is ignored. Counts are shown only once the source has a position,
        /// so with 9 satellites, PDOP 1.84 and HDOP 0.96 the view shows "9" and "1.8/1.0"; without
        /// a position it shows placeholders.
        /// </summary>
        void positionSource_SolutionStateChanged(SolutionState solutionState)
        {
            if (solutionState == null)
            {
                return;
            }

            // Reads _positionSource directly, so this handler relies on a source being attached
            // whenever it runs.
            if (_positionSource.MostRecentPosition != null)
            {
                SatellitesUsed = solutionState.SatelliteCount.ToString();
                Dops = solutionState.PDOP.ToString("F1") + "/" + solutionState.HDOP.ToString("F1");
            }
            else
            {
                SatellitesUsed = "--";
                Dops = "--/--";
            }  
        }

        /// <summary>
        /// Gives the display name for a configured source; None, Unknown and any value not listed
        /// return an empty string, which the choice labels show as blank.
        /// </summary>
        private string SourceChoiceToString(RealtimeSourceType sourceChoice)
        {
            switch (sourceChoice)
            {
                case RealtimeSourceType.Internet:
                {
                    return TerraFlexStrings.Internet;
                }
                case RealtimeSourceType.SerialPort:
                {
                    return TerraFlexStrings.SerialPort;
                }
                case RealtimeSourceType.OmniStar:
                {
                    return TerraFlexStrings.OmniStar;
                }
                case RealtimeSourceType.RtxInternet:
                {
                    return TerraFlexStrings.RtxInternet;
                }
                case RealtimeSourceType.RtxSatellite:
                {
                    return TerraFlexStrings.RtxSatellite;
                }
                case RealtimeSourceType.Sbas:
                {
                    return TerraFlexStrings.Sbas;
                }
                case RealtimeSourceType.None:
                case RealtimeSourceType.Unknown:
                default:
                {
                    return "";
                }
            }
        }
    }
}
