/*
 * Backs a settings screen: it loads stored preferences, builds a list of display elements (antenna
 * height, realtime configuration choice, NTRIP credentials, RTX subscription status, a Wi-Fi sync
 * checkbox and, with debug options on, a locale picker), and writes the user's choices back on
 * Save. Initialize must run first, because it fills the configuration maps, creates the elements
 * and then attaches to the current position source; Cleanup reverses those subscriptions.
 * Position-source events and RTX status updates change element visibility and the subscription
 * text while the screen is open. The static helpers at the end resolve the stored mobile
 * configuration ID without needing an instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class SettingsViewModel : ViewModelBaseEx
    {
        private const double MinimumAntennaHeight = 0.0;
        private const double MaximumAntennaHeight = 10.0;
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        private readonly SettingsManager _settingsManager = SettingsManager.Instance;

        private readonly List<Element> _elements = new List<Element>();
        private readonly DistanceConverter _heightConverter = new DistanceConverter();

        /// <summary>
        /// Starts as the source current at construction;
        /// applicationController_PositionSourceChanged replaces it and moves the event
        /// subscriptions to the new source.
        /// </summary>
        private IPositionSource _positionSource = ApplicationController.Instance.PositionSource;
        /// <summary>
        /// Null whenever the current source does not implement IRealtimeStatusProvider, so every
        /// use of it is null-checked.
        /// </summary>
        private IRealtimeStatusProvider _realtimeProvider = ApplicationController.Instance.PositionSource as IRealtimeStatusProvider;
        private EntryElement _usernameElement;
        private EntryElement _passwordElement;
        private GroupElement _authenticationGroup;
        private ListElement _mobileConfigurationSelectionElement;
        /// <summary>
        /// Private copy of the MobileConfigurationsIdToNameMap property's reference, taken in
        /// AddRealtimeElements; the name-to-ID map below is its inverse and is used to turn the
        /// list's selected text back into an ID.
        /// </summary>
        private Dictionary<Guid, string> _mobileConfigurationsIdToNameMap;
        private Dictionary<string, Guid> _mobileConfigurationsNameToIdMap;
        private StringElement _antennaHeightElement;
        private CheckboxElement _wiFiOnlyCheckbox;
        private StringElement _rtxSubscription;
        /// <summary>
        /// Subscription dates and the received flag are filled only by
        /// PositionSource_RealtimeStatusRtxReceived; SubscriptionStatus reads them, and a source
        /// change clears the dates.
        /// </summary>
        private DateTime? _rtxSubStartDate;
        private DateTime? _rtxSubEndDate;
        private bool _rtxSubStatsReceived;
        public string About
        {
            get { return TerraFlexStrings.About; }
        }

        public DistanceConverter HeightConverter
        {
            get { return _heightConverter; }
        }

        public List<Element> Elements
        {
            get { return _elements; }
        }

        public event EventHandler MobileConfigurationValueChanged;

        private ListElement _localeTestElement;

        public ListElement LocaleTestElement
        {
            get { return this._localeTestElement; }
        }

        public SettingsViewModel()
            : base("SettingsView")
        {
        }

        private bool _connectOnWifiOnly;
        public bool ConnectOnWifiOnly
        {
            get
            {
                return _connectOnWifiOnly;
            }
            set
            {
                Set(() => ConnectOnWifiOnly, ref _connectOnWifiOnly, value);
            }
        }

        private double _antennaHeight;
        public double AntennaHeight
        {
            get
            {
                return _antennaHeight;
            }
            set
            {
                Set(() => AntennaHeight, ref _antennaHeight, value);
            }
        }

        public ListElement MobileConfigurationSelectionElement
        {
            get
            {
                return this._mobileConfigurationSelectionElement;
            }
        }

        private Guid? _mobileConfigurationID;
        public Guid? MobileConfigurationID
        {
            get
            {
                return _mobileConfigurationID;
            }
            set
            {
                Set(() => MobileConfigurationID, ref _mobileConfigurationID, value);
            }
        }

        private Dictionary<Guid, string> _mobileConfigurationIDToNameMap;
        public Dictionary<Guid, string> MobileConfigurationsIdToNameMap
        {
            get
            {
                return _mobileConfigurationIDToNameMap;
            }
            set
            {
                Set(() => MobileConfigurationsIdToNameMap, ref _mobileConfigurationIDToNameMap, value);
            }
        }

        private bool _showLaserPointer;
        public bool ShowLaserPointer
        {
            get
            {
                return _showLaserPointer;
            }
            set
            {
                Set(() => ShowLaserPointer, ref _showLaserPointer, value);
            }
        }

        private double _laserHeight;
        public double LaserHeight
        {
            get
            {
                return _laserHeight;
            }
            set
            {
                Set(() => LaserHeight, ref _laserHeight, value);
            }
        }

        public StringElement RtxSubscriptionElement
        {
            get { return _rtxSubscription; }
        }

        public StringElement AntennaHeightElement
        {
            get { return _antennaHeightElement; }
        }

        private RtxSubscriptionType _subscriptionType;

        /// <summary>
        /// Order matters: the map must exist before CreateElements builds the list from it, and the
        /// elements must exist before the position-source handler runs, since that handler writes
        /// to the RTX and antenna elements. If the stored ID is not in the map, only the settings
        /// manager's copy is cleared; AddRealtimeElements then finds no name for it and shows None.
        /// </summary>
        public override void Initialize(object data)
        {
            ConnectOnWifiOnly = _settingsManager.ConnectOnWifiOnly;
            AntennaHeight = _settingsManager.AntennaHeight;
            MobileConfigurationsIdToNameMap = GetMobileConfigurationsIdToNameMap();
            MobileConfigurationID = _settingsManager.MobileConfigurationID;
            if (_settingsManager.MobileConfigurationID != null && !MobileConfigurationsIdToNameMap.Keys.Contains(_settingsManager.MobileConfigurationID.Value))
            {
                _settingsManager.MobileConfigurationID = null;
            }
            CreateElements();
            _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;
            // Called once by hand so the new source is attached and the element visibility matches
            // it without waiting for a change event.
            applicationController_PositionSourceChanged(this, EventArgs.Empty);
            SetInitialRTXSubscriptionStatus();
        }



        /// <summary>
        /// Detaches from the application controller and from whichever source is current, then
        /// empties the element list; Initialize would rebuild it.
        /// </summary>
        public override void Cleanup()
        {
            _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;
            if (_positionSource != null)
            {
                _positionSource.ConnectionStateChanged -= PositionSource_ConnectionStateChanged;
            }
            if (_realtimeProvider != null)
            {
                _realtimeProvider.RealtimeStatusRtxReceived -= PositionSource_RealtimeStatusRtxReceived;
            }
            Elements.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Unhooks the handlers from the previous source before hooking the new one, so each source
        /// never holds more than one subscription from this view model. The subscription text is
        /// reset to a waiting message until the new source reports RTX status.
        /// </summary>
        private void applicationController_PositionSourceChanged(object sender, EventArgs e)
        {
            _positionSource.ConnectionStateChanged -= PositionSource_ConnectionStateChanged;
            if (_realtimeProvider != null)
            {
                _realtimeProvider.RealtimeStatusRtxReceived -= PositionSource_RealtimeStatusRtxReceived;
            }
            _positionSource = _applicationController.PositionSource;
            _realtimeProvider = _positionSource as IRealtimeStatusProvider;
            _positionSource.ConnectionStateChanged += PositionSource_ConnectionStateChanged;
            if (_realtimeProvider != null)
            {
                _realtimeProvider.RealtimeStatusRtxReceived += PositionSource_RealtimeStatusRtxReceived;
            }
            _rtxSubStartDate = null;
            _rtxSubEndDate = null;
            _rtxSubscription.Value = TerraFlexStrings.WaitingEllipses;
            bool receiverSupportsRTX = this._positionSource.SupportsRealTimeCorrections;
            string receiver = this._positionSource.ReceiverIdentification;
            // The subscription row is shown only for receivers reporting "R1/PG200" or "R2" that
            // also support realtime corrections; the connection handler checks the same.
            this._rtxSubscription.Visible = receiverSupportsRTX && (receiver == "R1/PG200" || receiver == "R2");
            // The antenna row appears only when the source exposes antenna settings.
            this._antennaHeightElement.Visible = this._positionSource.AntennaSettings != null;

        }

        /// <summary>
        /// Reads the controller's current source, not the cached field. It only ever shows the
        /// subscription row on connect; hiding is left to the source-change handler.
        /// </summary>
        private void PositionSource_ConnectionStateChanged(ConnectionState connectionState)
        {
            var positionSource = ApplicationController.Instance.PositionSource;
            if (connectionState == ConnectionState.Connected)
            {
                if (positionSource.SupportsRealTimeCorrections && (positionSource.ReceiverIdentification == "R1/PG200" || positionSource.ReceiverIdentification == "R2"))
                {
                    this._rtxSubscription.Visible = true;
                }
            }
        }

        /// <summary>
        /// Maps the subscription tier to a display string; any value not listed falls to Unknown.
        /// </summary>
        public string SubscriptionTypeFriendlyName
        {
            get
            {
                switch (_subscriptionType)
                {
                    case RtxSubscriptionType.Standard:
                        return TerraFlexStrings.CenterPoint;
                    case RtxSubscriptionType.Lite:
                        return TerraFlexStrings.RangePoint;
                    case RtxSubscriptionType.LiteL1:
                        return TerraFlexStrings.ViewPoint;
                    case RtxSubscriptionType.None:
                        return TerraFlexStrings.NoSubscription;
                    default:
                        return TerraFlexStrings.Unknown;
                }
            }
        }

        public RtxSubscriptionType SubscriptionType
        {
            get { return _subscriptionType; }
            set
            {
                Set(() => SubscriptionType, ref _subscriptionType, value);
            }
        }

        /// <summary>
        /// Checks run in order: no start date or no status yet gives NoSubscription, a start later
        /// than now gives not-started, an end date already past gives expired, otherwise the tier
        /// name. For example, a start yesterday with no end date returns
        /// SubscriptionTypeFriendlyName. Dates are compared with DateTime.UtcNow.
        /// </summary>
        public string SubscriptionStatus
        {
            get
            {
                if (_rtxSubStartDate == null || !_rtxSubStatsReceived)
                {
                    return TerraFlexStrings.NoSubscription;
                }
                if (_rtxSubStartDate > DateTime.UtcNow)
                {
                    return TerraFlexStrings.SubscriptionNotStarted;
                }
                if (_rtxSubEndDate != null && _rtxSubEndDate < DateTime.UtcNow)
                {
                    return TerraFlexStrings.ExpiredSubscription;
                }
                return SubscriptionTypeFriendlyName;
            }
        }

        /// <summary>
        /// Configures the shared converter for bare numbers with two decimals; any unit system
        /// other than UsFoot falls back to meters.
        /// </summary>
        private void SetUpHeightConverter()
        {
            _heightConverter.ShowUnits = false;
            _heightConverter.DigitsOfPrecision = 2;
            switch (SettingsManager.Instance.UnitSystem)
            {
                case UnitSystem.Metric:
                    _heightConverter.Units = DistanceUnits.Meters;
                    break;
                case UnitSystem.UsFoot:
                    _heightConverter.Units = DistanceUnits.USFeet;
                    break;
                default:
                    _heightConverter.Units = DistanceUnits.Meters;
                    break;
            }
        }

        /// <summary>
        /// Fixes the element order: antenna, realtime elements, Wi-Fi checkbox, then the debug-only
        /// locale picker.
        /// </summary>
        private void CreateElements()
        {
            AddAntennaSettingsElement();
            AddRealtimeElements();

            _wiFiOnlyCheckbox = new CheckboxElement(TerraFlexStrings.SyncWifiOnly, ConnectOnWifiOnly);
            _elements.Add(_wiFiOnlyCheckbox);

            if (SettingsManager.Instance.DebugOptionsEnabled)
            {
                object locale = _settingsManager.Locale;
                // Options and names are parallel lists matched by index, and a stored locale not
                // among the options falls back to the first option, the one shown as Default.
                var options = new List<object> { "", "en", "es", "fr", "de", "ja"};
                var names = new List<string> { "Default", "English", "Spanish", "French", "German", "Japanese (should fallback to english" };
                if (!options.Contains(locale))
                {
                    locale = options.First();
                }
                _localeTestElement = new ListElement("Set Locale", locale, names, options);
                _localeTestElement.ValueChanged += LocaleTestElement_ValueChanged;
                _elements.Add(_localeTestElement);
            }
        }


        /// <summary>
        /// Builds the configuration list, the NTRIP credential group and the RTX subscription row.
        /// The list's visibility tracks whether the receiver supports realtime corrections; the
        /// credential group's visibility is not set here but by the selection handler and
        /// SetAuthenticationGroupVisibility.
        /// </summary>
        private void AddRealtimeElements()
        {
            var positionSource = _applicationController.PositionSource;
            var receiverSupportsRTX = positionSource.SupportsRealTimeCorrections;

            _mobileConfigurationsIdToNameMap = MobileConfigurationsIdToNameMap;
            // Inverts ID-to-name into name-to-ID; ToDictionary throws ArgumentException if two
            // configurations share a name.
            _mobileConfigurationsNameToIdMap = _mobileConfigurationsIdToNameMap.ToDictionary(keyValuePair => _mobileConfigurationsIdToNameMap[keyValuePair.Key], keyValuePair => keyValuePair.Key);
            var displayName = TerraFlexStrings.None;
            if (MobileConfigurationID != null)
            {
                string name;
                if (_mobileConfigurationsIdToNameMap.TryGetValue(MobileConfigurationID.Value, out name))
                {
                    displayName = name;
                }
            }
            // Names are sorted and None is put at index 0, so SelectedIndex 0 means no
            // configuration and any index above 0 names a real one; the handlers and
            // SaveMobileConfiguration rely on this.
            var values = _mobileConfigurationsIdToNameMap.Values.ToList();
            values.Sort();
            values.Insert(0, TerraFlexStrings.None);
            _mobileConfigurationSelectionElement = new ListElement(TerraFlexStrings.RealTimeConfiguration, displayName, values);
            _mobileConfigurationSelectionElement.Visible = receiverSupportsRTX;
            _mobileConfigurationSelectionElement.ValueChanged += MobileConfigurationComboBoxValueChanged;
            _elements.Add(_mobileConfigurationSelectionElement);

            _usernameElement = new EntryElement(TerraFlexStrings.UserColon);

            _passwordElement = new EntryElement(TerraFlexStrings.PasswordColon)
            {
                EntryType = EntryElement.Type.Password
            };

            _authenticationGroup = new GroupElement(TerraFlexStrings.NTRIPAuthentication);

            _authenticationGroup.ChildElements.Add(_usernameElement);
            _authenticationGroup.ChildElements.Add(_passwordElement);

            // Prefills the credentials from the stored configuration only when the ID still
            // resolves to one.
            if (MobileConfigurationID != null)
            {
                var mobileConfig = FieldSystemConfiguration.GetFieldConfigurationByID(_applicationController.DataManager, MobileConfigurationID.Value);
                if (mobileConfig != null)
                {
                    _usernameElement.StringValue = mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID;
                    _passwordElement.StringValue = mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password;
                }
            }


            _elements.Add(_authenticationGroup);

            // Tapping the subscription row opens the subscription view only while a source is
            // connected; otherwise an alert is shown.
            _rtxSubscription = new StringElement(TerraFlexStrings.RTXSubscriptionStatus, string.Empty, (sender, args) =>
            {
                var posSource = ApplicationController.Instance.PositionSource;
                if (posSource != null && posSource.IsConnected)
                {
                    ViewNavigator.ShowRtxSubscription();
                }
                else
                {
                    AlertService.Show(TerraFlexStrings.NotConnected, TerraFlexStrings.ErrorRetrievingRTXSubscription);
                }
            });
            Elements.Add(_rtxSubscription);
        }

        /// <summary>
        /// Passes the selected option's string form, for example "fr", to the controller's
        /// SetLocale.
        /// </summary>
        private void LocaleTestElement_ValueChanged(object sender, EventArgs e)
        {
            var element = sender as ListElement;
            var locale = element.Value.ToString();
            _applicationController.SetLocale(locale);
        }

        /// <summary>
        /// Pulls the provider's current status once so the row can show a result before the next
        /// status event arrives.
        /// </summary>
        private void SetInitialRTXSubscriptionStatus()
        {
            if (_realtimeProvider != null)
                PositionSource_RealtimeStatusRtxReceived(_realtimeProvider.RealtimeStatusRtx);
        }

        /// <summary>
        /// For a real configuration it looks up the ID by the displayed name, recomputes credential
        /// visibility and, when visible, overwrites the entry fields with the stored credentials,
        /// discarding anything typed. Choosing None hides the group.
        /// MobileConfigurationValueChanged is raised in both cases, after the visibility update.
        /// </summary>
        private void MobileConfigurationComboBoxValueChanged(object sender, EventArgs e)
        {
            if (_mobileConfigurationSelectionElement.SelectedIndex > 0)
            {
                var mobileConfigurationID = _mobileConfigurationsNameToIdMap[_mobileConfigurationSelectionElement.StringValue];
                var mobileConfig = FieldSystemConfiguration.GetFieldConfigurationByID(_applicationController.DataManager, mobileConfigurationID);
                _authenticationGroup.Visible = AuthenticationGroupIsVisible(mobileConfig);
                _usernameElement.Visible = _authenticationGroup.Visible;
                _passwordElement.Visible = _authenticationGroup.Visible;
                if (_authenticationGroup.Visible)
                {
                    _usernameElement.StringValue = mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID;
                    _passwordElement.StringValue = mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password;
                }
            }
            else
            {
                _authenticationGroup.Visible = false;
                _usernameElement.Visible = _authenticationGroup.Visible;
                _passwordElement.Visible = _authenticationGroup.Visible;
            }
            if (MobileConfigurationValueChanged != null)
            {
                MobileConfigurationValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Uses the list's own visibility as the marker for RTX support, so the group shows only
        /// when a real configuration is chosen, the list is visible and that configuration needs
        /// NTRIP credentials. The final three assignments decide the result; every other path
        /// leaves all three hidden.
        /// </summary>
        public void SetAuthenticationGroupVisibility()
        {
            if (_mobileConfigurationSelectionElement != null)
            {
                bool showAuthenticationGroup = false;
                var receiverSupportsRTX = _mobileConfigurationSelectionElement.Visible;
                if (_mobileConfigurationSelectionElement.SelectedIndex > 0 && receiverSupportsRTX)
                {
                    var mobileConfigurationID = _mobileConfigurationsNameToIdMap[_mobileConfigurationSelectionElement.StringValue];
                    var mobileConfig = FieldSystemConfiguration.GetFieldConfigurationByID(_applicationController.DataManager, mobileConfigurationID);
                    _authenticationGroup.Visible = AuthenticationGroupIsVisible(mobileConfig);
                    showAuthenticationGroup = AuthenticationGroupIsVisible(mobileConfig);
                }
                _authenticationGroup.Visible = showAuthenticationGroup;
                _usernameElement.Visible = showAuthenticationGroup;
                _passwordElement.Visible = showAuthenticationGroup;
            }
        }

        /// <summary>
        /// Recomputes the list's visibility from the controller's current source.
        /// </summary>
        public void SetMobileConfigurationSelectionElementVisiblity()
        {
            var receiverSupportsRTX = _applicationController.PositionSource.SupportsRealTimeCorrections;
            _mobileConfigurationSelectionElement.Visible = receiverSupportsRTX;
        }
        /// <summary>
        /// True only when the configuration, its settings and its realtime configuration are
        /// present, the first source choice is external internet, the server type is NTRIP and
        /// credentials are flagged as needed; the &amp;&amp; chain stops at the first false or null
        /// check.
        /// </summary>
        private bool AuthenticationGroupIsVisible(FieldSystemConfiguration mobileConfig)
        {
            return mobileConfig != null &&
              mobileConfig.Settings != null &&
              mobileConfig.Settings.RealtimeConfiguration != null &&
              mobileConfig.Settings.RealtimeConfiguration.SourceChoice1 == RtcRealtimeSourceType.ExternalInternet &&
              mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.ServerType == RtcInternetServerType.Ntrip &&
              mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.NtripCredentialsNeeded;
        }

        /// <summary>
        /// Rewrites the antenna row from the stored height with two decimals, in US feet for UsFoot
        /// and meters for anything else; it does nothing before the element exists.
        /// </summary>
        public void UpdateAntennaSettingsElement()
        {
            if (_antennaHeightElement != null)
            {
                var antennaHeight = SettingsManager.Instance.AntennaHeight;
                var units = SettingsManager.Instance.UnitSystem == UnitSystem.UsFoot ? DistanceUnits.USFeet : DistanceUnits.Meters;
                _antennaHeightElement.StringValue = DistanceConverter.Format(antennaHeight, units, 2, true, true);
            }
        }

        /// <summary>
        /// The initial antenna text uses three decimals and the raw unit system, while
        /// UpdateAntennaSettingsElement later uses two decimals.
        /// </summary>
        private void AddAntennaSettingsElement()
        {
            var antennaHeightDisplayText = DistanceConverter.Format(AntennaHeight, SettingsManager.Instance.UnitSystem, 3, true, true);
            _antennaHeightElement = new StringElement(TerraFlexStrings.AntennaSettings, antennaHeightDisplayText, (sender, args) => { ViewNavigator.ShowAntennaSettings(); });
            _antennaHeightElement.Visible = _positionSource.AntennaSettings != null;
            _elements.Add(_antennaHeightElement);
        }

        /// <summary>
        /// Rounds an entry to the converter's precision when it has more decimals than that. The
        /// hint text is removed first so it is not counted. Example with "." as separator and
        /// precision 2: "1.2345" has 4 decimals and becomes "1.23", while "1.235" becomes "1.24"
        /// because midpoints round away from zero.
        /// </summary>
        public void ValidateDecimalPlaces(EntryElement entryElement)
        {
            var entryString = entryElement.ControlText;
            entryString = entryString.Replace(entryElement.Hint, "").Trim();
            // If no separator is present IndexOf returns -1, so the whole string is counted; "123"
            // counts 3 digits and is reformatted as "123" with its value unchanged.
            int decimalSize = entryString.Substring(entryString.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + 1).Length;
            if (decimalSize > _heightConverter.DigitsOfPrecision)
            {
                try
                {
                    // Convert.ToDecimal parses with the current culture; text that does not parse
                    // lands in the catch and the entry is left untouched.
                    decimal rounded = Convert.ToDecimal(entryString);
                    rounded = Math.Round(rounded, _heightConverter.DigitsOfPrecision, MidpointRounding.AwayFromZero); //Silently round, no error
                    entryElement.Value = rounded.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    //Don't need to handle exception because the value is ok. We are just forcing to round
                }
            }
        }

        /// <summary>
        /// A null status is ignored, so the row keeps its waiting text. SubscriptionType is set on
        /// the calling thread, and only the element text update is posted to the main thread.
        /// </summary>
        private void PositionSource_RealtimeStatusRtxReceived(RealtimeStatusRtx status)
        {
            if (status != null)
            {
                _rtxSubStartDate = status.StartDate;
                _rtxSubEndDate = status.EndDate;
                _rtxSubStatsReceived = true;
                SubscriptionType = status.ActiveRTXSubscription;
                Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                {
                    // When the tier is None the tier name is shown directly, skipping the date
                    // checks in SubscriptionStatus.
                    if (SubscriptionType == RtxSubscriptionType.None)
                    {
                        _rtxSubscription.Value = SubscriptionTypeFriendlyName;
                    }
                    else
                    {
                        _rtxSubscription.Value = SubscriptionStatus;
                    }
                });
            }
        }

        /// <summary>
        /// Fails when the credentials group is visible and the username or the password is empty.
        /// </summary>
        public bool IsValidMobileConfiguration(out string errorMessage)
        {
            // On success errorMessage stays null. Before the elements exist there is nothing to
            // check, so the method returns true.
            errorMessage = null;
            if (_mobileConfigurationSelectionElement == null)
            {
                return true;
            }

            if (_authenticationGroup != null && _authenticationGroup.Visible && (string.IsNullOrEmpty(_usernameElement.StringValue) || string.IsNullOrEmpty(_passwordElement.StringValue)))
            {
                errorMessage = TerraFlexStrings.ErrorNTRIPCredentials;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The configuration is saved before the Wi-Fi flag; an unset checkbox value is stored as
        /// false.
        /// </summary>
        public void Save()
        {
            SaveMobileConfiguration();
            _settingsManager.ConnectOnWifiOnly = _wiFiOnlyCheckbox.BooleanValue.GetValueOrDefault();
        }

        /// <summary>
        /// Runs only while the configuration list is visible. Any index below 1 (None) clears the
        /// ID. For a real configuration, edited credentials are copied into it only when the group
        /// is visible and a value differs, and Store is called either way.
        /// </summary>
        private void SaveMobileConfiguration()
        {
            if (_mobileConfigurationSelectionElement != null && _mobileConfigurationSelectionElement.Visible)
            {
                if (_mobileConfigurationSelectionElement.SelectedIndex < 1)
                {
                    MobileConfigurationID = null;
                }
                else
                {
                    MobileConfigurationID = _mobileConfigurationsNameToIdMap[_mobileConfigurationSelectionElement.StringValue];
                }
                var mobileConfigurationSaveSuccessful = false;
                if (_mobileConfigurationSelectionElement.SelectedIndex > 0)
                {
                    var mobileConfigurationID = _mobileConfigurationsNameToIdMap[_mobileConfigurationSelectionElement.StringValue];
                    var mobileConfig = FieldSystemConfiguration.GetFieldConfigurationByID(_applicationController.DataManager, mobileConfigurationID);
                    if (_authenticationGroup.Visible)
                    {
                        if (_usernameElement.StringValue != mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID ||
                            _passwordElement.StringValue != mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password)
                        {
                            mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID = _usernameElement.StringValue;
                            mobileConfig.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password = _passwordElement.StringValue;
                        }
                    }
                    mobileConfigurationSaveSuccessful = mobileConfig.Store();
                }
                // The previous ID is read before the setting is overwritten.
                // ApplyCurrentMobileConfig gets that previous ID, or null when Store succeeded;
                // choosing None never stores, so the previous ID is always passed on that path.
                var oldMobileConfigurationID = _settingsManager.MobileConfigurationID;
                _settingsManager.MobileConfigurationID = MobileConfigurationID;
                if (mobileConfigurationSaveSuccessful)
                {
                    oldMobileConfigurationID = null;
                }
                _applicationController.ApplyCurrentMobileConfig(oldMobileConfigurationID);
            }
        }

        /// <summary>
        /// Returns every stored configuration's ID mapped to its Name; ToDictionary throws
        /// ArgumentException if two configurations share an ID.
        /// </summary>
        public static Dictionary<Guid, string> GetMobileConfigurationsIdToNameMap()
        {
            var dataManager = ApplicationController.Instance.DataManager;
            var fieldSystemConfigurationsMap = FieldSystemConfiguration.ReadAllFieldConfigurations(dataManager).ToDictionary(fieldSystemConfiguration => fieldSystemConfiguration.ID);
            var mobileConfigIdsList = new ReadOnlyCollection<Guid>(fieldSystemConfigurationsMap.Keys.ToList());
            return mobileConfigIdsList.Where(configurationID => fieldSystemConfigurationsMap.ContainsKey(configurationID)).Select(configurationID => fieldSystemConfigurationsMap[configurationID].ID).ToDictionary(configurationID => configurationID, configurationID => fieldSystemConfigurationsMap[configurationID].Name);
        }

        /// <summary>
        /// Has a side effect: if the stored ID no longer resolves to a configuration, the setting
        /// is cleared and null is returned.
        /// </summary>
        public static Guid? GetCurrentMobileConfigurationID()
        {
            var settingsManager = SettingsManager.Instance;
            var mobileConfig = GetCurrentMobileConfiguration();
            if (mobileConfig == null)
            {
                settingsManager.MobileConfigurationID = null;
            }
            return settingsManager.MobileConfigurationID;
        }

        /// <summary>
        /// Returns an empty string when there is no stored ID or it does not resolve.
        /// </summary>
        public static string GetCurrentMobileConfigurationName()
        {
            var mobileConfig = GetCurrentMobileConfiguration();
            if (mobileConfig != null)
            {
                return mobileConfig.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when no ID is stored; otherwise the result is whatever the ID lookup
        /// returns.
        /// </summary>
        private static FieldSystemConfiguration GetCurrentMobileConfiguration()
        {
            var mobileConfigurationID = SettingsManager.Instance.MobileConfigurationID;
            if (mobileConfigurationID == null)
            {
                return null;
            }

            var dataManager = ApplicationController.Instance.DataManager;
            return FieldSystemConfiguration.GetFieldConfigurationByID(dataManager, mobileConfigurationID.Value);
        }

    }
}
