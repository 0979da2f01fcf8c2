/*
 * Checks CoordinateSystemManager and CoordinateSystem against the coordinate system database that
 * the class fixture points the machine registry at. The tests cover lookups of sites, zone groups,
 * zones and datums, and transforms between WGS 1984 and UTM zone 33 North grid coordinates in
 * meters and US survey feet. They also cover a latitude and longitude system that passes positions
 * through. Tests that point the registry elsewhere, at a temporary database or at none, put the
 * fixture's file back in a finally block so later tests in the class still find it.
 */
using System;
using System.IO;
using Brimeto.MGISSDK.CoordinateSystems;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class CoordinateSystemTests : IClassFixture<CoordinateSystemDatabaseFixture>
    {
        // Vienna on UTM zone 33 North (WGS 1984): easting and northing worked out with the
        // Krueger series of the Transverse Mercator projection, to 0.1 mm.
        private static readonly Coordinate Wgs84Point = new Coordinate(16.3738, 48.2082, 200.0);
        private const double Easting = 602065.2074;
        private const double Northing = 5340353.5943;

        private readonly CoordinateSystemDatabaseFixture _database;

        public CoordinateSystemTests(CoordinateSystemDatabaseFixture database)
        {
            // The fixture is shared by all tests of the class; its DatabaseFile is the value the
            // registry is reset to.
            _database = database;
        }

        [Fact]
        public void ManagerListsTheDatabaseSitesZoneGroupsAndZones()
        {
            using (CoordinateSystemManager manager = new CoordinateSystemManager())
            {
                Assert.True(manager.IsValid());
                // The fixture's database has one site, zone group, zone and datum, so each list
                // holds a single entry.
                Assert.Equal(new[] { "Vienna" }, manager.GetSites());
                Assert.Equal(new[] { "UTM" }, manager.GetZoneGroups());
                Assert.Equal(new[] { "33 North" }, manager.GetZones("UTM"));
                Assert.Equal(new[] { "WGS 1984" }, manager.GetDatums());
                Assert.Equal("UTM", manager.GetDefinedZoneGroupForSite("Vienna"));
                Assert.Equal("33 North", manager.GetDefinedZoneForSite("Vienna"));
                Assert.Equal("WGS 1984", manager.GetDefinedDatumForSite("Vienna"));
            }
        }

        [Fact]
        public void ZoneSystemTransformsWgs84ToGridAndBack()
        {
            using (CoordinateSystemManager manager = new CoordinateSystemManager())
            using (CoordinateSystem system = manager.GetCoordinateSystem("U:UTM 33", null, "UTM", "33 North", null, null, false,
                AngleUnits.Degrees, DistanceUnits.Meters, DistanceUnits.Meters))
            {
                Assert.True(system.IsValid);
                Assert.False(system.IsLatitudeLongitudeSystem);
                Assert.Equal("UTM, 33 North, WGS 1984", system.Description);

                Coordinate grid = system.TransformFromWgs84(Wgs84Point);
                // Grid values must match the reference to 1 mm, and Z passes through unchanged.
                Assert.Equal(Easting, grid.X, 0.001);
                Assert.Equal(Northing, grid.Y, 0.001);
                Assert.Equal(200.0, grid.Z, 0.001);

                Coordinate back = system.TransformToWgs84(grid);
                // The round trip must return the same longitude and latitude to 1e-9 degrees.
                Assert.Equal(Wgs84Point.X, back.X, 1e-9);
                Assert.Equal(Wgs84Point.Y, back.Y, 1e-9);
                Assert.Equal(Wgs84Point.Z, back.Z, 0.001);
            }
        }

        [Fact]
        public void SiteSystemReportsItsZoneAndGivesGridInItsUnits()
        {
            using (CoordinateSystemManager manager = new CoordinateSystemManager())
            using (CoordinateSystem system = manager.GetCoordinateSystem("U:Vienna", "Vienna", null, null, null, null, false,
                AngleUnits.Degrees, DistanceUnits.USSurveyFeet, DistanceUnits.Meters))
            {
                Assert.True(system.IsASite);
                Assert.Equal("Vienna, UTM, 33 North, WGS 1984", system.Description);
                Assert.Equal(DistanceUnits.USSurveyFeet, system.CoordinateUnits);

                // A position without Z gives a grid point without Z.
                Coordinate grid = system.TransformFromWgs84(new Coordinate(Wgs84Point.X, Wgs84Point.Y));
                Assert.False(grid.HasZ);
                // One US survey foot is 1200/3937 m, so meters times 3937/1200 gives feet: the
                // easting becomes about 1975275.60 ft, and 0.003 ft is about 1 mm.
                Assert.Equal(Easting * 3937.0 / 1200.0, grid.X, 0.003);
                Assert.Equal(Northing * 3937.0 / 1200.0, grid.Y, 0.003);
            }
        }

        [Fact]
        public void LatLongSystemPassesWgs84PositionsThrough()
        {
            using (CoordinateSystemManager manager = new CoordinateSystemManager())
            using (CoordinateSystem system = new CoordinateSystem("S:WGS84", manager.GetLatLongWgs84CSIB()))
            {
                Assert.True(system.IsLatitudeLongitudeSystem);
                Assert.Equal(CoordinateSystem.LatitudeLongitudeSystemName + ", WGS 1984", system.Description);

                Coordinate angular = system.TransformFromWgs84(Wgs84Point);
                Assert.Equal(Wgs84Point.X, angular.X, 1e-9);
                Assert.Equal(Wgs84Point.Y, angular.Y, 1e-9);
                // Angles and height must come back unchanged.
                Assert.Equal(Wgs84Point.Z, angular.Z, 1e-6);
            }
        }

        [Fact]
        public void UnknownSiteGivesNoSystem()
        {
            using (CoordinateSystemManager manager = new CoordinateSystemManager())
            {
                // An unknown site gives null rather than throwing.
                Assert.Null(manager.GetCoordinateSystem("U:Nowhere", "Nowhere", null, null, null, null, false,
                    AngleUnits.Degrees, DistanceUnits.Meters, DistanceUnits.Meters));
                // A failed lookup gives an empty string, not null.
                Assert.Equal("", manager.GetDefinedZoneForSite("Nowhere"));
                // A failed lookup after a found one gives nothing either, not the site or zone found before.
                Assert.Equal("33 North", manager.GetDefinedZoneForSite("Vienna"));
                Assert.Equal("", manager.GetDefinedZoneForSite("Nowhere"));
                Assert.Equal("WGS 1984", manager.GetDefinedDatumForZone("UTM", "33 North"));
                Assert.Equal("", manager.GetDefinedDatumForZone("UTM", "Nowhere"));
                // Both the zone group and the zone must be found; a known zone name under an
                // unknown group gives nothing.
                Assert.Equal("", manager.GetDefinedDatumForZone("Nowhere", "33 North"));
            }
        }

        [Fact]
        public void ZoneIsLookedUpInTheGroupAskedForAfterItsZonesAreListed()
        {
            // Two zone groups, each with a zone "33 North" on its own datum.
            string file = Path.Combine(Path.GetTempPath(), "mgissdk-csd-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, new[]
            {
                "datum\tWGS 1984\tWorld Geodetic System 1984\t6378137\t6356752.314245",
                "datum\tETRS 1989\tGeodetic Reference System 1980\t6378137\t6356752.314140",
                "zonegroup\tUTM",
                "zone\tUTM\t33 North\tWGS 1984\tTransverseMercator\t0\t15\t0.9996\t500000\t0",
                "zonegroup\tETRS",
                "zone\tETRS\t33 North\tETRS 1989\tTransverseMercator\t0\t15\t0.9996\t500000\t0",
            });
            CoordinateSystemManager manager;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CoordinateSystemDatabaseFixture.ShareKey))
                    key.SetValue(CoordinateSystemDatabaseFixture.DatabaseValue, file);
                // The manager is built while the registry points at the temporary file.
                manager = new CoordinateSystemManager();
            }
            finally
            {
                // The registry and the file are restored before any lookup, so the assertions
                // below pass only if the constructor has already read the whole database.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CoordinateSystemDatabaseFixture.ShareKey))
                    key.SetValue(CoordinateSystemDatabaseFixture.DatabaseValue, _database.DatabaseFile);
                File.Delete(file);
            }
            using (manager)
            {
                // UTM's zone 33 North is on WGS 1984, so asking ETRS for the same zone name must
                // not return the datum of the first match.
                Assert.Equal("WGS 1984", manager.GetDefinedDatumForZone("UTM", "33 North"));
                Assert.Equal(new[] { "33 North" }, manager.GetZones("ETRS"));
                // ETRS is listed first and then asked for its zone, which must give ETRS 1989.
                Assert.Equal("ETRS 1989", manager.GetDefinedDatumForZone("ETRS", "33 North"));
            }
        }

        [Fact]
        public void ManagerWithoutDatabaseIsInvalidAndBuildsNoBlock()
        {
            // Removes the database setting so the manager finds none.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CoordinateSystemDatabaseFixture.ShareKey))
                key.DeleteValue(CoordinateSystemDatabaseFixture.DatabaseValue, false);
            try
            {
                using (CoordinateSystemManager manager = new CoordinateSystemManager())
                {
                    Assert.False(manager.IsValid());
                    // Assert.Throws requires exactly System.Exception, not a derived type.
                    Assert.Throws<Exception>(() => manager.GetCSIB(null, "UTM", "33 North", null, null, false,
                        AngleUnits.Degrees, DistanceUnits.Meters, DistanceUnits.Meters));
                }
            }
            finally
            {
                // Puts the fixture's file back for the other tests of the class.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CoordinateSystemDatabaseFixture.ShareKey))
                    key.SetValue(CoordinateSystemDatabaseFixture.DatabaseValue, _database.DatabaseFile);
            }
        }
    }
}
