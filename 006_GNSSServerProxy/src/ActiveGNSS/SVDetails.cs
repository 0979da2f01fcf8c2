/*
 * Describes one satellite: its number and system, elevation and azimuth, flags for tracking, use,
 * health and ephemeris, its IODE, and an SNRs array.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
	public class SVDetails
	{
		public SVDetails()
		{
			SatelliteNumber = -1;
			System = SystemType.SystemType_Unknown;
			Elevation = 0.0;
			Azimuth = 0.0;
			IsTracked = false;
			IsUsed = false;
			IsDisabled = false;
			IsSBAS = false;
			IsHealthy = false;
			HasEphemeris = false;
			IODE = 0;
			SNRs = null;
		}

		public int SatelliteNumber { get; set; }
		public SystemType System { get; set; }
		public double Elevation { get; set; }
		public double Azimuth { get; set; }
		public bool IsTracked { get; set; }
		public bool IsUsed { get; set; }
		public bool IsDisabled { get; set; }
		public bool IsSBAS { get; set; }
		public bool IsHealthy { get; set; }
		public bool HasEphemeris { get; set; }
		public int IODE { get; set; }
		/// <summary>
		/// Typed as the untyped System.Array, so readers must know the element type; it stays null
		/// until it is set.
		/// </summary>
		public Array SNRs { get; set; }
	}
}
