/*
 * Receiver power level as a percentage and an external antenna flag; both start at zero and false.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class ReceiverStatus
	{
		public ReceiverStatus()
		{
			PowerLevelPercent = 0.0;
			ExternalAntenna = false;
		}

		public double PowerLevelPercent { get; set; }
		public bool ExternalAntenna { get; set; }
	}
}
