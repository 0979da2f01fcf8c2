/*
 * Groups all realtime correction settings: the core RTCSettings plus nine per-source settings
 * objects. The core object is created with the class and exposed read-only, so callers edit its
 * values but cannot replace it. The nine others are settable references that start null after the
 * public constructor. Clone hands every part to the private constructor, which copies the core
 * values and calls Clone on each per-source object.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RealtimeSettings
	{
		/// <summary>
		/// Created with the instance, so the getter never returns null and the private constructor
		/// can write into it field by field.
		/// </summary>
		private RTCSettings _rtcSettings = new RTCSettings();

		public RealtimeSettings()
		{ }

		private RealtimeSettings(
			RTCSettings rtcSettings,
			RTCSettingsExternal externalSettings,
			RTCSettingsReceiverPort receiverPortSettings,
			RTCSettingsSerialPort serialPortSettings,
			RTCSettingsDirectDial directDialSettings,
			RTCSettingsInternet internetSettings,
			RTCSettingsOmniSTAR omniSTARSettings,
			RTCSettingsSBAS sbasSettings,
			RTCSettingsRTKRadio rtkRadioSettings,
			RTCSettingsITRFEpoch itrfEpochSettings)
		{
			// The three values are copied one by one into this instance's own object, because the
			// RTCSettings property has no setter to take a clone.
			RTCSettings.Source = rtcSettings.Source;
			RTCSettings.BackupSource = rtcSettings.BackupSource;
			RTCSettings.RTCAgeLimit = rtcSettings.RTCAgeLimit;

			// Each per-source object is cloned rather than shared. Calling Clone on a null
			// argument throws, so all nine must be set before RealtimeSettings.Clone is called.
			ExternalSettings = externalSettings.Clone();
			ReceiverPortSettings = receiverPortSettings.Clone();
			SerialPortSettings = serialPortSettings.Clone();
			DirectDialSettings = directDialSettings.Clone();
			InternetSettings = internetSettings.Clone();
			OmniSTARSettings = omniSTARSettings.Clone();
			SBASSettings = sbasSettings.Clone();
			RTKRadioSettings = rtkRadioSettings.Clone();
			ITRFEpochSettings = itrfEpochSettings.Clone();
		}

		public RTCSettings RTCSettings { get { return _rtcSettings; } }
		public RTCSettingsExternal ExternalSettings { get; set; }
		public RTCSettingsReceiverPort ReceiverPortSettings { get; set; }
		public RTCSettingsSerialPort SerialPortSettings { get; set; }
		public RTCSettingsDirectDial DirectDialSettings { get; set; }
		public RTCSettingsInternet InternetSettings { get; set; }
		public RTCSettingsOmniSTAR OmniSTARSettings { get; set; }
		public RTCSettingsSBAS SBASSettings { get; set; }
		public RTCSettingsRTKRadio RTKRadioSettings { get; set; }
		public RTCSettingsITRFEpoch ITRFEpochSettings { get; set; }

		public RealtimeSettings Clone()
		{
			return new RealtimeSettings(_rtcSettings, ExternalSettings, ReceiverPortSettings, SerialPortSettings, DirectDialSettings, InternetSettings, OmniSTARSettings, SBASSettings, RTKRadioSettings, ITRFEpochSettings);
		}
	}
}
