/*
 * One satellite's pseudorange correction and its age; SatelliteNumber starts at -1 until it is
 * set.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCCorrectionEntry
	{
		public RTCCorrectionEntry()
		{
			SatelliteNumber = -1;
			PseudoRangeCorrection = 0.0;
			CorrectionAge = 0.0;
		}

		public int SatelliteNumber { get; set; }
		public double PseudoRangeCorrection { get; set; }
		public double CorrectionAge { get; set; }
	}
}
