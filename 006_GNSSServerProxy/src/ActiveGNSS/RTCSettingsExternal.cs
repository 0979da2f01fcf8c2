/*
 * External correction settings: a source base starting at Auto and a station ID starting at 1024.
 * Clone builds a separate copy of both values through the private constructor.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCSettingsExternal
	{
		public RTCSettingsExternal()
		{
			SourceBase = RTCSourceBaseType.RTCSourceBaseType_Auto;
			StationID = 1024;
		}

		private RTCSettingsExternal(RTCSourceBaseType sourceBase, int stationID)
		{
			SourceBase = sourceBase;
			StationID = stationID;
		}

		public RTCSourceBaseType SourceBase { get; set; }
		public int StationID { get; set; }

		public RTCSettingsExternal Clone()
		{
			return new RTCSettingsExternal(SourceBase, StationID);
		}
	}
}
