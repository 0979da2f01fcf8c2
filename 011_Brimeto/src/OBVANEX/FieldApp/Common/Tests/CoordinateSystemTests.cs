using System;
using Brimeto.MGISSDK.CoordinateSystems;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common.Tests
{
	/// <summary>
	/// The developer testing screen's self-test of the coordinate system components: it builds the
	/// coordinate system identification blocks of the lat/long system, of every zone and of every
	/// site in the device's database, and checks that a coordinate goes to WGS 1984 and back.
	/// </summary>
	public static class CoordinateSystemTests
	{
		private const double Tolerance = 0.001;

		public static void RunTests(ITestOutput output)
		{
			try
			{
				using (CoordinateSystemManager manager = new CoordinateSystemManager())
				{
					output.WriteLine("Database valid: {0}", manager.IsValid());
					if (!manager.IsValid())
						return;

					using (CoordinateSystem latLong = new CoordinateSystem("S:WGS84", manager.GetLatLongWgs84CSIB()))
						Check(output, latLong, new Coordinate(0.0, 0.0, 0.0));

					foreach (string zoneGroup in manager.GetZoneGroups())
					{
						foreach (string zone in manager.GetZones(zoneGroup))
						{
							RunTest(output, zoneGroup + ", " + zone, () => manager.GetCoordinateSystem(CoordinateSystem.CreateID(true, zone),
								null, zoneGroup, zone, null, null, false, AngleUnits.Degrees, DistanceUnits.Meters, DistanceUnits.Meters));
						}
					}

					foreach (string site in manager.GetSites())
					{
						RunTest(output, site, () => manager.GetCoordinateSystem(CoordinateSystem.CreateID(false, site),
							site, null, null, null, null, false, AngleUnits.Degrees, DistanceUnits.Meters, DistanceUnits.Meters));
					}
				}
			}
			catch (Exception ex)
			{
				output.WriteLine("FAILED: {0}", ex.Message);
			}
		}

		private static void RunTest(ITestOutput output, string name, Func<CoordinateSystem> create)
		{
			try
			{
				using (CoordinateSystem system = create())
				{
					if (system == null)
					{
						output.WriteLine("FAILED {0}: no coordinate system", name);
						return;
					}
					// A grid coordinate near the false easting, which every zone of the database covers.
					Check(output, system, new Coordinate(500000.0, 5000000.0, 100.0));
				}
			}
			catch (Exception ex)
			{
				output.WriteLine("FAILED {0}: {1}", name, ex.Message);
			}
		}

		private static void Check(ITestOutput output, CoordinateSystem system, Coordinate coordinate)
		{
			Coordinate wgs84 = system.TransformToWgs84(coordinate);
			Coordinate back = system.TransformFromWgs84(wgs84);
			double error = Math.Max(Math.Abs(back.X - coordinate.X), Math.Max(Math.Abs(back.Y - coordinate.Y), Math.Abs(back.Z - coordinate.Z)));
			output.WriteLine("{0} {1}: {2:F3} {3:F3} -> {4:F8} {5:F8} -> {6:F3} {7:F3} ({8:E1})",
				error <= Tolerance && system.IsValid ? "OK" : "FAILED", system.Description,
				coordinate.X, coordinate.Y, wgs84.Y, wgs84.X, back.X, back.Y, error);
		}
	}
}
