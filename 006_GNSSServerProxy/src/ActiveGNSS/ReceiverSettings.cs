/*
 * Holds the receiver connection name and two masks, elevation and SNR. Clone copies all three
 * values into a new instance through the private constructor.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
	public class ReceiverSettings
	{
		public ReceiverSettings()
		{
			// 0.08726646259971647 equals π/36, which is five degrees in radians; ConnectionName
			// stays null until it is set.
			MinimumElevationAngleMask = 0.08726646259971647;
			MinimumSNRMask = 39.0;
		}

		private ReceiverSettings(string connectionName, double minimumElevationAngleMask, double minimumSNRMask)
		{
			ConnectionName = connectionName;
			MinimumElevationAngleMask = minimumElevationAngleMask;
			MinimumSNRMask = minimumSNRMask;
		}

		public String ConnectionName { get; set; }
		public double MinimumElevationAngleMask { get; set; }
		public double MinimumSNRMask { get; set; }

		public ReceiverSettings Clone()
		{
			return new ReceiverSettings(ConnectionName, MinimumElevationAngleMask, MinimumSNRMask);
		}
	}
}
