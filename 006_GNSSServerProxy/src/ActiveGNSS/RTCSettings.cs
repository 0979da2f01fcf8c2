/*
 * Holds the primary and backup correction source and the age limit, which default to None, None
 * and two minutes.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCSettings
	{
		public RTCSettings()
		{
			Source = RTCSourceType.RTCSourceType_None;
			BackupSource = RTCBackupSourceType.RTCBackupSourceType_None;
			RTCAgeLimit = RTCAgeLimit.RTCAgeLimit_2_Minutes;
		}

		private RTCSettings(RTCSourceType source, RTCBackupSourceType backupSource, RTCAgeLimit rtcAgeLimit)
		{
			Source = source;
			BackupSource = backupSource;
			RTCAgeLimit = rtcAgeLimit;
		}

		public RTCSourceType Source { get; set; }
		public RTCBackupSourceType BackupSource { get; set; }
		public RTCAgeLimit RTCAgeLimit { get; set; }

		/// <summary>
		/// Passes the three enum values to the private constructor, so later edits to the copy
		/// leave this instance unchanged.
		/// </summary>
		public RTCSettings Clone()
		{
			return new RTCSettings(Source, BackupSource, RTCAgeLimit);
		}
	}
}
