/*
 * Plain holder for four DOP values, each a settable double starting at 0.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class DOPInfo
	{
		public double PDOP { get; set; }
		public double HDOP { get; set; }
		public double VDOP { get; set; }
		public double TDOP { get; set; }
	}
}
