/*
 * An SBAS satellite number and its SNR, both zero at start.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCStatusSBAS
	{
		public RTCStatusSBAS()
		{
			SatelliteNumber = 0;
			SNR = 0.0;
		}

		public int SatelliteNumber { get; set; }
		public double SNR { get; set; }
	}
}
