/*
 * Keeps the app's settings as named values in an ISettingsStore through the SettingsManagerBase
 * getters and setters, and registers a default for many keys when it is constructed. Plain values
 * are read and written on each access. Lists, dictionaries and device records are held as XML
 * strings that are deserialized on each read and serialized on each write, so a caller must assign
 * a changed list back before it is saved. The stored antenna type, measurement method and height
 * are kept in step with an AntennaSettings object built over an antenna store that reads INI data
 * from embedded resources. The last open job per project is held in a field once it has been
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Utilities;
using Brimeto.Ssi.DriverManagement.Portable;
using System.Linq;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Typed wrapper over the base class's key-value access: each property maps to one store key,
    /// and most keys match the property name.
    /// </summary>
    public class SettingsManager : SettingsManagerBase
    {
        #region Fields & Constants
        /// <summary>
        /// Assigned only by Create, so it is null until Create has run.
        /// </summary>
        public static SettingsManager Instance { get; private set; }

        private readonly TerraFlexAntennaStore _antennaStore;
        private readonly AntennaSettings _antennaSettings;

        /// <summary>
        /// Becomes the ServerPath default when the constructor runs, so any change to it counts
        /// only if made before construction.
        /// </summary>
        public static string DefaultServerPath = "";

        /// <summary>
        /// Stored text for the internal receiver, used as the default for GnssReceiverPort and
        /// PositionSource; the localized display name below is kept apart so the stored value does
        /// not depend on the UI language.
        /// </summary>
        public static string InternalReceiverName = "Internal";
        public static string InternalReceiverDisplayName
        {
            get { return Resources.TerraFlexStrings.Internal; }
        }

        public static string NoneReceiverName = "None";
        public static string NoneReceiverDisplayName
        {
            get { return Resources.TerraFlexStrings.None; }
        }

        public static string BlueBottleName = "Blue Bottle";

        /// <summary>
        /// Cap on the most-recent list kept per project by AddRecentEntityDefinition.
        /// </summary>
        public static int MaxRecentEntityDefinitions = 6;

        #endregion

        #region Constructor

        /// <summary>
        /// Replaces Instance with a new manager over the given store on each call.
        /// </summary>
        public static void Create(ISettingsStore store)
        {
            Instance = new SettingsManager(store);
        }

        /// <summary>
        /// Fills the base class's Defaults and passes the same pairs on to the store, then builds
        /// the antenna objects from the values already stored.
        /// </summary>
        public SettingsManager(ISettingsStore store) : base(store)
        {
            Defaults.Add("ServerPath", DefaultServerPath);
            Defaults.Add("ServerScheme", "https");
            Defaults.Add("ServerPort", "443");
            Defaults.Add("LoadLastUser", false);
            Defaults.Add("ConnectOnWifiOnly", false);
            Defaults.Add("TrialModeEnabled", true);
            Defaults.Add("TutorialShown", false);
            Defaults.Add("DigitizeHintShown", false);
            Defaults.Add("KeepMyLocationInView", true);
            // The enum's zero value is the default unit system.
            Defaults.Add("UnitSystem", default(UnitSystem));
            Defaults.Add("BaseMapProvider", BaseMapProvider.Google);
            Defaults.Add("GoogleMapType", GoogleMapType.StreetMap);
            Defaults.Add("FeatureListSortOrder", FeatureSortOrder.CreationTime);
            Defaults.Add("GnssReceiverPort", InternalReceiverName);
            Defaults.Add("AntennaHeight", 0.0);
            Defaults.Add("GNSSDebugLevel", "None");
            Defaults.Add("AutoGenerateForms", false);
            // Stored as the enum's ToString text, which the FeatureStatusFilter getter parses
            // back.
            Defaults.Add("FeatureStatusFilter", (FeatureStatus.NotUpdated | FeatureStatus.Updated | FeatureStatus.Collected).ToString());

            Defaults.Add("PositionSource", InternalReceiverName);
            Defaults.Add("PositionSourceType", PositionSourceType.Internal);

            // Keys and values are copied from the same collection into separate arrays, so the
            // value at each index matches the key at that index when the store receives them.
            var keys = new string[Defaults.Keys.Count];
            Defaults.Keys.CopyTo(keys, 0);
            var values = new object[Defaults.Values.Count];
            Defaults.Values.CopyTo(values, 0);
            store.SetDefaults(keys, values);

            // Runs on every construction, so a false value saved in an earlier session is replaced
            // with true.
            KeepMyLocationInView = true;

            // Set on the shared base type before the store below is created.
            Brimeto.MGISSDK.Utilities.AntennaStore.CacheConfigurationData = true;
            _antennaStore = new TerraFlexAntennaStore();
            _antennaSettings = new AntennaSettings(_antennaStore);
            _antennaSettings.IgnoreAntennaConnectionState = true;
            // The antenna object is seeded from the stored codes and height before the change
            // handler is attached, so seeding does not cause a write back into these settings.
            _antennaSettings.AntennaType = AntennaTypeCode;
            _antennaSettings.MeasurementMethod = MeasurementMethodCode;
            _antennaSettings.AntennaHeight = AntennaHeight;
            _antennaSettings.AntennaSettingsChanged += antennaSettings_AntennaSettingsChanged;
        }
        #endregion

        #region Login/Loading Stuff

        public string Locale
        {
            get { return GetStringValue("Locale"); }
            set { SetStringValue("Locale", value); }
        }

        public bool NewProjects
        {
            get { return GetBoolValue("NewProjects"); }
            set { SetBoolValue("NewProjects", value); }
        }

        public bool NewJobs
        {
            get { return GetBoolValue("NewJobs"); }
            set { SetBoolValue("NewJobs", value); }
        }

        public bool LoadLastUser
        {
            get { return GetBoolValue("LoadLastUser"); }
            set { SetBoolValue("LoadLastUser", value); }
        }

        public string ServerPath
        {
            get { return GetStringValue("ServerPath"); }
            set { SetStringValue("ServerPath", value); }
        }

        /// <summary>
        /// The scheme and port the server is reached on, https and 443 unless set.
        /// </summary>
        public string ServerScheme
        {
            get { return GetStringValue("ServerScheme"); }
            set { SetStringValue("ServerScheme", value); }
        }

        public string ServerPort
        {
            get { return GetStringValue("ServerPort"); }
            set { SetStringValue("ServerPort", value); }
        }

        public string LastEnteredOrganizationName
        {
            get { return GetStringValue("LastEnteredOrganizationName"); }
            set { SetStringValue("LastEnteredOrganizationName", value); }
        }

        public string LastEnteredUserName
        {
            get { return GetStringValue("LastEnteredUserName"); }
            set { SetStringValue("LastEnteredUserName", value); }
        }

        public string LastEnteredPasswordEncrypted
        {
            get { return GetStringValue("LastEnteredPasswordEncrypted"); }
            set { SetStringValue("LastEnteredPasswordEncrypted", value); }
        }

        /// <summary>
        /// Read-only: it yields an empty string when nothing is stored and otherwise passes the
        /// stored text to StringEncryptor.DecryptString; the stored value is written through
        /// LastEnteredPasswordEncrypted.
        /// </summary>
        public string LastEnteredPassword
        {
            get
            {
                if (string.IsNullOrEmpty(LastEnteredPasswordEncrypted))
                    return string.Empty;

                return StringEncryptor.DecryptString(LastEnteredPasswordEncrypted);
            }
        }

        public string LastIndentificationText
        {
            get { return GetStringValue("LastIndentificationText"); }
            set { SetStringValue("LastIndentificationText", value); }
        }

        public EditionType LastEditionType
        {
            get { return (EditionType)GetEnumValue("LastEditionType", typeof (EditionType)); }
            set { SetEnumValue("LastEditionType", value); }
        }

        public bool TutorialShown
        {
            get { return GetBoolValue("TutorialShown"); }
            set { SetBoolValue("TutorialShown", value); }
        }

        public bool DigitizeHintShown
        {
            get { return GetBoolValue("DigitizeHintShown"); }
            set { SetBoolValue("DigitizeHintShown", value); }
        }

        /// <summary>
        /// Null is stored as an empty string and read back as null; non-empty text that is not a
        /// valid GUID makes the Guid constructor throw a FormatException.
        /// </summary>
        public Guid? MobileConfigurationID
        {
            get
            {
                string id = GetStringValue("MobileConfigurationID");
                if (!string.IsNullOrEmpty(id))
                    return new Guid(id);

                return null;
            }
            set { SetStringValue("MobileConfigurationID", value == null ? string.Empty : value.ToString()); }
        }

        public string GNSSDebugLevel
        {
            get { return GetStringValue("GNSSDebugLevel"); }
            set { SetStringValue("GNSSDebugLevel", value); }
        }

        public string AuthenticationToken
        {
            get { return GetStringValue("AuthenticationToken"); }
            set { SetStringValue("AuthenticationToken", value); }
        }

        public string SelectedProjectName
        {
            get { return GetStringValue("SelectedProjectName"); }
            set { SetStringValue("SelectedProjectName", value); }
        }

        public bool TrialModeEnabled
        {
            get { return GetBoolValue("TrialModeEnabled"); }
            set { SetBoolValue("TrialModeEnabled", value); }
        }

        #endregion

        #region Maps

        public GoogleMapType GoogleMapType
        {
            get { return (GoogleMapType)GetEnumValue("GoogleMapType", typeof(GoogleMapType)); }
            set { SetEnumValue("GoogleMapType", value); }
        }
        #endregion

        #region Connections

        public bool ConnectOnWifiOnly
        {
            get { return GetBoolValue("ConnectOnWifiOnly"); }
            set { SetBoolValue("ConnectOnWifiOnly", value); }
        }
        #endregion

        #region Receiver

        public string GnssReceiverPort
        {
            get { return GetStringValue("GnssReceiverPort"); }
            set { SetStringValue("GnssReceiverPort", value); }
        }

        public AntennaSettings AntennaSettings
        {
            get { return _antennaSettings; }
        }

        public TerraFlexAntennaStore AntennaStore
        {
            get { return _antennaStore; }
        }

        /// <summary>
        /// The setter writes and updates _antennaSettings only when the value differs, so if that
        /// update raises the settings' change event, the handler's write-back finds an equal value
        /// and stops.
        /// </summary>
        public double AntennaHeight
        {
            get { return GetDoubleValue("AntennaHeight"); }
            set
            {
                if (AntennaHeight != value)
                {
                    SetDoubleValue("AntennaHeight", value);
                    _antennaSettings.AntennaHeight = value;
                }
            }
        }

        /// <summary>
        /// Same guard as AntennaHeight: the stored code and _antennaSettings.AntennaType change
        /// together and only on a real change.
        /// </summary>
        public string AntennaTypeCode
        {
            get { return GetStringValue("AntennaTypeCode"); }
            set
            {
                if (AntennaTypeCode != value)
                {
                    SetStringValue("AntennaTypeCode", value);
                    _antennaSettings.AntennaType = value;
                }
            }
        }

        /// <summary>
        /// Measurement method code, kept in step with _antennaSettings in the same guarded way.
        /// </summary>
        public string MeasurementMethodCode
        {
            get { return GetStringValue("MeasurementMethodCode"); }
            set
            {
                if (MeasurementMethodCode != value)
                {
                    SetStringValue("MeasurementMethodCode", value);
                    _antennaSettings.MeasurementMethod = value;
                }    
            }
        }
        #endregion

        #region Units

        public UnitSystem UnitSystem
        {
            get { return (UnitSystem) GetEnumValue("UnitSystem", typeof (UnitSystem)); }
            set { SetEnumValue("UnitSystem", value); }
        }
        #endregion

        #region Maps
        public BaseMapProvider BaseMapProvider
        {
            get { return (BaseMapProvider)GetEnumValue("BaseMapProvider", typeof(BaseMapProvider)); }
            set { SetEnumValue("BaseMapProvider", value); }
        }
        #endregion

        #region Positioning
        public bool KeepMyLocationInView
        {
            get
            {
                return GetBoolValue("KeepMyLocationInView");
            }
            set
            {
                SetBoolValue("KeepMyLocationInView", value);
            }
        }
        #endregion

        #region Feature List

        public FeatureSortOrder FeatureListSortOrder
        {
            get { return (FeatureSortOrder)GetEnumValue("FeatureListSortOrder", typeof(FeatureSortOrder)); }
            set { SetEnumValue("FeatureListSortOrder", value); }
        }

        #endregion

        #region Debug

        public bool DebugOptionsEnabled
        {
            get { return GetBoolValue("DebugOptionsEnabled"); }
            set { SetBoolValue("DebugOptionsEnabled", value); }
        }

        /// <summary>
        /// Stored as text rather than through the enum helpers, so that the default set in the
        /// constructor can be a combination of values.
        /// </summary>
        public FeatureStatus FeatureStatusFilter
        {
            get
            {
                string featureStatusFilter = GetStringValue("FeatureStatusFilter");
                try
                {
                    // Parsing ignores case; empty or unrecognized text throws and lands in the
                    // catch.
                    return (FeatureStatus) Enum.Parse(typeof(FeatureStatus), featureStatusFilter, true);
                }
                catch
                {
                    // Fallback whenever the stored text cannot be parsed.
                    return FeatureStatus.Synchronized;
                }
            }
            set { SetStringValue("FeatureStatusFilter", value.ToString()); }
        }

        #endregion

        #region Remembering previous items

        /// <summary>
        /// Each get deserializes a new list, so editing the result changes nothing stored until the
        /// list is assigned back, as ClearProjectFilterList does; an empty stored string gives an
        /// empty list.
        /// </summary>
        public List<ProjectFilter> ProjectFilterList
        {
            get
            {
                string xml = GetStringValue("ProjectFilterList");
                if (xml == "")
                    return new List<ProjectFilter>();

                var xmlSerializer = new XmlSerializer(typeof(List<ProjectFilter>));
                using (StringReader reader = new StringReader(xml))
                {
                    return (List<ProjectFilter>)xmlSerializer.Deserialize(reader);
                }
            }

            set
            {
                var xmlSerializer = new XmlSerializer(typeof(List<ProjectFilter>));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("ProjectFilterList", builder.ToString());
                }
            }
        }

        /// <summary>
        /// Load, filter and save: every entry with this project id is removed, duplicates included,
        /// and the whole list is written back.
        /// </summary>
        public void ClearProjectFilterList(Guid projectId)
        {
            var list = ProjectFilterList;
            list.RemoveAll(projectFilter => projectFilter.ProjectId == projectId);
            ProjectFilterList = list;
        }

        /// <summary>
        /// Per-project most-recent lists stored as one XML string; like ProjectFilterList, each
        /// read returns a new copy.
        /// </summary>
        public List<RecentEntityDefinitions> RecentEntityDefinitionList
        {
            get
            {
                string xml = GetStringValue("RecentEntityDefinitionList");
                if (xml == "")
                    return new List<RecentEntityDefinitions>();

                var xmlSerializer = new XmlSerializer(typeof(List<RecentEntityDefinitions>));
                using (StringReader reader = new StringReader(xml))
                {
                    return (List<RecentEntityDefinitions>) xmlSerializer.Deserialize(reader);
                }
            }

            set
            {
                var xmlSerializer = new XmlSerializer(typeof(List<RecentEntityDefinitions>));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("RecentEntityDefinitionList", builder.ToString());
                }
            }
        }

        /// <summary>
        /// Moves the id to the front of its project's list, creating that project's entry if
        /// needed, and trims to MaxRecentEntityDefinitions. For example, [A,B,C,D,E,F] plus D
        /// becomes [D,A,B,C,E,F]; [A..F] plus G becomes seven items, and RemoveRange(6, 1) drops F.
        /// </summary>
        public void AddRecentEntityDefinition(Guid projectId, Guid entityDefinitionId)
        {
            var list = RecentEntityDefinitionList;
            var recentEntityDefinitions = list.Find(
                x => x.ProjectId == projectId);
            if (recentEntityDefinitions == null)
            {
                recentEntityDefinitions = new RecentEntityDefinitions() { ProjectId = projectId };
                list.Add(recentEntityDefinitions);
            }

            var entityDefinitions = recentEntityDefinitions.RecentEntityDefinitionIds;
            // Removing first keeps each id at most once; Remove does nothing if the id is absent.
            entityDefinitions.Remove(entityDefinitionId);
            entityDefinitions.Insert(0, entityDefinitionId);

            var count = entityDefinitions.Count;
            if (count > MaxRecentEntityDefinitions)
            {
                entityDefinitions.RemoveRange(MaxRecentEntityDefinitions, count - MaxRecentEntityDefinitions);
            }

            // Assigning back serializes and stores the changed list; without it the change would
            // stay in the local copy.
            RecentEntityDefinitionList = list;
        }

        /// <summary>
        /// Returns the list from a freshly deserialized copy, so changes to it are not saved; a
        /// project with no entry gets an empty list.
        /// </summary>
        public List<Guid> GetRecentEntityDefinitions(Guid projectId)
        {
            var list = RecentEntityDefinitionList;
            var recentEntityDefinitions = list.Find(
                x => x.ProjectId == projectId);
            if (recentEntityDefinitions != null)
            {
                return recentEntityDefinitions.RecentEntityDefinitionIds;
            }
            else
                return new List<Guid>();
        }

        /// <summary>
        /// Drops every most-recent entry for the project and saves the rest.
        /// </summary>
        public void ClearRecentEntityDefinitionList(Guid projectId)
        {
            var list = RecentEntityDefinitionList;
            list.RemoveAll(recentEntityDefinitions => recentEntityDefinitions.ProjectId == projectId);
            RecentEntityDefinitionList = list;
        }

        /// <summary>
        /// Project-to-job map loaded by GetLastOpenJobs on first use by the three methods below;
        /// the flag becomes true once a stored dictionary has been deserialized.
        /// </summary>
        private SerializableDictionary<Guid, Guid> _lastOpenJobs;
        private bool _lastOpenJobsCached = false;

        /// <summary>
        /// Guid.Empty means no job is recorded for the project.
        /// </summary>
        public Guid GetLastOpenJob(Guid projectId)
        {
            if (!_lastOpenJobsCached)
            {
                GetLastOpenJobs();
            }

            if (_lastOpenJobs.ContainsKey(projectId))
            {
                Guid jobId;
                _lastOpenJobs.TryGetValue(projectId, out jobId);
                return jobId;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Adds or overwrites the project's entry, then serializes the whole dictionary to the
        /// store.
        /// </summary>
        public void SetLastOpenJob(Guid projectId, Guid jobId)
        {
            if (!_lastOpenJobsCached)
            {
                GetLastOpenJobs();
            }

            _lastOpenJobs[projectId] = jobId;
            SetLastOpenJobs();
        }

        /// <summary>
        /// Writes to the store only when an entry was actually removed.
        /// </summary>
        public void ClearLastOpenJob(Guid projectId)
        {
            if (!_lastOpenJobsCached)
            {
                GetLastOpenJobs();
            }

            if (_lastOpenJobs.Remove(projectId))
            {
                SetLastOpenJobs();
            }
        }

        /// <summary>
        /// Clears the three per-project records, each of which loads and rewrites its own key.
        /// </summary>
        public void ClearSettingsForProject(Guid projectId)
        {
            ClearLastOpenJob(projectId);
            ClearProjectFilterList(projectId);
            ClearRecentEntityDefinitionList(projectId);
        }

        /// <summary>
        /// Needs _lastOpenJobs loaded first; each public caller makes sure of this before calling.
        /// </summary>
        private void SetLastOpenJobs()
        {
            var xmlSerializer = new XmlSerializer(typeof(SerializableDictionary<Guid, Guid>));
            var builder = new StringBuilder();
            using (var writer = new StringWriter(builder))
            {
                xmlSerializer.Serialize(writer, _lastOpenJobs);
                SetStringValue("OpenJobsDictionary", builder.ToString());
            }
        }

        /// <summary>
        /// An empty stored string yields a new empty dictionary; otherwise the XML is deserialized
        /// into the field.
        /// </summary>
        private void GetLastOpenJobs()
        {
            string xml = GetStringValue("OpenJobsDictionary");
            if (xml == "")
            {
                _lastOpenJobs = new SerializableDictionary<Guid, Guid>();
                return;
            }

            var xmlSerializer = new XmlSerializer(typeof(SerializableDictionary<Guid, Guid>));
            using (StringReader reader = new StringReader(xml))
            {
                _lastOpenJobs = (SerializableDictionary<Guid, Guid>) xmlSerializer.Deserialize(reader);
            }

            _lastOpenJobsCached = true;
        }

        /// <summary>
        /// Key is the project GUID's text followed by "NewJobs", so each project has its own flag;
        /// no default is registered for these keys in the constructor.
        /// </summary>
        public bool GetNewJobs(Guid projectID)
        {
            return GetBoolValue(projectID + "NewJobs");
        }

        #endregion

        #region Position Source Properties

        /// <summary>
        /// Name-to-name device map kept as XML under the "RecentDevices" key, with an empty stored
        /// string read as an empty dictionary.
        /// </summary>
        private SerializableDictionary<string, string> RecentDevices
        {
            get
            {
                string xml = GetStringValue("RecentDevices");
                if (xml == "")
                    return new SerializableDictionary<string, string>();

                var xmlSerializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));
                SerializableDictionary<string, string> dictionary;
                using (var reader = new StringReader(xml))
                {
                    dictionary = (SerializableDictionary<string, string>)xmlSerializer.Deserialize(reader);
                }
                return dictionary;
            }

            set
            {
                var xmlSerializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("RecentDevices", builder.ToString());
                }
            }
        }

        /// <summary>
        /// Backed by the "PositionSource" key, whose name differs from the property name.
        /// </summary>
        public string PositionSourceName
        {
            get { return GetStringValue("PositionSource"); }
            set { SetStringValue("PositionSource", value); }
        }

        public PositionSourceType PositionSourceType
        {
            get { return (PositionSourceType)GetEnumValue("PositionSourceType", typeof(PositionSourceType)); }
            set { SetEnumValue("PositionSourceType", value); }
        }

        /// <summary>
        /// Null is stored as an empty string and read back as null. The reader and the writer both
        /// name the root element "deviceinfo", so stored XML must use that root to deserialize.
        /// </summary>
        public DeviceInfo PositionSourceDeviceInfo
        {
            get
            {
                string xml = GetStringValue("PositionSourceDeviceInfo");
                if (xml == "")
                    return null;

                var xmlSerializer = new XmlSerializer(typeof(DeviceInfo), new XmlRootAttribute("deviceinfo"));
                using (var reader = new StringReader(xml))
                {
                    return (DeviceInfo)xmlSerializer.Deserialize(reader);
                }
            }

            set
            {
                if (value == null)
                {
                    SetStringValue("PositionSourceDeviceInfo", "");
                    return;
                }

                var xmlSerializer = new XmlSerializer(typeof(DeviceInfo), new XmlRootAttribute("deviceinfo"));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("PositionSourceDeviceInfo", builder.ToString());
                }
            }
        }

        /// <summary>
        /// Uses "device_list" as the root element on both read and write; an empty stored string
        /// gives an empty list.
        /// </summary>
        public List<DeviceInfo> RecentDevicesList
        {
            get
            {
                string xml = GetStringValue("RecentDevicesList");
                if (xml == "")
                    return new List<DeviceInfo>();

                var xmlSerializer = new XmlSerializer(typeof(List<DeviceInfo>), new XmlRootAttribute("device_list"));
                List<DeviceInfo> deviceList;
                using (var reader = new StringReader(xml))
                {
                    deviceList = (List<DeviceInfo>)xmlSerializer.Deserialize(reader);
                }
                return deviceList;
            }

            set
            {
                var xmlSerializer = new XmlSerializer(typeof(List<DeviceInfo>), new XmlRootAttribute("device_list"));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("RecentDevicesList", builder.ToString());
                }
            }
        }

        /// <summary>
        /// An empty stored string gives a new filter whose id list is empty.
        /// </summary>
        public MapCacheFilter MapCacheFilter
        {
            get
            {
                string xml = GetStringValue("MapCacheFilter");
                if (xml == "")
                    return new MapCacheFilter();

                var xmlSerializer = new XmlSerializer(typeof(MapCacheFilter));
                using (var reader = new StringReader(xml))
                {
                    return (MapCacheFilter)xmlSerializer.Deserialize(reader);
                }
            }

            set
            {
                var xmlSerializer = new XmlSerializer(typeof(MapCacheFilter));
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    xmlSerializer.Serialize(writer, value);
                    SetStringValue("MapCacheFilter", builder.ToString());
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps the receiver identification to an INI key and lists that receiver's antennas. If
        /// there are none, nothing changes. Otherwise the current type is kept when it is
        /// non-empty, not "E" and present in the list; in any other case the first antenna is
        /// chosen and the measurement method is reset.
        /// </summary>
        public void ConfigureDefaultAntennaSettings(string receiverIdentification)
        {
            var receiverIniKey = _antennaStore.GetReceiverAntennaIniKey(receiverIdentification);
            var antennaList = _antennaStore.GetAntennaDefinitionsForReceiver(receiverIniKey).ToList();
            if (antennaList.Count > 0)
            {
                var configuredAntennaType = _antennaSettings.AntennaType;
                if (string.IsNullOrEmpty(configuredAntennaType) ||
                    configuredAntennaType == "E" ||   
                    !antennaList.Exists(x => x.CharCode == configuredAntennaType))
                {
                    // the "E" is there because that is the code when there isnt an internal Axis
                    // and therefore this recommended value from the ini isnt compatible for this receiver
                    AntennaTypeCode = antennaList[0].CharCode;
                    // Reset together with the antenna type, since a method chosen for the old
                    // antenna may not fit the new one.
                    MeasurementMethodCode = "0";
                }
            }
        }

        /// <summary>
        /// Copies changes made on the settings object back into stored values; because the setters
        /// skip equal values, unchanged fields cause no writes.
        /// </summary>
        private void antennaSettings_AntennaSettingsChanged(object sender, EventArgs e)
        {
            AntennaTypeCode = _antennaSettings.AntennaType;
            MeasurementMethodCode = _antennaSettings.MeasurementMethod;
        }
    }

    #region Remembering previous items

    /// <summary>
    /// One project's most-recent ids, serialized with the project id as an attribute and the ids as
    /// an array element.
    /// </summary>
    public class RecentEntityDefinitions
    {
        [XmlAttribute]
        public Guid ProjectId { get; set; }

        [XmlArray]
        public List<Guid> RecentEntityDefinitionIds { get; set; }

        /// <summary>
        /// The list is created here so new and deserialized instances both start with a list, which
        /// AddRecentEntityDefinition relies on before it inserts.
        /// </summary>
        public RecentEntityDefinitions()
        {
            RecentEntityDefinitionIds = new List<Guid>();
        }
    }

    /// <summary>
    /// Ids of the features hidden in one project, keyed by the project id as an attribute.
    /// </summary>
    public class ProjectFilter
    {
        [XmlAttribute]
        public Guid ProjectId { get; set; }

        [XmlArray]
        public List<Guid> HiddenFeatureIds { get; set; }

        public ProjectFilter()
        {
            HiddenFeatureIds = new List<Guid>();
        }
    }

    /// <summary>
    /// Ids of the map caches chosen as visible, stored as strings.
    /// </summary>
    public class MapCacheFilter
    {
        [XmlArray]
        public List<string> VisibleMapCacheIds { get; set; }

        public MapCacheFilter()
        {
            VisibleMapCacheIds = new List<string>();
        }
    }

    #endregion

    #region store

    /// <summary>
    /// Antenna store whose INI data comes from resources embedded in this assembly instead of from
    /// files.
    /// </summary>
    public class TerraFlexAntennaStore : AntennaStore
    {
        public TerraFlexAntennaStore() : base()
        {
        }
        /// <summary>
        /// Chooses a localized antenna INI by the two-letter UI language; for example a de-CH
        /// culture gives "de" and a name ending in "Antenna.ini.German.utf8", while a language
        /// without a case uses the base name.
        /// </summary>
        public override StreamReader GetAntennaIniStreamReader()
        {
            // NOTE: Using .NET method of determining culture supported INI files.

            string languageSuffix = "";
            var uiLanguage = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            switch (uiLanguage)
            {
                case "fr":
                    languageSuffix = ".French.utf8";
                    break;
                case "es":
                    languageSuffix = ".Spanish.utf8";
                    break;
                case "de":
                    languageSuffix = ".German.utf8";
                    break;
            }

            // Only the localized files get UTF-8; the base file is read with Encoding.Default.
            var encoding = languageSuffix.Contains(".utf8") ? Encoding.UTF8 : Encoding.Default;
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "Brimeto.OBVANEX.FieldApp.Common.INI.Antenna.ini" + languageSuffix;

            return new StreamReader(assembly.GetManifestResourceStream(resourceName), encoding);
        }

        /// <summary>
        /// A single receiver-antenna INI is used, with no language variants, read with
        /// Encoding.Default.
        /// </summary>
        public override StreamReader GetReceiverAntennaIniStreamReader()
        {
            var assembly = Assembly.GetExecutingAssembly();
            const string resourceName = "Brimeto.OBVANEX.FieldApp.Common.INI.TerraFlexReceiverAntenna.ini";

            return new StreamReader(assembly.GetManifestResourceStream(resourceName), Encoding.Default);
        }

        /// <summary>
        /// An empty identification gives an empty key. An identification that begins with one of
        /// four fixed prefixes is reduced to that prefix, so model variants share one INI section;
        /// anything else is returned unchanged as its own key.
        /// </summary>
        public string GetReceiverAntennaIniKey(string receiverIdentification)
        {
            if (string.IsNullOrEmpty(receiverIdentification))
                return "";

            // IndexOf returning 0 means the text starts with the prefix; string IndexOf(string)
            // compares using the current culture.
            if (receiverIdentification.IndexOf("Juno") == 0)
                return "Juno";
            if (receiverIdentification.IndexOf("Nomad") == 0)
                return "Nomad";
            if (receiverIdentification.IndexOf("GeoXH 6000") == 0)
                return "GeoXH 6000";
            if (receiverIdentification.IndexOf("Geo 7X") == 0)
                return "Geo 7X";
            return receiverIdentification; // default
        }
    }

    #endregion
}
