using System.Collections.Generic;

namespace GNSSServerProxy.ActiveGNSS
{
	/// <summary>
	/// The correction entries with their summary counts; the counts are stored as reported, not
	/// computed from the entries.
	/// </summary>
	public class RTCCorrectionCollection : List<RTCCorrectionEntry>
	{
		public int InUseCount { get; set; }
		public int CorrectedInUseCount { get; set; }
		public double PercentageCorrected { get; set; }
	}
}
