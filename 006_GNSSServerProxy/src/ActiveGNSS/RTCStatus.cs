/*
 * Current correction state: source, age, station ID and RTX error. RTCAge and StationID start at
 * -1 until they are set.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCStatus
	{
		public RTCStatus()
		{
			Source = RTCSourceType.RTCSourceType_None;
			RTCAge = -1.0;
			StationID = -1;
			RTXError = RTXErrorType.RTXErrorType_None;
		}

		public RTCSourceType Source { get; set; }
		public double RTCAge { get; set; }
		public int StationID { get; set; }
		public RTXErrorType RTXError { get; set; }
	}
}
