/*
 * RTK radio state, reasons for no position or no search, counters and RMS; with no constructor,
 * every member starts at its type's default.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCStatusRTKRadio
	{
		public RTKRadioStateType RTKStatus { get; set; }
		public RTKRadioNoPositionReasonType NoPositonReason { get; set; }
		public RTKRadioCannotSearchReasonType CannotSearchReason { get; set; }
		public int SearchCounter { get; set; }
		public int InitCounter { get; set; }
		public int CurrentInitCount { get; set; }
		public double RMS { get; set; }
	}
}
