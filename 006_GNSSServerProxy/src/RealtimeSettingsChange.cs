/*
 * Reports a realtime settings change as an ISettingsChange: the settings, integer reason flags and
 * an error string. The settings reference is stored as given, not cloned; the default constructor
 * leaves settings and error null and flags zero.
 */
namespace GNSSServerProxy
{
	public class RealtimeSettingsChange : ISettingsChange
	{
		public RealtimeSettingsChange()
		{
			Settings = null;
			ChangeReasonFlags = 0;
			ErrorString = null;
		}

		public RealtimeSettingsChange(ActiveGNSS.RealtimeSettings settings, int changeReasonFlags, string errorString)
		{
			Settings = settings;
			ChangeReasonFlags = changeReasonFlags;
			ErrorString = errorString;
		}

		public ActiveGNSS.RealtimeSettings Settings { get; set; }
		public int ChangeReasonFlags { get; set; }
		public string ErrorString { get; set; }
	}
}
