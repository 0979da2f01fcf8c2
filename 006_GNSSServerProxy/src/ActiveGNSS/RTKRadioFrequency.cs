/*
 * One radio channel: its ID, frequency and whether it is selected.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTKRadioFrequency
	{
		public int ChannelID { get; set; }
		public double Frequency { get; set; }
		public bool IsSelected { get; set; }
	}
}
