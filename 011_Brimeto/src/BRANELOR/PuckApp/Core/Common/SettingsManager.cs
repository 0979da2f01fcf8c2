/*
 * Presents typed application settings on top of a keyed store held by SettingsManagerBase. Each
 * property reads or writes one string key through the base Get/Set helpers. Composite values are
 * flattened to strings first: an NTRIP source table entry goes through its own
 * FromString/ToString; RTX subscriptions become '!'-separated records in one string array, keyed
 * by RTXType; the device cache becomes "key=value" entries. A second, single RTX subscription is
 * kept apart, spread across five separate keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Brimeto.BRANELOR.GalneNix.Oyster.Core;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.NetworkUtilities;
using Brimeto.BRANELOR.GalneNix.CoralReef.SettingsManager;
using static Brimeto.BRANELOR.GalneNix.Oyster.Core.GNSSConstants.OmniSTAR;

namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
	public class SettingsManager : SettingsManagerBase
	{
		public enum UnitSystemType { Metric, US }
		public enum CorrectionType { None, SBAS, Internet, RTXInternet, RTXSatellite }
		public enum InternetSourceType { None, Direct, NTRIP }

		public enum CorrectionSourceInUse
		{
			None,
			RTX,
			NTRIP,
			Direct,
			SBAS
		}

		/// <summary>
		/// Records defaults for a few keys only, then hands the whole Defaults dictionary to the
		/// store; the other keys get whatever the base helpers return when a key has no value.
		/// </summary>
		public SettingsManager(ISettingsStore store) : base(store)
		{
			this.Defaults.Add("CultureCode", "en-US");

			this.Defaults.Add("PrimaryCorrectionType", CorrectionType.None);
			this.Defaults.Add("SecondaryCorrectionType", CorrectionType.None);
			this.Defaults.Add("PrimaryInternetSourceType", InternetSourceType.NTRIP);

			this.Defaults.Add("UnitSystem", UnitSystemType.Metric);

			// Runs after every Add, so the store receives the complete set of defaults.
			store.SetDefaults(this.Defaults);
		}

		#region General Settings
		public string CultureCode
		{
			get { return base.GetStringValue("CultureCode"); }
			set { base.SetStringValue("CultureCode", value); }
		}

        public bool Notify
        {
            get { return base.GetBoolValue("Notify"); }
            set { base.SetBoolValue("Notify", value); }
        }

        public bool StayConnected
        {
            get { return base.GetBoolValue("StayConnected"); }
            set { base.SetBoolValue("StayConnected", value); }
        }

        public string LastConnectedPuck
        {
            get { return base.GetStringValue("LastConnectedPuck"); }
            set { base.SetStringValue("LastConnectedPuck", value); }
        }

        public string LastConnectedPuckModel
        {
            get { return base.GetStringValue("LastConnectedPuckModel"); }
            set { base.SetStringValue("LastConnectedPuckModel", value); }
        }

        public UnitSystemType UnitSystem
		{
			// GetEnumValue returns an object that must be cast back to the enum type passed in.
			get { return (UnitSystemType)base.GetEnumValue("UnitSystem", typeof(UnitSystemType)); }
			set { base.SetEnumValue("UnitSystem", value); }
		}
		#endregion

		#region Correction Settings
		/// <summary>
		/// Represents the primary correction source type.
		/// </summary>
		public CorrectionType PrimaryCorrectionType
		{
			get { return (CorrectionType)base.GetEnumValue("PrimaryCorrectionType", typeof(CorrectionType)); }
			set { base.SetEnumValue("PrimaryCorrectionType", value); }
		}

		/// <summary>
		/// Represents the secondary correction source type.
		/// </summary>
		public CorrectionType SecondaryCorrectionType
		{
			get { return (CorrectionType)base.GetEnumValue("SecondaryCorrectionType", typeof(CorrectionType)); }
			set { base.SetEnumValue("SecondaryCorrectionType", value); }
		}

		public string PrimaryCorrectionSourcePort
		{
			get { return GetStringValue("PrimaryCorrectionSourcePort"); }
			set { SetStringValue("PrimaryCorrectionSourcePort", value); }
		}

		public string PrimaryCorrectionSourceUrl
		{
			get { return GetStringValue("PrimaryCorrectionSourceUrl"); }
			set { SetStringValue("PrimaryCorrectionSourceUrl", value); }
		}

		public NTRIPSourceTableEntry SelectedServerTable
		{
			// The stored text is rebuilt into an entry on every read, so each read returns a new
			// object.
			get { return NTRIPSourceTableEntry.FromString(GetStringValue("SelectedServerTable")); }
			set
			{
				// Null is stored as-is, bypassing ToString, which would otherwise be handed a null
				// entry.
				if (value == null)
					SetStringValue("SelectedServerTable", null);
				else
					SetStringValue("SelectedServerTable", NTRIPSourceTableEntry.ToString(value));
			}
		}

		public string PrimaryCorrectionSourcePassword
		{
			get { return GetStringValue("PrimaryCorrectionSourcePassword"); }
			set { SetStringValue("PrimaryCorrectionSourcePassword", value); }
		}

		public string PrimaryCorrectionSourceUsername
		{
			get { return GetStringValue("PrimaryCorrectionSourceUsername"); }
			set { SetStringValue("PrimaryCorrectionSourceUsername", value); }
		}

		public InternetSourceType PrimaryInternetSourceType
		{
			get { return (InternetSourceType)GetEnumValue("PrimaryInternetSourceType", typeof(InternetSourceType)); }
			set { SetEnumValue("PrimaryInternetSourceType", value); }
		}
		#endregion

		#region RTX Subscription Settings

		public DateTime? LastRTXSubscriptionNotificationTime
		{
			get { return GetDateTimeValue("LastRTXSubscriptionNotificationTime"); }
			set { SetDateTimeValue("LastRTXSubscriptionNotificationTime", value); }
		}

		/// <summary>
		/// An immutable value, apart from LastNotifiedUserOfExpiry, which stays settable so the
		/// notification time can be updated before the subscription is saved again.
		/// </summary>
		public class RTXSubscription
		{
			/// <summary>
			/// Both shorter constructors delegate here with no last-notified time; the first one
			/// also fixes the type to OmniSTAR_12.
			/// </summary>
			public RTXSubscription(string identifier, DateTime start, DateTime end) :
				this(identifier, start, end, RTXType.OmniSTAR_12, null)
			{
			}

			public RTXSubscription(string identifier, DateTime start, DateTime end, RTXType type) :
				this(identifier, start, end, type, null)
			{
			}

			public RTXSubscription(string identifier, DateTime start, DateTime end, RTXType type, DateTime? lastNotified)
			{
				if (identifier == null)
					throw new ArgumentNullException("identifier");

				ReceiverIdentifier = identifier;
				Start = start;
				End = end;
				SubscriptionType = type;
				LastNotifiedUserOfExpiry = lastNotified;
			}

			public string ReceiverIdentifier { get; private set; }
			public DateTime Start { get; private set; }
			public DateTime End { get; private set; }
			public RTXType SubscriptionType { get; private set; }
			public DateTime? LastNotifiedUserOfExpiry { get; set; }

			/// <summary>
			/// Writes five '!'-separated fields: identifier, start, end, the type as an integer,
			/// and last-notified. The time of day is dropped from all three dates. A null
			/// last-notified formats as empty, so the record ends in "!" and still has five fields.
			/// </summary>
			public string ToSerializedString()
			{
				return string.Format(CultureInfo.InvariantCulture,
					"{0}!{1:yyyy-MM-dd}!{2:yyyy-MM-dd}!{3}!{4:yyyy-MM-dd}", ReceiverIdentifier, Start, End, (int)SubscriptionType, LastNotifiedUserOfExpiry);
			}

			/// <summary>
			/// Two instances are equal only when all five properties match, with the identifier
			/// compared ordinally.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (null == obj)
					return false;

				if (object.ReferenceEquals(obj, this))
					return true;

				if (obj.GetType() != GetType())
					return false;

				var other = (RTXSubscription)obj;
				if (!ReceiverIdentifier.Equals(other.ReceiverIdentifier, StringComparison.Ordinal))
					return false;

				if (!Start.Equals(other.Start))
					return false;

				if (!End.Equals(other.End))
					return false;

				if (!SubscriptionType.Equals(other.SubscriptionType))
					return false;

				if (!LastNotifiedUserOfExpiry.Equals(other.LastNotifiedUserOfExpiry))
					return false;

				return true;
			}

			/// <summary>
			/// Hashing the identifier alone stays consistent with Equals, because equal instances
			/// always share an identifier.
			/// </summary>
			public override int GetHashCode()
			{
				return ReceiverIdentifier.GetHashCode();
			}

			public static bool operator ==(RTXSubscription left, RTXSubscription right)
			{
				// A null left side is handled here, so Equals is never called on null; two nulls
				// compare equal.
				return object.ReferenceEquals(left, null) ? object.ReferenceEquals(right, null) : left.Equals(right);
			}

			public static bool operator !=(RTXSubscription left, RTXSubscription right)
			{
				return !(left == right);
			}
		}

		/// <summary>
		/// Each read parses every stored record into a fresh dictionary. It returns null, not an
		/// empty dictionary, when nothing is stored.
		/// </summary>
		private Dictionary<RTXType, RTXSubscription> KnownSubscriptions
		{
			get
			{
				List<string> knownSubscription = GetStringArray("AllRTXSubscriptions");
				Dictionary<RTXType, RTXSubscription> dictionary = new Dictionary<RTXType, RTXSubscription>();

				if (!knownSubscription.Any())
					return null;

				foreach (string sub in knownSubscription)
				{
					List<string> fields = sub.Split('!').ToList();
					string identifier = fields[0];
					// Dates are read as UTC midnight, matching the date-only form written by
					// ToSerializedString.
					DateTime start = DateTime.ParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
					DateTime end = DateTime.ParseExact(fields[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
					RTXType type = (RTXType)int.Parse(fields[3]);

					DateTime? lastNotified = null;
					// Records written by ToSerializedString always have five fields. An empty
					// fifth field means "never notified" and leaves lastNotified null.
					if (fields.Count == 5)
					{
						string dateString = fields[4];
						if (!string.IsNullOrEmpty(dateString))
							lastNotified = DateTime.ParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
					}

					// A second record with the same type makes Add throw, which fails the whole
					// read.
					dictionary.Add(type, new RTXSubscription(identifier, start, end, type, lastNotified));
				}
				return dictionary;
			}
			set
			{
				List<string> knownSubscription = new List<string>();
				foreach (RTXSubscription sub in value.Values)
				{
					knownSubscription.Add(sub.ToSerializedString());
				}
				SetStringArray("AllRTXSubscriptions", knownSubscription);
			}
		}

		/// <summary>
		/// Each use of KnownSubscriptions re-reads and re-parses the store, so this lookup parses
		/// it up to three times.
		/// </summary>
		public RTXSubscription Get(RTXType type)
		{
			if (KnownSubscriptions == null || !KnownSubscriptions.ContainsKey(type))
				return null;

			return KnownSubscriptions[type];
		}

		/// <summary>
		/// Does nothing when the type key disagrees with the subscription's own type, which keeps
		/// each dictionary key equal to its value's SubscriptionType.
		/// </summary>
		public void Set(RTXType type, RTXSubscription subscription)
		{
			if (type != subscription.SubscriptionType)
				return;

			RTXSubscription preexisting = Get(type);

			// A null result means nothing is stored yet, so the first subscription starts a new
			// dictionary.
			Dictionary<RTXType, RTXSubscription> dictionary = KnownSubscriptions ?? new Dictionary<RTXType, RTXSubscription>();

			// Removing any earlier entry first lets Add replace it instead of throwing on the
			// duplicate key.
			if (preexisting != null)
				dictionary.Remove(preexisting.SubscriptionType);

			dictionary.Add(subscription.SubscriptionType, subscription);
			// The whole dictionary is serialized and written back, replacing every stored record.
			KnownSubscriptions = dictionary;
		}

		/// <summary>
		/// Independent of the AllRTXSubscriptions array: this single subscription lives in five
		/// keys of its own.
		/// </summary>
		public RTXSubscription KnownSubscription
		{
			get
			{
				string id = GetStringValue("RTXSubscriptionIdentifier");
				DateTime? start = GetDateTimeValue("RTXSubscriptionStart");
				DateTime? end = GetDateTimeValue("RTXSubscriptionEnd");
				object type = GetEnumValue("RTXSubscriptionType", typeof(RTXType));
				DateTime? lastNotified = GetDateTimeValue("RTXSubscriptionLastNotifiedUserOfExpiry");

				// Returns a subscription only when the identifier is non-empty and both dates are
				// present. A missing last-notified time becomes the earliest DateTime value,
				// marked UTC, instead of null.
				if (!string.IsNullOrEmpty(id) && start.HasValue && end.HasValue)
					return new RTXSubscription(id, start.Value, end.Value, (RTXType)type, lastNotified ?? new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc));

				return null;
			}
			set
			{
				// Clearing writes an empty identifier, and that alone makes the getter return null
				// afterwards.
				if (value == null)
				{
					SetStringValue("RTXSubscriptionIdentifier", string.Empty);
					SetDateTimeValue("RTXSubscriptionStart", null);
					SetDateTimeValue("RTXSubscriptionEnd", null);
					SetEnumValue("RTXSubscriptionType", default(RTXType));
					SetDateTimeValue("RTXSubscriptionLastNotifiedUserOfExpiry", null);
				}
				else
				{
					SetStringValue("RTXSubscriptionIdentifier", value.ReceiverIdentifier);
					SetDateTimeValue("RTXSubscriptionStart", value.Start);
					SetDateTimeValue("RTXSubscriptionEnd", value.End);
					SetEnumValue("RTXSubscriptionType", value.SubscriptionType);
					SetDateTimeValue("RTXSubscriptionLastNotifiedUserOfExpiry", value.LastNotifiedUserOfExpiry);
				}
			}
		}

		public SVFrequencyRTX.SVType SelectedRTXSatelliteSource
		{
			get { return (SVFrequencyRTX.SVType)GetEnumValue("SelectedRTXSatelliteSource", typeof(SVFrequencyRTX.SVType)); }
			set { SetEnumValue("SelectedRTXSatelliteSource", value); }
		}

		public string SelectedRTXSatelliteName
		{
			get { return GetStringValue("SelectedRTXSatelliteName"); }
			set { SetEnumValue("SelectedRTXSatelliteName", value); }
		}

		public uint SelectedRTXFrequency
		{
			// The value travels through int. In the default unchecked context, a value above
			// int.MaxValue is stored as a negative number and cast back to the same uint.
			get { return (uint)GetIntValue("SelectedRTXFrequency"); }
			set { SetIntValue("SelectedRTXFrequency", (int)value); }
		}

		public ushort SelectedRTXDataRate
		{
			// Every ushort fits in an int, so the value round-trips exactly.
			get { return (ushort)GetIntValue("SelectedRTXDataRate"); }
			set { SetIntValue("SelectedRTXDataRate", (int)value); }
		}
		#endregion

		/// <summary>
		/// Each stored entry is "key=value", split at the first '='. A key repeated in the array
		/// makes Add throw, and an entry with no '=' throws on components[1].
		/// </summary>
		public Dictionary<string, string> KnownDeviceCache
		{
			get
			{
				// A new dictionary is built on every read, so changes to the returned object are
				// not saved until it is assigned back.
				var cache = new Dictionary<string, string>();

				List<string> arrayCache = GetStringArray("KnownDeviceCache");

				foreach (var entry in arrayCache)
				{
					// Splitting into at most two parts keeps later '=' characters in the value;
					// for example, "a=b=c" gives key "a" and value "b=c".
					string[] components = entry.Split(new[] { '=' }, 2);
					cache.Add(components[0], components[1]);
				}

				return cache;
			}
			set
			{
				List<string> arrayCache = new List<string>();
				foreach (KeyValuePair<string, string> kvp in value)
				{
					// A key containing '=' does not survive a round trip. Key "x=y" with value "z"
					// is written as "x=y=z" and read back as key "x" with value "y=z".
					arrayCache.Add(string.Format(CultureInfo.InvariantCulture, "{0}={1}", kvp.Key, kvp.Value));
				}
				SetStringArray("KnownDeviceCache", arrayCache);
			}
		}

	}
}
