/*
 * Converts GNSS settings in both directions between this proxy's own plain objects (the Fake
 * alias) and the receiver library's COM interop objects (the Real alias). Going from Fake to Real,
 * each method builds a new coclass instance, copies scalar fields and sends enum fields through
 * the mappers at the end of the class. Going back, each method copies the values out and then
 * calls Marshal.FinalReleaseComObject on the interop object it was given, so that object is
 * finished once it has been converted. The two realtime methods at the top pass each nested block
 * to its own helper and combine the results. The class holds no state, and the methods can be
 * called in any order.
 */
using System.Runtime.InteropServices;

namespace GNSSServerProxy {
	using Fake = GNSSServerProxy.ActiveGNSS;
	using Real = Interop.ActiveGNSS;

	/// <summary>
	/// The Fake-to-Real methods return null for null input, so callers can pass optional blocks
	/// straight through. The Real-to-Fake methods never return null; they return a new default Fake
	/// object instead.
	/// </summary>
	static internal class GNSSObjectConverter {
		#region ConfigureReceiver()
		/// <summary>
		/// ConnectionName and the two mask values are copied unchanged into a new
		/// ReceiverSettingsClass. Enum mapping is not needed because none of these fields is an
		/// enum.
		/// </summary>
		public static Real.ReceiverSettings ToReceiverSettings(Fake.ReceiverSettings fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.ReceiverSettingsClass();
			retval.ConnectionName         = fakeSettings.ConnectionName;
			retval.MinimumElevationAngleMask = fakeSettings.MinimumElevationAngleMask;
			retval.MinimumSNRMask         = fakeSettings.MinimumSNRMask;
			return retval;
		}
		/// <summary>
		/// A null argument gives an empty Fake.ReceiverSettings, so the caller always gets an
		/// object whose properties it can read.
		/// </summary>
		public static Fake.ReceiverSettings ToFakeReceiverSettings(Real.ReceiverSettings settings) {
			if (settings == null) return new Fake.ReceiverSettings();

			var retval = new Fake.ReceiverSettings();
			retval.ConnectionName         = settings.ConnectionName;
			retval.MinimumElevationAngleMask = settings.MinimumElevationAngleMask;
			retval.MinimumSNRMask         = settings.MinimumSNRMask;

			// FinalReleaseComObject sets the wrapper's reference count to zero no matter how many
			// references were handed out. Any later call through this wrapper, from here or from
			// the caller, throws, so every field must be read before this line.
			Marshal.FinalReleaseComObject(settings);
			// Only the local parameter is cleared. The caller's variable still refers to the
			// released wrapper and must not be used after this method returns.
			settings                      = null;
			return retval;
		}

		#endregion

		#region ConfigureRealtime()
		/// <summary>
		/// The RTC block is always converted and copied. The other nine blocks are converted only
		/// when the Fake object carries them.
		/// </summary>
		public static Real.RealtimeSettings ToRealtimeSettings(Fake.RealtimeSettings fakeSettings) {
			if (fakeSettings == null) return null;

			var retval       = new Real.RealtimeSettingsClass();
			// The converted RTC object is used only as a source of three values; it is not
			// assigned to retval.
			var rtcSettings  = ToRTCSettings(fakeSettings.RTCSettings);

			// The values are written into the RTCSettings object that the new
			// RealtimeSettingsClass already exposes, rather than replacing that object. The copy
			// is field by field because the enum values were already mapped by ToRTCSettings.
			retval.RTCSettings.Source         = rtcSettings.Source;
			retval.RTCSettings.BackupSource   = rtcSettings.BackupSource;
			retval.RTCSettings.RTCAgeLimit = rtcSettings.RTCAgeLimit;
			                   
			
			// Each guard skips an absent block. The new coclass then keeps its own value for that
			// property instead of being given null. The helpers also return null for null, so the
			// guard is what keeps the property untouched.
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
		/// This mirrors ToRealtimeSettings. The top-level interop object is released only after all
		/// its nested blocks have been read and converted.
		/// </summary>
		public static Fake.RealtimeSettings ToFakeRealtimeSettings(Real.RealtimeSettings settings) {
			if (settings == null) return new Fake.RealtimeSettings();

			var retval      = new Fake.RealtimeSettings();
			// ToFakeRTCSettings does not release its argument, so the RTC sub-object read here is
			// not released by this path.
			var rtcSettings = ToFakeRTCSettings(settings.RTCSettings);

			// The values are copied into the RTCSettings instance that the new
			// Fake.RealtimeSettings holds, in the same way as the Real direction above.
			retval.RTCSettings.Source       = rtcSettings.Source;
			retval.RTCSettings.BackupSource = rtcSettings.BackupSource;
			retval.RTCSettings.RTCAgeLimit  = rtcSettings.RTCAgeLimit;
			
			// Each ToFake helper releases the sub-object it receives after copying it. Each nested
			// block is therefore read once, converted, and released before the next one.
			if (settings.ExternalSettings        != null) retval.ExternalSettings       = ToFakeExternalSettings(settings.ExternalSettings);
			if (settings.ReceiverPortSettings    != null) retval.ReceiverPortSettings   = ToFakeReceiverPortSettings(settings.ReceiverPortSettings);
			if (settings.SerialPortSettings      != null) retval.SerialPortSettings     = ToFakeSerialPortSettings(settings.SerialPortSettings);
			if (settings.DirectDialSettings      != null) retval.DirectDialSettings     = ToFakeDirectDialSettings(settings.DirectDialSettings);
			if (settings.InternetSettings        != null) retval.InternetSettings       = ToFakeInternetSettings(settings.InternetSettings);
			if (settings.OmniSTARSettings        != null) retval.OmniSTARSettings       = ToFakeOmniSTARSettings(settings.OmniSTARSettings);
			if (settings.SBASSettings            != null) retval.SBASSettings           = ToFakeSBASSettings(settings.SBASSettings);
			if (settings.RTKRadioSettings        != null) retval.RTKRadioSettings       = ToFakeRTKRadioSettings(settings.RTKRadioSettings);
			if (settings.ITRFEpochSettings       != null) retval.ITRFEpochSettings      = ToFakeITRFEpochSettings(settings.ITRFEpochSettings);
			
			// This comes last on purpose: the nested property reads above all go through this
			// wrapper, and they would throw if it were released earlier.
			Marshal.FinalReleaseComObject(settings);
			settings = null;
			return retval;
		}

		/// <summary>
		/// The three enum values are mapped one by one.
		/// </summary>
		public static Real.RTCSettings ToRTCSettings(Fake.RTCSettings fakeSettings) {
			// Null input gives null. Callers that dereference the result, such as
			// ToRealtimeSettings, rely on a non-null RTC block.
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsClass();
			retval.Source         = ToRTCSourceType(fakeSettings.Source);
			retval.BackupSource   = ToRTCBackupSourceType(fakeSettings.BackupSource);
			retval.RTCAgeLimit = ToRTCAgeLimit(fakeSettings.RTCAgeLimit);
			                   
			
			return retval;
		}
		/// <summary>
		/// This is the only Real-to-Fake settings method that does not call FinalReleaseComObject
		/// on its argument. Null gives a new default Fake.RTCSettings.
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
		/// SourceBase is sent through its enum mapper, and StationID is copied unchanged.
		/// </summary>
		public static Real.RTCSettingsExternal ToExternalSettings(Fake.RTCSettingsExternal fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsExternalClass();
			retval.SourceBase     = ToRTCSourceBase(fakeSettings.SourceBase);
			retval.StationID      = fakeSettings.StationID;
			return retval;
		}
		/// <summary>
		/// The interop object is released after both fields have been read. Null input gives a
		/// default Fake.RTCSettingsExternal.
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
		/// The line parameters (baud rate, data bits, stop bits) are copied as raw values. Parity,
		/// Protocol and ReceiverPort are each mapped through their own enum mapper.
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
		/// Same fields as the forward direction, read back in the same order, then the interop
		/// object is released.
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
		/// Unlike the receiver-port variant, this block names its port through the raw SerialPort
		/// value. It has no Protocol or ReceiverPort enum, so Parity is its only mapped field.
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
		/// After the five fields are copied, the interop object is released. Null gives a default
		/// Fake.RTCSettingsSerialPort.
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
		/// Both fields are copied unchanged, with no enum mapping involved.
		/// </summary>
		public static Real.RTCSettingsDirectDial ToDirectDialSettings(Fake.RTCSettingsDirectDial fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsDirectDialClass();
			retval.ModemID        = fakeSettings.ModemID;
			retval.PhoneNumber    = fakeSettings.PhoneNumber;
			return retval;
		}
		/// <summary>
		/// The two values are read, then the interop object is released.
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
		/// ServerType is the only mapped field. URL, Port, ServerDetails, UserID and Password are
		/// copied as they are.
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
		/// Reverse of ToInternetSettings; the interop object is released once all six fields have
		/// been read.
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
		/// ServiceType goes through its enum mapper. DataRate and Frequency are copied unchanged.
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
		/// The three values are read, then the interop object is released. Null input gives a
		/// default Fake.RTCSettingsOmniSTAR.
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
		/// AllowTestMode is this block's only field.
		/// </summary>
		public static Real.RTCSettingsSBAS ToSBASSettings(Fake.RTCSettingsSBAS fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsSBASClass();
			retval.AllowTestMode = fakeSettings.AllowTestMode;
			return retval;
		}
		/// <summary>
		/// The single value is copied, then the interop object is released.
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
		/// mappers.
		/// </summary>
		public static Real.RTCSettingsRTKRadio ToRTKRadioSettings(Fake.RTCSettingsRTKRadio fakeSettings) {
			if (fakeSettings == null) return null;

			var retval = new Real.RTCSettingsRTKRadioClass();
			// EnableRTKRadio is copied raw. The five mapped fields follow it.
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
		/// This mirrors ToRTKRadioSettings field for field, then releases the interop object.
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
		/// All four fields are copied unchanged, with no enum mapping.
		/// </summary>
		public static Real.RTCSettingsITRFEpoch ToITRFEpochSettings(Fake.RTCSettingsITRFEpoch fakeSettings) {
			if (fakeSettings == null) return null;

			var retval         = new Real.RTCSettingsITRFEpochClass();
			retval.FrameFlag   = fakeSettings.FrameFlag;
			retval.Epoch       = fakeSettings.Epoch;
			retval.TectonicPlate = fakeSettings.TectonicPlate;
			retval.ApplyFlag   = fakeSettings.ApplyFlag;
			return retval;
		}
		/// <summary>
		/// Null input gives a default Fake.RTCSettingsITRFEpoch. Otherwise the four values are
		/// copied and the interop object is released.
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
		/// The receiver library's enums and this library's copies hold the same values, so each
		/// mapper passes the value across as it stands.
		/// </summary>
		public static Real.TestModeDebugLevel ToDebugLevelType(Fake.TestModeDebugLevel debugLevel) {
			// Each cast goes through int and back, so only the numeric value crosses over. C# does
			// not check that the number names a member of the target enum. If an enum member is
			// added on only one side, its number still passes through, but it lands on whatever
			// the other enum defines at that value, or on no named member at all.
			return (Real.TestModeDebugLevel)(int)debugLevel;
		}
		/// <summary>
		/// Same pattern as the other mappers: the numeric value crosses unchanged.
		/// </summary>
		public static Real.DeviceProtocolType ToDeviceProtocolType(Fake.DeviceProtocolType protocol) {
			return (Real.DeviceProtocolType)(int)protocol;
		}
		/// <summary>
		/// This mapper and the two around it feed ToRTCSettings.
		/// </summary>
		public static Real.RTCSourceType ToRTCSourceType(Fake.RTCSourceType sourceType) {
			return (Real.RTCSourceType)(int)sourceType;
		}
		public static Real.RTCBackupSourceType ToRTCBackupSourceType(Fake.RTCBackupSourceType backupSourceType) {
			return (Real.RTCBackupSourceType)(int)backupSourceType;
		}
		/// <summary>
		/// This is the reverse of ToRTCSourceType, used by ToFakeRTCSettings. A value that
		/// round-trips through both mappers comes back as the same number.
		/// </summary>
		public static Fake.RTCSourceType ToFakeRTCSourceType(Real.RTCSourceType sourceType) {
			return (Fake.RTCSourceType)(int)sourceType;
		}
		public static Fake.RTCBackupSourceType ToFakeRTCBackupSourceType(Real.RTCBackupSourceType backupSourceType) {
			return (Fake.RTCBackupSourceType)(int)backupSourceType;
		}
		/// <summary>
		/// Age limits cross as enum values, not as durations. No arithmetic is done on them here.
		/// </summary>
		public static Real.RTCAgeLimit ToRTCAgeLimit(Fake.RTCAgeLimit ageLimit) {
			return (Real.RTCAgeLimit)(int)ageLimit;
		}
		public static Fake.RTCAgeLimit ToFakeRTCAgeLimit(Real.RTCAgeLimit ageLimit) {
			return (Fake.RTCAgeLimit)(int)ageLimit;
		}
		/// <summary>
		/// Used only by the external-source settings in both directions.
		/// </summary>
		public static Real.RTCSourceBaseType ToRTCSourceBase(Fake.RTCSourceBaseType sourceBase) {
			return (Real.RTCSourceBaseType)(int)sourceBase;
		}
		public static Fake.RTCSourceBaseType ToFakeRTCSourceBase(Real.RTCSourceBaseType sourceBase) {
			return (Fake.RTCSourceBaseType)(int)sourceBase;
		}
		/// <summary>
		/// Used by the receiver-port settings only; the serial-port block carries a raw SerialPort
		/// value instead.
		/// </summary>
		public static Real.ReceiverPortType ToReceiverPort(Fake.ReceiverPortType port) {
			return (Real.ReceiverPortType)(int)port;
		}
		public static Fake.ReceiverPortType ToFakeReceiverPort(Real.ReceiverPortType port) {
			return (Fake.ReceiverPortType)(int)port;
		}
		/// <summary>
		/// Shared by both the receiver-port and serial-port conversions.
		/// </summary>
		public static Real.ParityType ToParity(Fake.ParityType parity) {
			return (Real.ParityType)(int)parity;
		}
		public static Fake.ParityType ToFakeParity(Real.ParityType parity) {
			return (Fake.ParityType)(int)parity;
		}
		/// <summary>
		/// The receiver-port settings are the only caller here.
		/// </summary>
		public static Real.RTCProtocolType ToRTCProtocol(Fake.RTCProtocolType protocol) {
			return (Real.RTCProtocolType)(int)protocol;
		}
		public static Fake.RTCProtocolType ToFakeRTCProtocol(Real.RTCProtocolType protocol) {
			return (Fake.RTCProtocolType)(int)protocol;
		}
		/// <summary>
		/// Maps the Internet block's ServerType.
		/// </summary>
		public static Real.InternetSourceType ToInternetSourceType(Fake.InternetSourceType serverType) {
			return (Real.InternetSourceType)(int)serverType;
		}
		public static Fake.InternetSourceType ToFakeInternetSourceType(Real.InternetSourceType serverType) {
			return (Fake.InternetSourceType)(int)serverType;
		}
		/// <summary>
		/// Used for the service type in the block of that name.
		/// </summary>
		public static Real.OmniSTARServiceType ToOmniSTARServiceType(Fake.OmniSTARServiceType serviceType) {
			return (Real.OmniSTARServiceType)(int)serviceType;
		}
		public static Fake.OmniSTARServiceType ToFakeOmniSTARServiceType(Real.OmniSTARServiceType serviceType) {
			return (Fake.OmniSTARServiceType)(int)serviceType;
		}
		/// <summary>
		/// The five RTK radio mappers that follow work the same way, one for each enum field of
		/// RTCSettingsRTKRadio.
		/// </summary>
		public static Real.RTKRadioINSModeType ToRTKINSMode(Fake.RTKRadioINSModeType insMode) {
			return (Real.RTKRadioINSModeType)(int)insMode;
		}
		public static Fake.RTKRadioINSModeType ToFakeRTKINSMode(Real.RTKRadioINSModeType insMode) {
			return (Fake.RTKRadioINSModeType)(int)insMode;
		}
		public static Real.RTKRadioApplicationType ToRTKApplication(Fake.RTKRadioApplicationType application) {
			return (Real.RTKRadioApplicationType)(int)application;
		}
		public static Fake.RTKRadioApplicationType ToFakeRTKApplication(Real.RTKRadioApplicationType application) {
			return (Fake.RTKRadioApplicationType)(int)application;
		}
		/// <summary>
		/// Because the cast carries the whole integer, a combination of flag bits survives as one
		/// value. For example, bits 1 and 4 set together give 5, and 5 arrives on the other side
		/// with both bits still set.
		/// </summary>
		public static Real.RTKRadioFlagType ToRTKFlags(Fake.RTKRadioFlagType flags) {
			return (Real.RTKRadioFlagType)(int)flags;
		}
		/// <summary>
		/// This reverses the flag mapping in the same bitwise way.
		/// </summary>
		public static Fake.RTKRadioFlagType ToFakeRTKFlags(Real.RTKRadioFlagType flags) {
			return (Fake.RTKRadioFlagType)(int)flags;
		}
		public static Real.RTKRadioModeType ToRTKMode(Fake.RTKRadioModeType mode) {
			return (Real.RTKRadioModeType)(int)mode;
		}
		public static Fake.RTKRadioModeType ToFakeRTKMode(Real.RTKRadioModeType mode) {
			return (Fake.RTKRadioModeType)(int)mode;
		}
		/// <summary>
		/// This is the last forward mapper. Its reverse below completes the set used by the RTK
		/// radio conversions.
		/// </summary>
		public static Real.RTKRadioBaseModeType ToRTKRadioBaseMode(Fake.RTKRadioBaseModeType radioBaseMode) {
			return (Real.RTKRadioBaseModeType)(int)radioBaseMode;
		}
		public static Fake.RTKRadioBaseModeType ToFakeRTKRadioBaseMode(Real.RTKRadioBaseModeType radioBaseMode) {
			return (Fake.RTKRadioBaseModeType)(int)radioBaseMode;
		}
		#endregion

	}
}
