using System.Runtime.InteropServices;

namespace GNSSServerProxy {
	using Fake = GNSSServerProxy.ActiveGNSS;
	using Real = Interop.ActiveGNSS;

	/// <summary>
	/// Converts between this server's settings objects (Fake) and the receiver COM interop types
	/// (Real). Methods named To* build new COM objects for the caller. Methods named ToFake* copy a
	/// COM object into a plain object, then release the COM object they were given.
	/// </summary>
	static internal class GNSSObjectConverter {
		#region ConfigureReceiver()
		/// <summary>
		/// A null input gives a null result, so the COM side receives no object at all rather than
		/// one filled with defaults.
		/// </summary>
		public static Real.ReceiverSettings ToReceiverSettings(Fake.ReceiverSettings fakeSettings) {
			if (fakeSettings == null) return null;

			// The concrete COM class has to be created here; the interface type alone cannot be
			// instantiated. The caller owns the new object.
			var retval = new Real.ReceiverSettingsClass();
			retval.ConnectionName         = fakeSettings.ConnectionName;
			retval.MinimumElevationAngleMask = fakeSettings.MinimumElevationAngleMask;
			retval.MinimumSNRMask         = fakeSettings.MinimumSNRMask;
			return retval;
		}
		/// <summary>
		/// A null input gives an empty default object rather than null, so callers reading settings
		/// back never have to check for null. The argument is released before returning, so the
		/// caller must not use it afterwards.
		/// </summary>
		public static Fake.ReceiverSettings ToFakeReceiverSettings(Real.ReceiverSettings settings) {
			if (settings == null) return new Fake.ReceiverSettings();

			var retval = new Fake.ReceiverSettings();
			retval.ConnectionName         = settings.ConnectionName;
			retval.MinimumElevationAngleMask = settings.MinimumElevationAngleMask;
			retval.MinimumSNRMask         = settings.MinimumSNRMask;

			// FinalReleaseComObject drops every reference this wrapper holds, not just one. Any
			// other managed reference to the same wrapper becomes unusable once this line runs.
			Marshal.FinalReleaseComObject(settings);
			// This clears only the local parameter; the caller's variable still refers to the
			// released wrapper.
			settings                      = null;
			return retval;
		}

		#endregion

		#region ConfigureRealtime()
		/// <summary>
		/// Each optional source block is converted only when present. A null block leaves whatever
		/// the new COM object already holds for that property.
		/// </summary>
		public static Real.RealtimeSettings ToRealtimeSettings(Fake.RealtimeSettings fakeSettings) {
			if (fakeSettings == null) return null;

			var retval       = new Real.RealtimeSettingsClass();
			// The converted RTC object is used only as a source of values. Its fields are copied
			// into the instance already exposed by retval.RTCSettings rather than assigned in its
			// place.
			var rtcSettings  = ToRTCSettings(fakeSettings.RTCSettings);

			// The three fields are written through retval's own RTCSettings property, so that
			// sub-object keeps its identity inside retval.
			retval.RTCSettings.Source         = rtcSettings.Source;
			retval.RTCSettings.BackupSource   = rtcSettings.BackupSource;
			retval.RTCSettings.RTCAgeLimit = rtcSettings.RTCAgeLimit;
			                   
			
			if (fakeSettings.ExternalSettings        != null) retval.ExternalSettings       = ToExternalSettings(fakeSettings.ExternalSettings);
			if (fakeSettings.ReceiverPortSettings    != null) retval.ReceiverPortSettings   = ToReceiverPortSettings(fakeSettings.ReceiverPortSettings);
			if (fakeSettings.SerialPortSettings      != null) retval.SerialPortSettings     = ToSerialPortSettings(fakeSettings.SerialPortSettings);
			if (fakeSettings.DirectDialSettings      != null) retval.DirectDialSettings     = ToDirectDialSettings(fakeSettings.DirectDialSettings);
			if (fakeSettings.InternetSettings        != null) retval.InternetSettings       = ToInternetSettings(fakeSettings.InternetSettings);
			if (fakeSettings.OmniSTARSettings        != null) retval.OmniSTARSettings       = ToOmniSTARSettings(fakeSettings.OmniSTARSettings);
			if (fakeSettings.SBASSettings            != null) retval.SBASSettings           = ToSBASSettings(fakeSettings.SBASSettings);
			if (fakeSettings.RTKRadioSettings        != null) retval.RTKRadioSettings       = ToRTKRadioSettings(fakeSettings.RTKRadioSettings);
			if (fakeSettings.ITRFEpochSettings       != null) retval.ITRFEpochSettings      = ToITRFEpochSettings(fakeSettings.ITRFEpochSettings);			
			return retval;
		}
		/// <summary>
		/// A null input gives a default object. Each nested COM object is read and released by its
		/// own ToFake* converter before this method releases the parent object last.
		/// </summary>
		public static Fake.RealtimeSettings ToFakeRealtimeSettings(Real.RealtimeSettings settings) {
			if (settings == null) return new Fake.RealtimeSettings();

			var retval      = new Fake.RealtimeSettings();
			// ToFakeRTCSettings does not release its argument, unlike the other ToFake*
			// converters.
			var rtcSettings = ToFakeRTCSettings(settings.RTCSettings);

			// The values are copied into the RTCSettings instance the new object already holds,
			// rather than replacing that instance.
			retval.RTCSettings.Source       = rtcSettings.Source;
			retval.RTCSettings.BackupSource = rtcSettings.BackupSource;
			retval.RTCSettings.RTCAgeLimit  = rtcSettings.RTCAgeLimit;
			
			// Each getter here returns a COM wrapper that the matching ToFake* call releases once
			// it has copied the values.
			if (settings.ExternalSettings        != null) retval.ExternalSettings       = ToFakeExternalSettings(settings.ExternalSettings);
			if (settings.ReceiverPortSettings    != null) retval.ReceiverPortSettings   = ToFakeReceiverPortSettings(settings.ReceiverPortSettings);
			if (settings.SerialPortSettings      != null) retval.SerialPortSettings     = ToFakeSerialPortSettings(settings.SerialPortSettings);
			if (settings.DirectDialSettings      != null) retval.DirectDialSettings     = ToFakeDirectDialSettings(settings.DirectDialSettings);
			if (settings.InternetSettings        != null) retval.InternetSettings       = ToFakeInternetSettings(settings.InternetSettings);
			if (settings.OmniSTARSettings        != null) retval.OmniSTARSettings       = ToFakeOmniSTARSettings(settings.OmniSTARSettings);
			if (settings.SBASSettings            != null) retval.SBASSettings           = ToFakeSBASSettings(settings.SBASSettings);
			if (settings.RTKRadioSettings        != null) retval.RTKRadioSettings       = ToFakeRTKRadioSettings(settings.RTKRadioSettings);
			if (settings.ITRFEpochSettings       != null) retval.ITRFEpochSettings      = ToFakeITRFEpochSettings(settings.ITRFEpochSettings);
			
			// The parent is released only after all of its children have been read, because the
			// child getters above go through this wrapper.
			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}

		/// <summary>
		/// The three enum values are mapped one by one. Any value without a case falls back to the
		/// default set in that mapper.
		/// </summary>
		public static Real.RTCSettings ToRTCSettings(Fake.RTCSettings fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsClass();
			retval.Source         = ToRTCSourceType(fakeSettings.Source);
			retval.BackupSource   = ToRTCBackupSourceType(fakeSettings.BackupSource);
			retval.RTCAgeLimit = ToRTCAgeLimit(fakeSettings.RTCAgeLimit);
			                   
			
			return retval;
		}
		/// <summary>
		/// A null input gives an empty default object. This converter leaves the COM argument
		/// alive, so the caller keeps ownership of it.
		/// </summary>
		public static Fake.RTCSettings ToFakeRTCSettings(Real.RTCSettings settings) {
			if (settings == null) return new Fake.RTCSettings();

			var retval        = new Fake.RTCSettings();
			retval.Source       = ToFakeRTCSourceType(settings.Source);
			retval.BackupSource = ToFakeRTCBackupSourceType(settings.BackupSource);
			retval.RTCAgeLimit  = ToFakeRTCAgeLimit(settings.RTCAgeLimit);
			return retval;
		}

		/// <summary>
		/// StationID is copied unchanged, and SourceBase goes through the enum mapper.
		/// </summary>
		public static Real.RTCSettingsExternal ToExternalSettings(Fake.RTCSettingsExternal fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsExternalClass();
			retval.SourceBase     = ToRTCSourceBase(fakeSettings.SourceBase);
			retval.StationID      = fakeSettings.StationID;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying, so the caller must not touch it afterwards.
		/// </summary>
		public static Fake.RTCSettingsExternal ToFakeExternalSettings(Real.RTCSettingsExternal settings) {
			if (settings == null) return new Fake.RTCSettingsExternal();

			var retval = new Fake.RTCSettingsExternal();
			retval.SourceBase = ToFakeRTCSourceBase(settings.SourceBase);
			retval.StationID  = settings.StationID;
		
			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}

		/// <summary>
		/// BaudRate, DataBits and StopBits are copied as raw numbers with no range check. Parity,
		/// protocol and port go through enum mappers.
		/// </summary>
		public static Real.RTCSettingsReceiverPort ToReceiverPortSettings(Fake.RTCSettingsReceiverPort fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsReceiverPortClass();
			retval.BaudRate      = fakeSettings.BaudRate;
			retval.DataBits      = fakeSettings.DataBits;
			retval.StopBits      = fakeSettings.StopBits;
			retval.Parity        = ToParity(fakeSettings.Parity);
			retval.Protocol      = ToRTCProtocol(fakeSettings.Protocol);
			retval.ReceiverPort  = ToReceiverPort(fakeSettings.ReceiverPort);
			return retval;
		}
		/// <summary>
		/// The argument is released after copying. Enum values without a case come back as each
		/// mapper's default.
		/// </summary>
		public static Fake.RTCSettingsReceiverPort ToFakeReceiverPortSettings(Real.RTCSettingsReceiverPort settings) {
			if (settings == null) return new Fake.RTCSettingsReceiverPort();

			var retval = new Fake.RTCSettingsReceiverPort();
			retval.BaudRate     = settings.BaudRate;
			retval.DataBits     = settings.DataBits;
			retval.StopBits     = settings.StopBits;
			retval.Parity       = ToFakeParity(settings.Parity);
			retval.Protocol     = ToFakeRTCProtocol(settings.Protocol);
			retval.ReceiverPort = ToFakeReceiverPort(settings.ReceiverPort);

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// SerialPort is copied unchanged; only Parity is mapped.
		/// </summary>
		public static Real.RTCSettingsSerialPort ToSerialPortSettings(Fake.RTCSettingsSerialPort fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsSerialPortClass();
			retval.BaudRate      = fakeSettings.BaudRate;
			retval.DataBits      = fakeSettings.DataBits;
			retval.Parity        = ToParity(fakeSettings.Parity);
			retval.SerialPort    = fakeSettings.SerialPort;
			retval.StopBits      = fakeSettings.StopBits;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying.
		/// </summary>
		public static Fake.RTCSettingsSerialPort ToFakeSerialPortSettings(Real.RTCSettingsSerialPort settings) {
			if (settings == null) return new Fake.RTCSettingsSerialPort();

			var retval = new Fake.RTCSettingsSerialPort();
			retval.BaudRate   = settings.BaudRate;
			retval.DataBits   = settings.DataBits;
			retval.Parity     = ToFakeParity(settings.Parity);
			retval.SerialPort = settings.SerialPort;
			retval.StopBits   = settings.StopBits;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// ModemID and PhoneNumber are copied unchanged, with no validation.
		/// </summary>
		public static Real.RTCSettingsDirectDial ToDirectDialSettings(Fake.RTCSettingsDirectDial fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsDirectDialClass();
			retval.ModemID        = fakeSettings.ModemID;
			retval.PhoneNumber    = fakeSettings.PhoneNumber;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying.
		/// </summary>
		public static Fake.RTCSettingsDirectDial ToFakeDirectDialSettings(Real.RTCSettingsDirectDial settings) {
			if (settings == null) return new Fake.RTCSettingsDirectDial();

			var retval = new Fake.RTCSettingsDirectDial();
			retval.ModemID     = settings.ModemID;
			retval.PhoneNumber = settings.PhoneNumber;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// The credentials are copied unchanged into the COM object.
		/// </summary>
		public static Real.RTCSettingsInternet ToInternetSettings(Fake.RTCSettingsInternet fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsInternetClass();
			retval.URL            = fakeSettings.URL;
			retval.Port           = fakeSettings.Port;
			retval.ServerType     = ToInternetSourceType(fakeSettings.ServerType);
			retval.ServerDetails  = fakeSettings.ServerDetails;
			retval.UserID         = fakeSettings.UserID;
			retval.Password       = fakeSettings.Password;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying. The password string is read from the COM object
		/// into a managed string.
		/// </summary>
		public static Fake.RTCSettingsInternet ToFakeInternetSettings(Real.RTCSettingsInternet settings) {
			if (settings == null) return new Fake.RTCSettingsInternet();

			var retval = new Fake.RTCSettingsInternet();
			retval.URL            = settings.URL;
			retval.Port           = settings.Port;
			retval.ServerType     = ToFakeInternetSourceType(settings.ServerType);
			retval.ServerDetails  = settings.ServerDetails;
			retval.UserID         = settings.UserID;
			retval.Password       = settings.Password;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// DataRate and Frequency are copied as raw numbers.
		/// </summary>
		public static Real.RTCSettingsOmniSTAR ToOmniSTARSettings(Fake.RTCSettingsOmniSTAR fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsOmniSTARClass();
			retval.ServiceType            = ToOmniSTARServiceType(fakeSettings.ServiceType);
			retval.DataRate               = fakeSettings.DataRate;
			retval.Frequency              = fakeSettings.Frequency;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying.
		/// </summary>
		public static Fake.RTCSettingsOmniSTAR ToFakeOmniSTARSettings(Real.RTCSettingsOmniSTAR settings) {
			if (settings == null) return new Fake.RTCSettingsOmniSTAR();

			var retval = new Fake.RTCSettingsOmniSTAR();
			retval.ServiceType   = ToFakeOmniSTARServiceType(settings.ServiceType);
			retval.DataRate      = settings.DataRate;
			retval.Frequency     = settings.Frequency;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// Only a single flag is carried over for this source.
		/// </summary>
		public static Real.RTCSettingsSBAS ToSBASSettings(Fake.RTCSettingsSBAS fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsSBASClass();
			retval.AllowTestMode = fakeSettings.AllowTestMode;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying.
		/// </summary>
		public static Fake.RTCSettingsSBAS ToFakeSBASSettings(Real.RTCSettingsSBAS settings) {
			if (settings == null) return new Fake.RTCSettingsSBAS();

			var retval = new Fake.RTCSettingsSBAS();
			retval.AllowTestMode = settings.AllowTestMode;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// RTKRadioChannelID and StationID are copied unchanged. Five enum fields go through their
		/// mappers, and each falls back to that mapper's default when a value has no case.
		/// </summary>
		public static Real.RTCSettingsRTKRadio ToRTKRadioSettings(Fake.RTCSettingsRTKRadio fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsRTKRadioClass();
			retval.EnableRTKRadio     = fakeSettings.EnableRTKRadio;
			retval.INSMode            = ToRTKINSMode(fakeSettings.INSMode);
			retval.RTKApplication     = ToRTKApplication(fakeSettings.RTKApplication);
			retval.RTKFlags           = ToRTKFlags(fakeSettings.RTKFlags);
			retval.RTKMode            = ToRTKMode(fakeSettings.RTKMode);
			retval.RTKRadioBaseMode   = ToRTKRadioBaseMode(fakeSettings.RTKRadioBaseMode);
			retval.RTKRadioChannelID  = fakeSettings.RTKRadioChannelID;
			retval.StationID          = fakeSettings.StationID;
			return retval;
		}
		/// <summary>
		/// The argument is released after copying.
		/// </summary>
		public static Fake.RTCSettingsRTKRadio ToFakeRTKRadioSettings(Real.RTCSettingsRTKRadio settings) {
			if (settings == null) return new Fake.RTCSettingsRTKRadio();

			var retval = new Fake.RTCSettingsRTKRadio();
			retval.EnableRTKRadio     = settings.EnableRTKRadio;
			retval.INSMode            = ToFakeRTKINSMode(settings.INSMode);
			retval.RTKApplication     = ToFakeRTKApplication(settings.RTKApplication);
			retval.RTKFlags           = ToFakeRTKFlags(settings.RTKFlags);
			retval.RTKMode            = ToFakeRTKMode(settings.RTKMode);
			retval.RTKRadioBaseMode   = ToFakeRTKRadioBaseMode(settings.RTKRadioBaseMode);
			retval.RTKRadioChannelID  = settings.RTKRadioChannelID;
			retval.StationID          = settings.StationID;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}
		/// <summary>
		/// A null input gives a null result.
		/// </summary>
		public static Real.RTCSettingsITRFEpoch ToITRFEpochSettings(Fake.RTCSettingsITRFEpoch fakeSettings) {
			if (fakeSettings == null) return null;

			var retval         = new Real.RTCSettingsITRFEpochClass();
			retval.FrameFlag   = retval.FrameFlag;
			retval.Epoch       = retval.Epoch;
			retval.TectonicPlate = retval.TectonicPlate;
			retval.ApplyFlag   = retval.ApplyFlag;
			return retval;
		}
		/// <summary>
		/// The four fields are copied without any mapping, and the argument is released afterwards.
		/// </summary>
		public static Fake.RTCSettingsITRFEpoch ToFakeITRFEpochSettings(Real.RTCSettingsITRFEpoch settings) {
			if (settings == null) return new Fake.RTCSettingsITRFEpoch();
			
			var retval             = new Fake.RTCSettingsITRFEpoch();
			retval.FrameFlag       = settings.FrameFlag;
			retval.Epoch           = settings.Epoch;
			retval.TectonicPlate   = settings.TectonicPlate;
			retval.ApplyFlag       = settings.ApplyFlag;

			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}

		#endregion

		#region ConfigureGNSSObjects()

		/// <summary>
		/// Every mapper below starts from a default value. Any input without a case returns that
		/// default instead of throwing.
		/// </summary>
		public static Real.TestModeDebugLevel ToDebugLevelType(Fake.TestModeDebugLevel debugLevel) {
			Real.TestModeDebugLevel retval = Real.TestModeDebugLevel.TestModeDebugLevelNone;
			switch (debugLevel) {
			case Fake.TestModeDebugLevel.TestModeDebugLevelNone:
				retval = Real.TestModeDebugLevel.TestModeDebugLevelNone;
				break;
			case Fake.TestModeDebugLevel.TestModeDebugLevelOntoBoard:
				retval = Real.TestModeDebugLevel.TestModeDebugLevelNone;
				break;
			case Fake.TestModeDebugLevel.TestModeDebugLevelValid:
				retval = Real.TestModeDebugLevel.TestModeDebugLevelValid;
				break;
			}

			return retval;
		}

		/// <summary>
		/// Any protocol value without a case maps to None.
		/// </summary>
		public static Real.DeviceProtocolType ToDeviceProtocolType(Fake.DeviceProtocolType protocol) {
			Real.DeviceProtocolType retval = Real.DeviceProtocolType.DeviceProtocolTypeNone;
			switch (protocol) {
			case (Fake.DeviceProtocolType.DeviceProtocolTypeNone): retval = Real.DeviceProtocolType.DeviceProtocolTypeNone; break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeNMEA): retval = Real.DeviceProtocolType.DeviceProtocolTypeNMEA; break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeSBF ): retval = Real.DeviceProtocolType.DeviceProtocolTypeSBF;  break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeUBLOX): retval = Real.DeviceProtocolType.DeviceProtocolTypeUBLOX; break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeNOV_B): retval = Real.DeviceProtocolType.DeviceProtocolTypeNOV_B; break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeNOV_B43): retval = Real.DeviceProtocolType.DeviceProtocolTypeNOV_B43; break;
			case (Fake.DeviceProtocolType.DeviceProtocolTypeRIS): retval     = Real.DeviceProtocolType.DeviceProtocolTypeRIS;  break;
		}

			return retval;
		}

		/// <summary>
		/// Any unmapped source maps to External.
		/// </summary>
		public static Real.RTCSourceType ToRTCSourceType(Fake.RTCSourceType sourceType) {
			Real.RTCSourceType retval = Real.RTCSourceType.RTCSourceTypeExternal;
			switch (sourceType) {
			case Fake.RTCSourceType.RTCSourceTypeExternal:   retval = Real.RTCSourceType.RTCSourceTypeExternal;   break;
			case Fake.RTCSourceType.RTCSourceTypeReceiver: retval = Real.RTCSourceType.RTCSourceTypeReceiver; break;
			case Fake.RTCSourceType.RTCSourceTypeDirectDial: retval = Real.RTCSourceType.RTCSourceTypeDirectDial; break;
			case Fake.RTCSourceType.RTCSourceTypeInternet: retval = Real.RTCSourceType.RTCSourceTypeInternet; break;
			case Fake.RTCSourceType.RTCSourceTypeOmniSTAR: retval = Real.RTCSourceType.RTCSourceTypeOmniSTAR; break;
			case Fake.RTCSourceType.RTCSourceTypeSBAS: retval = Real.RTCSourceType.RTCSourceTypeSBAS; break;
			case Fake.RTCSourceType.RTCSourceTypeRTKRadio: retval = Real.RTCSourceType.RTCSourceTypeRTKRadio; break;
			case Fake.RTCSourceType.RTCSourceTypeSerialPort: retval = Real.RTCSourceType.RTCSourceTypeSerialPort; break;
			}

			return retval;
		}

        /// <summary>
        /// Any unmapped backup value maps to Disabled.
        /// </summary>
        public static Real.RTCBackupSourceType ToRTCBackupSourceType(Fake.RTCBackupSourceType backupSourceType) {
			Real.RTCBackupSourceType retval = Real.RTCBackupSourceType.RTCBackupSourceTypeDisabled;
			switch (backupSourceType) {
			case Fake.RTCBackupSourceType.RTCBackupSourceTypeDisabled:   retval = Real.RTCBackupSourceType.RTCBackupSourceTypeDisabled;   break;
			case Fake.RTCBackupSourceType.RTCBackupSourceTypeEnabled: retval = Real.RTCBackupSourceType.RTCBackupSourceTypeEnabled; break;
			}

			return retval;
		}

        /// <summary>
        /// Any unmapped source maps to External.
        /// </summary>
        public static Fake.RTCSourceType ToFakeRTCSourceType(Real.RTCSourceType sourceType) {
			Fake.RTCSourceType retval = Fake.RTCSourceType.RTCSourceTypeExternal;
			switch (sourceType) {
			case Real.RTCSourceType.RTCSourceTypeExternal: retval = Fake.RTCSourceType.RTCSourceTypeExternal; break;
			case Real.RTCSourceType.RTCSourceTypeReceiver: retval = Fake.RTCSourceType.RTCSourceTypeReceiver; break;
			case Real.RTCSourceType.RTCSourceTypeDirectDial: retval = Fake.RTCSourceType.RTCSourceTypeDirectDial; break;
			case Real.RTCSourceType.RTCSourceTypeInternet: retval = Fake.RTCSourceType.RTCSourceTypeInternet; break;
			case Real.RTCSourceType.RTCSourceTypeOmniSTAR: retval = Fake.RTCSourceType.RTCSourceTypeOmniSTAR; break;
			case Real.RTCSourceType.RTCSourceTypeSBAS: retval = Fake.RTCSourceType.RTCSourceTypeSBAS; break;
			case Real.RTCSourceType.RTCSourceTypeRTKRadio: retval = Fake.RTCSourceType.RTCSourceTypeRTKRadio; break;
			case Real.RTCSourceType.RTCSourceTypeSerialPort: retval = Fake.RTCSourceType.RTCSourceTypeSerialPort; break;
			}

			return retval;
		}

        /// <summary>
        /// Any unmapped backup value maps to Disabled.
        /// </summary>
        public static Fake.RTCBackupSourceType ToFakeRTCBackupSourceType(Real.RTCBackupSourceType backupSourceType) {
			Fake.RTCBackupSourceType retval = Fake.RTCBackupSourceType.RTCBackupSourceTypeDisabled;
			switch (backupSourceType) {
			case Real.RTCBackupSourceType.RTCBackupSourceTypeDisabled: retval = Fake.RTCBackupSourceType.RTCBackupSourceTypeDisabled; break;
			case Real.RTCBackupSourceType.RTCBackupSourceTypeEnabled: retval = Fake.RTCBackupSourceType.RTCBackupSourceTypeEnabled; break;
			}

			return retval;
		}


		/// <summary>
		/// Any unmapped age limit maps to the 30 value.
		/// </summary>
		public static Real.RTCAgeLimit ToRTCAgeLimit(Fake.RTCAgeLimit ageLimit) {
			Real.RTCAgeLimit retval = Real.RTCAgeLimit.RTCAgeLimit30;
			switch (ageLimit) {
			case Fake.RTCAgeLimit.RTCAgeLimit30:   retval = Real.RTCAgeLimit.RTCAgeLimit30;   break;
			case Fake.RTCAgeLimit.RTCAgeLimit60: retval = Real.RTCAgeLimit.RTCAgeLimit60; break;
			case Fake.RTCAgeLimit.RTCAgeLimit90: retval = Real.RTCAgeLimit.RTCAgeLimit90; break;
			case Fake.RTCAgeLimit.RTCAgeLimit120: retval = Real.RTCAgeLimit.RTCAgeLimit120; break;
			case Fake.RTCAgeLimit.RTCAgeLimit300: retval = Real.RTCAgeLimit.RTCAgeLimit300; break;
			case Fake.RTCAgeLimit.RTCAgeLimitInfinite: retval = Real.RTCAgeLimit.RTCAgeLimitInfinite; break;
			}

			return retval;
		}
		/// <summary>
		/// Any unmapped age limit maps to the 30 value.
		/// </summary>
		public static Fake.RTCAgeLimit ToFakeRTCAgeLimit(Real.RTCAgeLimit ageLimit) {
			Fake.RTCAgeLimit retval = Fake.RTCAgeLimit.RTCAgeLimit30;
			switch (ageLimit) {
			case Real.RTCAgeLimit.RTCAgeLimit30: retval = Fake.RTCAgeLimit.RTCAgeLimit30; break;
			case Real.RTCAgeLimit.RTCAgeLimit60: retval = Fake.RTCAgeLimit.RTCAgeLimit60; break;
			case Real.RTCAgeLimit.RTCAgeLimit90: retval = Fake.RTCAgeLimit.RTCAgeLimit90; break;
			case Real.RTCAgeLimit.RTCAgeLimit120: retval = Fake.RTCAgeLimit.RTCAgeLimit120; break;
			case Real.RTCAgeLimit.RTCAgeLimit300: retval = Fake.RTCAgeLimit.RTCAgeLimit300; break;
			case Real.RTCAgeLimit.RTCAgeLimitInfinite: retval = Fake.RTCAgeLimit.RTCAgeLimitInfinite; break;
			}

			return retval;
		}
		/// <summary>
		/// Any unmapped base type maps to the 99 value.
		/// </summary>
		public static Real.RTCSourceBaseType ToRTCSourceBase(Fake.RTCSourceBaseType sourceBase) {
			Real.RTCSourceBaseType retval = Real.RTCSourceBaseType.RTCSourceBaseType99;
			switch (sourceBase) {
			case Fake.RTCSourceBaseType.RTCSourceBaseType99:   retval = Real.RTCSourceBaseType.RTCSourceBaseType99;   break;
			case Fake.RTCSourceBaseType.RTCSourceBaseType199: retval = Real.RTCSourceBaseType.RTCSourceBaseType199; break;
			case Fake.RTCSourceBaseType.RTCSourceBaseType1000: retval = Real.RTCSourceBaseType.RTCSourceBaseType1000; break;
			}

			return retval;
		}

		/// <summary>
		/// Any unmapped base type maps to the 99 value.
		/// </summary>
		public static Fake.RTCSourceBaseType ToFakeRTCSourceBase(Real.RTCSourceBaseType sourceBase) {
			Fake.RTCSourceBaseType retval = Fake.RTCSourceBaseType.RTCSourceBaseType99;
			switch (sourceBase) {
			case Real.RTCSourceBaseType.RTCSourceBaseType99:   retval = Fake.RTCSourceBaseType.RTCSourceBaseType99;   break;
			case Real.RTCSourceBaseType.RTCSourceBaseType199: retval = Fake.RTCSourceBaseType.RTCSourceBaseType199; break;
			case Real.RTCSourceBaseType.RTCSourceBaseType1000: retval = Fake.RTCSourceBaseType.RTCSourceBaseType1000; break;
			}

			return retval;
		}

		/// <summary>
		/// Any port without a case maps to None.
		/// </summary>
		public static Real.ReceiverPortType ToReceiverPort(Fake.ReceiverPortType port) {
			Real.ReceiverPortType retval = Real.ReceiverPortType.ReceiverPortNone;
			switch (port) {
			case (Fake.ReceiverPortType.ReceiverPortNone): retval = Real.ReceiverPortType.ReceiverPortNone; break;
			case (Fake.ReceiverPortType.ReceiverPortType1): retval = Real.ReceiverPortType.ReceiverPortType1; break;
			case (Fake.ReceiverPortType.ReceiverPortType2): retval = Real.ReceiverPortType.ReceiverPortType3; break;
			case (Fake.ReceiverPortType.ReceiverPortType3): retval = Real.ReceiverPortType.ReceiverPortType3; break;
			case (Fake.ReceiverPortType.ReceiverPortType4): retval = Real.ReceiverPortType.ReceiverPortType3; break;
			case (Fake.ReceiverPortType.ReceiverPortRS232_1): retval = Real.ReceiverPortType.ReceiverPortRS232_1; break;
			case (Fake.ReceiverPortType.ReceiverPortRS232_2): retval = Real.ReceiverPortType.ReceiverPortRS232_2; break;
			case (Fake.ReceiverPortType.ReceiverPortRS232_3): retval = Real.ReceiverPortType.ReceiverPortRS232_3; break;
			case (Fake.ReceiverPortType.ReceiverPortRS232_4): retval = Real.ReceiverPortType.ReceiverPortRS232_4; break;
		}

			return retval;
		}
		/// <summary>
		/// Any port without a case maps to None.
		/// </summary>
		public static Fake.ReceiverPortType ToFakeReceiverPort(Real.ReceiverPortType port) {
			Fake.ReceiverPortType retval = Fake.ReceiverPortType.ReceiverPortNone;
			switch (port) {
			case (Real.ReceiverPortType.ReceiverPortNone):
				retval = Fake.ReceiverPortType.ReceiverPortNone;
				break;
			case (Real.ReceiverPortType.ReceiverPortType1):
				retval = Fake.ReceiverPortType.ReceiverPortType1;
				break;
			case (Real.ReceiverPortType.ReceiverPortType2):
				retval = Fake.ReceiverPortType.ReceiverPortType3;
				break;
			case (Real.ReceiverPortType.ReceiverPortType3):
				retval = Fake.ReceiverPortType.ReceiverPortType3;
				break;
			case (Real.ReceiverPortType.ReceiverPortType4):
				retval = Fake.ReceiverPortType.ReceiverPortType3;
				break;
			case (Real.ReceiverPortType.ReceiverPortRS232_1):
				retval = Fake.ReceiverPortType.ReceiverPortRS232_1;
				break;
			case (Real.ReceiverPortType.ReceiverPortRS232_2):
				retval = Fake.ReceiverPortType.ReceiverPortRS232_2;
				break;
			case (Real.ReceiverPortType.ReceiverPortRS232_3):
				retval = Fake.ReceiverPortType.ReceiverPortRS232_3;
				break;
			case (Real.ReceiverPortType.ReceiverPortRS232_4):
				retval = Fake.ReceiverPortType.ReceiverPortRS232_4;
				break;
			}

			return retval;
		}

		/// <summary>
		/// Any parity without a case maps to None.
		/// </summary>
		public static Real.ParityType ToParity(Fake.ParityType parity) {
			Real.ParityType retval = Real.ParityType.ParityTypeNone;
			switch (parity) {
			case Fake.ParityType.ParityTypeNone: retval = Real.ParityType.ParityTypeNone; break;
			case Fake.ParityType.ParityTypeEven: retval = Real.ParityType.ParityTypeEven; break;
			case Fake.ParityType.ParityTypeOdd: retval = Real.ParityType.ParityTypeOdd; break;

			}

			return retval;
		}
		/// <summary>
		/// Any parity without a case maps to None.
		/// </summary>
		public static Fake.ParityType ToFakeParity(Real.ParityType parity) {
			Fake.ParityType retval = Fake.ParityType.ParityTypeNone;
			switch (parity) {
			case Real.ParityType.ParityTypeNone: retval = Fake.ParityType.ParityTypeNone; break;
			case Real.ParityType.ParityTypeEven: retval = Fake.ParityType.ParityTypeEven; break;
			case Real.ParityType.ParityTypeOdd: retval = Fake.ParityType.ParityTypeOdd; break;
			}

			return retval;
		}

		/// <summary>
		/// Any protocol without a case maps to None.
		/// </summary>
		public static Real.RTCProtocolType ToRTCProtocol(Fake.RTCProtocolType protocol) {
			Real.RTCProtocolType retval = Real.RTCProtocolType.RTCProtocolTypeNone;
			switch (protocol) {
			case Fake.RTCProtocolType.RTCProtocolTypeNone: retval = Real.RTCProtocolType.RTCProtocolTypeNone; break;
			case Fake.RTCProtocolType.RTCProtocolTypeGSOF: retval = Real.RTCProtocolType.RTCProtocolTypeGSOF; break;
			case Fake.RTCProtocolType.RTCProtocolTypeRTCM: retval = Real.RTCProtocolType.RTCProtocolTypeRTCM; break;
			
			}

			return retval;
		}

		/// <summary>
		/// Any protocol without a case maps to None.
		/// </summary>
		public static Fake.RTCProtocolType ToFakeRTCProtocol(Real.RTCProtocolType protocol) {
			Fake.RTCProtocolType retval = Fake.RTCProtocolType.RTCProtocolTypeNone;
			switch (protocol) {
			case Real.RTCProtocolType.RTCProtocolTypeNone: retval = Fake.RTCProtocolType.RTCProtocolTypeNone; break;
			case Real.RTCProtocolType.RTCProtocolTypeGSOF: retval = Fake.RTCProtocolType.RTCProtocolTypeGSOF; break;
			case Real.RTCProtocolType.RTCProtocolTypeRTCM: retval = Fake.RTCProtocolType.RTCProtocolTypeRTCM; break;
			}

			return retval;
		}

		/// <summary>
		/// Any server type without a case maps to NTRIP.
		/// </summary>
		public static Real.InternetSourceType ToInternetSourceType(Fake.InternetSourceType serverType) {
			Real.InternetSourceType retval = Real.InternetSourceType.InternetSourceTypeNTRIP;
			switch (serverType) {
			case Fake.InternetSourceType.InternetSourceTypeNTRIP:   retval = Real.InternetSourceType.InternetSourceTypeNTRIP;   break;
			case Fake.InternetSourceType.InternetSourceTypeRAW: retval = Real.InternetSourceType.InternetSourceTypeRAW; break;
			case Fake.InternetSourceType.InternetSourceTypeSNIP: retval = Real.InternetSourceType.InternetSourceTypeSNIP; break;

			}

			return retval;
		}
		/// <summary>
		/// Any server type without a case maps to NTRIP.
		/// </summary>
		public static Fake.InternetSourceType ToFakeInternetSourceType(Real.InternetSourceType serverType) {
			Fake.InternetSourceType retval = Fake.InternetSourceType.InternetSourceTypeNTRIP;
			switch (serverType) {
			case Real.InternetSourceType.InternetSourceTypeNTRIP: retval = Fake.InternetSourceType.InternetSourceTypeNTRIP; break;
			case Real.InternetSourceType.InternetSourceTypeRAW: retval   = Fake.InternetSourceType.InternetSourceTypeRAW;   break;
			case Real.InternetSourceType.InternetSourceTypeSNIP: retval  = Fake.InternetSourceType.InternetSourceTypeSNIP;  break;
			}

			return retval;
		}

		/// <summary>
		/// Any service type without a case maps to None.
		/// </summary>
		public static Real.OmniSTARServiceType ToOmniSTARServiceType(Fake.OmniSTARServiceType serviceType) {
			Real.OmniSTARServiceType retval = Real.OmniSTARServiceType.OmniSTARServiceTypeNone;
			switch (serviceType) {
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeNone: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeNone; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeVBS: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeVBS; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeHP: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeHP; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeXP: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeXP; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeG2: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeG2; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeHPG2: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeHPG2; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeXPG2: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeXPG2; break;
			case Fake.OmniSTARServiceType.OmniSTARServiceTypeAuto: retval = Real.OmniSTARServiceType.OmniSTARServiceTypeAuto; break;
			}

			return retval;
		}
		/// <summary>
		/// Any service type without a case maps to None.
		/// </summary>
		public static Fake.OmniSTARServiceType ToFakeOmniSTARServiceType(Real.OmniSTARServiceType serviceType) {
			Fake.OmniSTARServiceType retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeNone;
			switch (serviceType) {
			case Real.OmniSTARServiceType.OmniSTARServiceTypeNone: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeNone; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeVBS: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeVBS; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeHP: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeHP; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeXP: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeXP; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeG2: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeG2; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeHPG2: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeHPG2; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeXPG2: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeXPG2; break;
			case Real.OmniSTARServiceType.OmniSTARServiceTypeAuto: retval = Fake.OmniSTARServiceType.OmniSTARServiceTypeAuto; break;
			}

			return retval;
		}

		/// <summary>
		/// Any mode without a case maps to Default.
		/// </summary>
		public static Real.RTKRadioINSModeType ToRTKINSMode(Fake.RTKRadioINSModeType insMode) {
			Real.RTKRadioINSModeType retval = Real.RTKRadioINSModeType.RTKRadioINSModeTypeDefault;
			switch (insMode) {
			case Fake.RTKRadioINSModeType.RTKRadioINSModeTypeDefault: retval = Real.RTKRadioINSModeType.RTKRadioINSModeTypeDefault; break;
			case Fake.RTKRadioINSModeType.RTKRadioINSModeNormalHe: retval = Real.RTKRadioINSModeType.RTKRadioINSModeNormalHe; break;
			case Fake.RTKRadioINSModeType.RTKRadioINSModeNormalVeHe: retval = Real.RTKRadioINSModeType.RTKRadioINSModeNormalVeHe; break;
			}

			return retval;
		}
		/// <summary>
		/// Any mode without a case maps to Default.
		/// </summary>
		public static Fake.RTKRadioINSModeType ToFakeRTKINSMode(Real.RTKRadioINSModeType insMode) {
			Fake.RTKRadioINSModeType retval = Fake.RTKRadioINSModeType.RTKRadioINSModeTypeDefault;
			switch (insMode) {
			case Real.RTKRadioINSModeType.RTKRadioINSModeTypeDefault: retval = Fake.RTKRadioINSModeType.RTKRadioINSModeTypeDefault; break;
			case Real.RTKRadioINSModeType.RTKRadioINSModeNormalHe: retval = Fake.RTKRadioINSModeType.RTKRadioINSModeNormalHe; break;
			case Real.RTKRadioINSModeType.RTKRadioINSModeNormalVeHe: retval = Fake.RTKRadioINSModeType.RTKRadioINSModeNormalVeHe; break;
			}

			return retval;
		}

		/// <summary>
		/// Any application without a case maps to None.
		/// </summary>
		public static Real.RTKRadioApplicationType ToRTKApplication(Fake.RTKRadioApplicationType application) {
			Real.RTKRadioApplicationType retval = Real.RTKRadioApplicationType.RTKRadioApplicationTypeNone;
			switch (application) {
			case Fake.RTKRadioApplicationType.RTKRadioApplicationTypeNone: retval = Real.RTKRadioApplicationType.RTKRadioApplicationTypeNone; break;
			case Fake.RTKRadioApplicationType.RTKRadioApplicationTypeCorrections: retval = Real.RTKRadioApplicationType.RTKRadioApplicationTypeCorrections; break;
			case Fake.RTKRadioApplicationType.RTKRadioApplicationTypeSerialData: retval = Real.RTKRadioApplicationType.RTKRadioApplicationTypeSerialData; break;
			}

			return retval;
		}
		/// <summary>
		/// Any application without a case maps to None.
		/// </summary>
		public static Fake.RTKRadioApplicationType ToFakeRTKApplication(Real.RTKRadioApplicationType application) {
			Fake.RTKRadioApplicationType retval = Fake.RTKRadioApplicationType.RTKRadioApplicationTypeNone;
			switch (application) {
			case Real.RTKRadioApplicationType.RTKRadioApplicationTypeNone: retval = Fake.RTKRadioApplicationType.RTKRadioApplicationTypeNone; break;
			case Real.RTKRadioApplicationType.RTKRadioApplicationTypeCorrections: retval = Fake.RTKRadioApplicationType.RTKRadioApplicationTypeCorrections; break;
			case Real.RTKRadioApplicationType.RTKRadioApplicationTypeSerialData: retval = Fake.RTKRadioApplicationType.RTKRadioApplicationTypeSerialData; break;
			}

			return retval;
		}

		/// <summary>
		/// Each value is matched as a whole, not bit by bit, so a combination of flags maps to
		/// None.
		/// </summary>
		public static Real.RTKRadioFlagType ToRTKFlags(Fake.RTKRadioFlagType application) {
			Real.RTKRadioFlagType retval = Real.RTKRadioFlagType.RTKRadioFlagTypeNone;
			switch (application) {
			case Fake.RTKRadioFlagType.RTKRadioFlagTypeNone: retval = Real.RTKRadioFlagType.RTKRadioFlagTypeNone; break;
			case Fake.RTKRadioFlagType.RTKRadioFlagOvrHeight: retval = Real.RTKRadioFlagType.RTKRadioFlagOvrHeight; break;
			
			}

			return retval;
		}
		/// <summary>
		/// Each value is matched as a whole, so a combination of flags maps to None.
		/// </summary>
		public static Fake.RTKRadioFlagType ToFakeRTKFlags(Real.RTKRadioFlagType application) {
			Fake.RTKRadioFlagType retval = Fake.RTKRadioFlagType.RTKRadioFlagTypeNone;
			switch (application) {
			case Real.RTKRadioFlagType.RTKRadioFlagTypeNone: retval = Fake.RTKRadioFlagType.RTKRadioFlagTypeNone; break;
			case Real.RTKRadioFlagType.RTKRadioFlagOvrHeight: retval = Fake.RTKRadioFlagType.RTKRadioFlagOvrHeight; break;
			}

			return retval;
		}

		/// <summary>
		/// Any mode without a case maps to FixedPt.
		/// </summary>
		public static Real.RTKRadioModeType ToRTKMode(Fake.RTKRadioModeType mode) {
			Real.RTKRadioModeType retval = Real.RTKRadioModeType.RTKRadioModeFixedPt;
			switch (mode) {
			case Fake.RTKRadioModeType.RTKRadioModeFixedPt: retval = Real.RTKRadioModeType.RTKRadioModeFixedPt; break;
			case Fake.RTKRadioModeType.RTKRadioModeRover: retval = Real.RTKRadioModeType.RTKRadioModeRover; break;

			}

			return retval;
		}
		/// <summary>
		/// Any mode without a case maps to FixedPt.
		/// </summary>
		public static Fake.RTKRadioModeType ToFakeRTKMode(Real.RTKRadioModeType mode) {
			Fake.RTKRadioModeType retval = Fake.RTKRadioModeType.RTKRadioModeFixedPt;
			switch (mode) {
			case Real.RTKRadioModeType.RTKRadioModeFixedPt: retval = Fake.RTKRadioModeType.RTKRadioModeFixedPt; break;
			case Real.RTKRadioModeType.RTKRadioModeRover: retval = Fake.RTKRadioModeType.RTKRadioModeRover; break;

			}

			return retval;
		}

		/// <summary>
		/// Any base mode without a case maps to Undefined.
		/// </summary>
		public static Real.RTKRadioBaseModeType ToRTKRadioBaseMode(Fake.RTKRadioBaseModeType radioBaseMode) {
			Real.RTKRadioBaseModeType retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeUndefined;
			switch (radioBaseMode) {
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeUndefined: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeUndefined; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMinWix910: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMinWix910; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMaxWix910: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMaxWix910; break;
			//Weird ineveitable shifting
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_1: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_1; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_1: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_1; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_2: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_2; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_2: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_2; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_3: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_3; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_3: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_3; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_4: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_4; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_4: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_4; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_5: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_5; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_5: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_5; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_6: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_6; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_6: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_6; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_7: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_7; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_7: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_7; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_8: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_8; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_8: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_8; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_9: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_9; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_9: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_9; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_10: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_10; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_10: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_10; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_11: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_11; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_11: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_11; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_12: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_12; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_12: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_12; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_13: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_13; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_13: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_13; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_14: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_14; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_14: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_14; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_15: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_15; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_15: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_15; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_16: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_16; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_16: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_16; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_17: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_17; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_17: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_17; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_18: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_18; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_18: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_18; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_19: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_19; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_19: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_19; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_20: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_20; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_20: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_20; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_21: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_21; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMax450_21: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMax450_21; break;
			case Fake.RTKRadioBaseModeType.RTKRadioBaseModeMin450_22: retval = Real.RTKRadioBaseModeType.RTKRadioBaseModeMin450_22; break;
			}

			return retval;
		}
		/// <summary>
		/// Only Undefined and the two Wix910 values have cases here. Every other COM value,
		/// including all the 450 entries, comes back as Undefined.
		/// </summary>
		public static Fake.RTKRadioBaseModeType ToFakeRTKRadioBaseMode(Real.RTKRadioBaseModeType radioBaseMode) {
			Fake.RTKRadioBaseModeType retval = Fake.RTKRadioBaseModeType.RTKRadioBaseModeUndefined;
			switch (radioBaseMode) {
			case Real.RTKRadioBaseModeType.RTKRadioBaseModeUndefined: retval = Fake.RTKRadioBaseModeType.RTKRadioBaseModeUndefined; break;
			case Real.RTKRadioBaseModeType.RTKRadioBaseModeMinWix910: retval = Fake.RTKRadioBaseModeType.RTKRadioBaseModeMinWix910; break;
			case Real.RTKRadioBaseModeType.RTKRadioBaseModeMaxWix910: retval = Fake.RTKRadioBaseModeType.RTKRadioBaseModeMaxWix910; break;
			}

			return retval;
		}
		#endregion

	}
}
