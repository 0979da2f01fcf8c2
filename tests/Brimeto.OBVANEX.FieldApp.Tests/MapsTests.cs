/*
 * Drives the application controller end to end through the shared host. A local cloud server
 * supplies a map cache, and a loopback receiver feeds GGA sentences that become positions for
 * navigation and geometry capture. A recorded map page raises the callbacks that the map answers
 * with scripts. Each test calls Host.Start, so all of them share one controller and one settings
 * instance. The Puck helper waits until the app has handled each sent position, and OpenProject
 * builds a project with a one-tile GeoPackage and two features for the map tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Tests;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.FieldApp.Maps;
using Brimeto.OBVANEX.Resources;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Mono.Data.Sqlite;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// Base maps from the cloud stand-in, navigation and geometry capture from a puck's positions,
    /// and the developer testing screen.
    /// </summary>
    [Collection("Host")]
    public class MapsTests
    {
        /// <summary>
        /// Degrees. The GGA sentences and the feature coordinates are built from these, and
        /// positions come back in radians.
        /// </summary>
        private const double Latitude = 48.1173;
        private const double Longitude = 11.5166666667;
        /// <summary>
        /// Converts degrees to radians. A Coordinate holds X = longitude and Y = latitude in
        /// radians, so tests multiply degrees by this and divide results by it.
        /// </summary>
        private const double Radians = Math.PI / 180;

        /// <summary>
        /// A GGA sentence for the position (fix quality 4: about 3 cm; 1: about 5 m).
        /// </summary>
        static string Gga(double latitude, double longitude, int quality)
        {
            // Writes ddmm.mmmmm and dddmm.mmmmm. For 48.1173 the whole degrees give 48 and 0.1173
            // × 60 = 7.038 minutes, so "4807.03800". For 11.5166666667 it gives "011" and
            // "31.00000". The other fields are fixed, and Host.Nmea adds the $ and the checksum.
            return Host.Nmea(string.Format(CultureInfo.InvariantCulture, "GPGGA,123519,{0:00}{1:00.00000},N,{2:000}{3:00.00000},E,{4},08,1.3,545.4,M,46.9,M,1.0,0021",
                (int)latitude, (latitude - (int)latitude) * 60, (int)longitude, (longitude - (int)longitude) * 60, quality));
        }

        /// <summary>
        /// The receiver tests' puck, made the app's position source and connected; it sends the
        /// positions the test hands it and waits until the app has them.
        /// </summary>
        sealed class Puck : PuckTests.LivePuck
        {
            /// <summary>
            /// Holds each position the source raises while Move waits; items are added only between
            /// the subscribe and unsubscribe in Move.
            /// </summary>
            private readonly BlockingCollection<GnssPosition> _positions = new BlockingCollection<GnssPosition>();
            /// <summary>
            /// Holds each ReceivingPositionsChanged value raised during a Move; false values are
            /// skipped until a true one arrives.
            /// </summary>
            private readonly BlockingCollection<bool> _receiving = new BlockingCollection<bool>();

            /// <summary>
            /// The base class pairs the identifier with a loopback socket, makes it the app's
            /// position source and waits until it is connected.
            /// </summary>
            public Puck(string identifier)
                : base(identifier)
            {
            }

            /// <summary>
            /// Sends the position; returns once the app's handlers have taken it and the source
            /// reports receiving positions (it does so after the handlers ran).
            /// </summary>
            public GnssPosition Move(double latitude, double longitude, int quality = 4)
            {
                // Subscribed before the sentence goes out, so the position cannot be raised before
                // anyone listens.
                Source.NewPosition += _positions.Add;
                Source.ReceivingPositionsChanged += _receiving.Add;
                Send(Gga(latitude, longitude, quality));
                // Waits up to ten seconds and fails the test otherwise; the first position raised
                // is the one returned.
                GnssPosition position = Host.Take(_positions);
                // Skips any false notice and ends on the first true one, which the source raises
                // after its handlers ran.
                while (!Host.Take(_receiving)) { }
                // Unsubscribed so that sentences sent outside a Move are not queued here and read
                // by the next one.
                Source.ReceivingPositionsChanged -= _receiving.Add;
                Source.NewPosition -= _positions.Add;
                return position;
            }
        }

        /// <summary>
        /// Supplies the disk figures the app reads through ISystemInformation. Free is static, so
        /// the test can change it while the registered factory keeps returning new instances.
        /// </summary>
        class Disk : ISystemInformation
        {
            /// <summary>
            /// 2^40 bytes unless a test lowers it; the map cache test restores it after the refusal
            /// check.
            /// </summary>
            public static long Free = 1L << 40;
            public long FreeHardDiskSpace { get { return Free; } }
            /// <summary>
            /// 2^41 bytes, twice the default free space.
            /// </summary>
            public long HardDiskCapacity { get { return 1L << 41; } }
        }

        [Fact]
        public void MapCacheNeedsDiskSpaceIsCheckedUnzippedOpenedAndDeletedWhenRemoved()
        {
            Host.Start();
            ApplicationController controller = ApplicationController.Instance;
            // Replaces the registered system information so that the download's disk check reads
            // Disk.Free.
            SimpleIoc.Default.Unregister<ISystemInformation>();
            SimpleIoc.Default.Register<ISystemInformation>(() => new Disk());
            // A fresh copy of the sample server data for each run, under the host's temporary
            // folder, because the test deletes the map cache zip from it.
            string serverData = Path.Combine(Host.Folder, "server-" + Guid.NewGuid().ToString("N"));
            CloudServer.Program.CopyFolder(Path.Combine(Path.GetDirectoryName(typeof(MapsTests).Assembly.Location), "SampleData"), serverData);
            // The zip's length sets the free-space threshold and the size of the cut-off download
            // below.
            byte[] zip = File.ReadAllBytes(Path.Combine(serverData, "mapcaches", "Europe.zip"));
            // Port 0 lets the system pick a free loopback port. The listener stops at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The app builds its server address from these three settings.
            SettingsManager.Instance.ServerScheme = "http";
            SettingsManager.Instance.ServerPath = "127.0.0.1";
            SettingsManager.Instance.ServerPort = port.ToString();
            var results = new BlockingCollection<MapCacheSyncResult>();
            controller.MapCacheDownloader.MapCacheSyncCompleted += results.Add;
            // Where the download lands before it is checked and unzipped.
            string partial = Path.Combine(controller.MapCacheFolder, "Europe.zip");
            // The unzipped GeoPackage that the map opens.
            string package = Path.Combine(controller.MapCacheFolder, "Europe.gpkg");

            using (var server = new CloudServer.Server(serverData, port, "3.1"))
            {
                server.Start();
                LoginError error;
                // The server must accept these credentials for the sync to run.
                Assert.True(controller.AuthenticateUser("advanced.user@example.com", "advanced-pass", out error));
                controller.StartUserSession();
                try
                {
                    // Less free space than twice the map cache (and more): refused.
                    Disk.Free = 2 * zip.Length;
                    // Sync is resumed once; each StartSync(true) then ends in one
                    // MapCacheSyncCompleted result, which the test takes.
                    controller.SyncManager.Resume();
                    controller.SyncManager.StartSync(true);
                    // No cache is added, and the alert begins with the not-enough-space text. The
                    // format is filled with an empty string and trimmed, so only its fixed start
                    // is compared.
                    Assert.Empty(Host.Take(results).MapCachesAdded);
                    Assert.StartsWith(TerraFlexStrings.NotEnoughDiskSpaceFormat("").Trim(), Host.Take(Host.Alerts));
                    // Set back to 2^40 so the later syncs pass the check.
                    Disk.Free = 1L << 40;

                    // A cut-off download whose first bytes are wrong: the rest is fetched, the MD5
                    // doesn't match and the file is dropped.
                    File.WriteAllBytes(partial, Enumerable.Repeat((byte)0xFF, zip.Length / 2).ToArray());
                    // The half-sized file of 0xFF bytes sits where the download goes. The sync
                    // continues from it, the result fails the checksum, and afterwards neither the
                    // zip nor a GeoPackage exists.
                    controller.SyncManager.StartSync(true);
                    Assert.Empty(Host.Take(results).MapCachesAdded);
                    Assert.False(File.Exists(partial));
                    Assert.False(File.Exists(package));

                    // Fetched anew, checked and unzipped; its GeoPackage opens on the map.
                    controller.SyncManager.StartSync(true);
                    // With no partial file left, the full zip is fetched. Exactly one cache, named
                    // Europe, is added, and the zip is gone after unzipping.
                    Assert.Equal("Europe", Host.Take(results).MapCachesAdded.Single().Name);
                    Assert.True(File.Exists(package));
                    Assert.False(File.Exists(partial));

                    // Selects the sample project that lists the Europe cache; its cache is then
                    // marked downloaded and its GeoPackage can serve tiles.
                    controller.SelectProject("Water Network");
                    Assert.True(controller.DataManager.CurrentProject.MapCaches.Single().Downloaded);
                    // The call with 3, 4, 2 returns data with these first four bytes, while 3, 2,
                    // 4 finds no tile.
                    Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, controller.GeoPackageCatalog.GetTile(3, 4, 2).Data.Take(4));
                    Assert.Null(controller.GeoPackageCatalog.GetTile(3, 2, 4));

                    // Removed on the server: deleted on the next sync.
                    controller.GeoPackageCatalog.CloseAll();
                    // The package is closed first so its file can be deleted. Removing the zip
                    // from the server's data drops the cache from what the server offers.
                    File.Delete(Path.Combine(serverData, "mapcaches", "Europe.zip"));
                    controller.SyncManager.StartSync(true);
                    // The deleted file is reported by its full local path.
                    Assert.Equal(package, Host.Take(results).FilesDeleted.Single());
                    Assert.False(File.Exists(package));
                }
                finally
                {
                    controller.MapCacheDownloader.MapCacheSyncCompleted -= results.Add;
                    // Logs off in finally, so the next test starts without a user session even
                    // after a failed assertion.
                    controller.LogOff();
                }
            }
        }

        [Fact]
        public void NavigationToTheSelectedFeatureFollowsThePositions()
        {
            Host.Start();
            ApplicationController controller = ApplicationController.Instance;
            // The puck is the app's position source for the whole test and is disconnected on
            // dispose.
            using (var puck = new Puck("puck-nav"))
            {
                var infos = new BlockingCollection<NavigationInfo>();
                // Queues every navigation update. The test reads the newest one after selecting
                // and takes the next one after a move.
                controller.NavigationController.NavigationInfoChanged += infos.Add;
                try
                {
                    // The hydrant is 0.001° (about 111 m) north of the first position.
                    var hydrant = new Entity { Geometry = new PointGeometry(new Coordinate(Longitude * Radians, (Latitude + 0.001) * Radians)) };
                    // The app has a position before the selection, so selecting yields a distance
                    // at once.
                    puck.Move(Latitude, Longitude);
                    controller.SetSelectedEntity(hydrant, this);
                    // Last reads the newest update without removing any; the queue is emptied
                    // before the next step.
                    NavigationInfo info = infos.Last();
                    // 0.001° of latitude is about 111.19 m. Precision 0 rounds both sides to whole
                    // metres, so 111.2 and 111.19 both give 111.
                    Assert.Equal(111.2, info.Distance, 0);
                    // Bearing is in radians; 0 is due north.
                    Assert.Equal(0.0, info.Bearing, 3);

                    // Then east of it, about 74 m away: it lies to the west.
                    while (infos.TryTake(out info)) { }
                    // Now at the hydrant's latitude and 0.001° east of it.
                    puck.Move(Latitude + 0.001, Longitude + 0.001);
                    info = Host.Take(infos);
                    // 0.001° of longitude shrinks by cos(48.118°) ≈ 0.668, so 111.19 × 0.668 ≈
                    // 74.2 m.
                    Assert.Equal(74.2, info.Distance, 0);
                    // 1.5π radians is 270°, due west.
                    Assert.Equal(1.5 * Math.PI, info.Bearing, 2);

                    // Clearing the selection leaves the navigation info with a NaN distance.
                    controller.SetSelectedEntity(null, this);
                    Assert.True(double.IsNaN(controller.NavigationController.NavigationInfo.Distance));
                }
                finally
                {
                    controller.NavigationController.NavigationInfoChanged -= infos.Add;
                }
            }
        }

        [Fact]
        public void PointLineAndAreaAreCapturedFromPositionsWithinTheAccuracyLimit()
        {
            Host.Start();
            ApplicationController controller = ApplicationController.Instance;
            using (var puck = new Puck("puck-capture"))
            {
                // Readies the controller's geometry collector, which the test then drives
                // directly.
                controller.PrepareForDataCollection();
                GeometryCollector collector = controller.GeometryCollector;
                // Each definition allows 0.5 m horizontal accuracy. Quality 4 fixes (about 3 cm)
                // pass, and quality 1 fixes (about 5 m) are refused.
                Func<GeometryType, EntityDefinition> form = type => new EntityDefinition { Name = type.ToString(), GeometryType = type, HorizontalRealTimeAccuracy = 0.5 };
                EstimatedAccuracy accuracy;

                // A point: the current position is taken when capture starts.
                puck.Move(Latitude, Longitude);
                // For a point, starting capture takes the current position, so the Move must come
                // first.
                collector.StartGeometryCollection(null, form(GeometryType.Point), new EstimatedAccuracy());
                var point = (PointGeometry)collector.End(out accuracy);
                // Compared in radians to nine decimals.
                Assert.Equal(Latitude * Radians, point.Coordinate.Y, 9);
                Assert.Equal(Longitude * Radians, point.Coordinate.X, 9);

                // A line logged as a track; a position worse than the limit is refused with its message.
                collector.StartGeometryCollection(null, form(GeometryType.Line), new EstimatedAccuracy());
                // Track logging: from here on, each accepted position becomes a vertex until
                // EndTrack.
                collector.StartTrack();
                puck.Move(Latitude, Longitude);
                puck.Move(Latitude + 0.0001, Longitude);
                // A quality 1 fix is refused, and the collector shows its accuracy error as the
                // info text.
                puck.Move(Latitude + 0.0002, Longitude + 0.0001, 1);
                Assert.Equal(collector.AccuracyError(), collector.InfoText);
                Assert.True(collector.InfoTextIsError);
                // A good fix at the same latitude ends the track; the refused position left no
                // vertex.
                puck.Move(Latitude + 0.0002, Longitude);
                collector.EndTrack();
                var line = (LineGeometry)collector.End(out accuracy);
                // Converted back to degrees and rounded to six decimals. The refused fix is
                // missing, so three vertices remain.
                Assert.Equal(new[] { Latitude, Latitude + 0.0001, Latitude + 0.0002 }, line.Coordinates.Select(c => Math.Round(c.Y / Radians, 6)));

                // An area from vertices; a vertex at a poor position is refused.
                collector.StartGeometryCollection(null, form(GeometryType.Polygon), new EstimatedAccuracy());
                // Three corners 0.0001° apart, each taken with a good fix.
                foreach (var corner in new[] { Tuple.Create(0.0, 0.0), Tuple.Create(0.0001, 0.0), Tuple.Create(0.0001, 0.0001) })
                {
                    puck.Move(Latitude + corner.Item1, Longitude + corner.Item2);
                    collector.CollectVertex();
                }
                // The fourth corner comes at quality 1. CollectVertex refuses it and shows the
                // message with the 0.5 m limit formatted.
                puck.Move(Latitude, Longitude + 0.0001, 1);
                collector.CollectVertex();
                Assert.Equal(TerraFlexStrings.AccuracyExceedsFormat(collector.FormatAccuracy(0.5)), collector.InfoText);
                Assert.Equal(3, collector.GeometryPointCount);
                // Three vertices still make a valid area.
                Assert.True(collector.End(out accuracy).IsValid);
            }
        }

        [Fact]
        public void DeveloperTestingScreenShowsTheCoordinateSystemChecks()
        {
            Host.Start();
            // The fixture supplies the coordinate system database that the screen's checks read.
            using (new CoordinateSystemDatabaseFixture())
            {
                var screen = new DeveloperTestingViewModel();
                var lines = new BlockingCollection<string>();
                // Each property change records the whole console text, so the last item taken
                // holds everything written so far.
                screen.PropertyChanged += (sender, e) => lines.Add(screen.ConsoleOutput);

                // Starts the checks; their output arrives through PropertyChanged.
                screen.Initialize(null);

                string output;
                // Takes texts until one contains the end marker, and fails after ten seconds
                // without a change.
                do output = Host.Take(lines); while (!output.Contains("Ended Tests"));
                Assert.Contains("Database valid: True", output);
                Assert.Contains("OK Latitude/Longitude", output);
                Assert.Contains("OK UTM, 33 North, WGS 1984", output);
                Assert.Contains("OK Vienna, UTM, 33 North, WGS 1984", output);
                Assert.DoesNotContain("FAILED", output);
            }
        }

        /// <summary>
        /// The map page: records the scripts it is handed; the test raises its callbacks.
        /// </summary>
        class RecordingPage : IJavaScriptHost
        {
            /// <summary>
            /// Every script the map has run through InvokeScript, in order.
            /// </summary>
            public readonly List<string> Scripts = new List<string>();

            public event JavaScriptCallbackEventHandler Callback;

            public string InvokeScript(string script)
            {
                Scripts.Add(script);
                // The map gets an empty reply for every script.
                return string.Empty;
            }

            /// <summary>
            /// Clears the recorded scripts, raises the callback with the URL, and returns a copy of
            /// the scripts the map ran in answer. The event runs its handlers on this thread before
            /// returning.
            /// </summary>
            public List<string> Raise(string url)
            {
                Scripts.Clear();
                Callback(url);
                return Scripts.ToList();
            }
        }

        /// <summary>
        /// Wraps an action so model.Dispose can sit in a using. With the nested usings, the map is
        /// disposed before the model.
        /// </summary>
        sealed class Disposer : IDisposable
        {
            private readonly Action _dispose;
            public Disposer(Action dispose) { _dispose = dispose; }
            public void Dispose() { _dispose(); }
        }

        class RecordingNavigation : INavigationService
        {
            public readonly List<string> Keys = new List<string>();
            /// <summary>
            /// The last key navigated to; GoBack leaves it unchanged.
            /// </summary>
            public string CurrentPageKey { get { return Keys.LastOrDefault(); } }
            public void GoBack() { }
            public void NavigateTo(string pageKey) { Keys.Add(pageKey); }
            public void NavigateTo(string pageKey, object parameter) { Keys.Add(pageKey); }
        }

        /// <summary>
        /// A project of the sample (hydrants and valves) under a new id, with a hydrant and a valve
        /// in its default job and a downloaded map cache holding one tile (zoom 3, column 4, row 2).
        /// </summary>
        static Project OpenProject(out Entity hydrant, out Entity valve)
        {
            ApplicationController controller = ApplicationController.Instance;
            Project project;
            // Loads the sample project's definition from the test output folder.
            using (var stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(typeof(MapsTests).Assembly.Location),
                "SampleData", "projects", "6f1f7a2e-0001-4c5e-9a10-000000000001", "Project.xml")))
                project = Project.Load(stream);
            // A new id and name, so each call stores a separate project with its own package file.
            project.ID = Guid.NewGuid();
            project.Name = "Map " + project.ID;
            // The GeoPackage is named by the project id and placed in the controller's map cache
            // folder.
            string package = Path.Combine(controller.MapCacheFolder, project.ID + ".gpkg");
            using (var connection = new SqliteConnection("Data Source=" + package))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // A minimal set of tables: a contents row naming the tiles table, an 8 × 8
                    // matrix at zoom 3, and one tile at column 4, row 2 with four bytes of data.
                    command.CommandText =
                        "CREATE TABLE gpkg_contents (table_name TEXT PRIMARY KEY, data_type TEXT NOT NULL);" +
                        "CREATE TABLE gpkg_tile_matrix (table_name TEXT, zoom_level INTEGER, matrix_width INTEGER, matrix_height INTEGER);" +
                        "CREATE TABLE tiles (id INTEGER PRIMARY KEY, zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB);" +
                        "INSERT INTO gpkg_contents VALUES ('tiles', 'tiles');" +
                        "INSERT INTO gpkg_tile_matrix VALUES ('tiles', 3, 8, 8);" +
                        "INSERT INTO tiles (zoom_level, tile_column, tile_row, tile_data) VALUES (3, 4, 2, x'89504E47');";
                    command.ExecuteNonQuery();
                }
            }
            // Already marked downloaded, with the local path, so nothing is fetched.
            project.MapCaches.Add(new MapCache { GlobalId = project.ID.ToString(), Name = "base", FileName = "base.zip", LocalFileName = package, Downloaded = true });
            MapCacheFilter filter = SettingsManager.Instance.MapCacheFilter;
            // Makes the cache id visible. The filter is assigned back through the setter so the
            // settings manager holds the change.
            filter.VisibleMapCacheIds.Add(project.ID.ToString());
            SettingsManager.Instance.MapCacheFilter = filter;
            // Stored, then selected by name; the selection makes its default job current.
            controller.DataManager.StoreProject(project);
            controller.SelectProject(project.Name);

            Job job = controller.DataManager.CurrentJob;
            hydrant = job.CreateNewEntity(project.EntityDefinitions[0]);
            // Both features lie on latitude 48.2082, 0.001° of longitude apart; the hydrant is at
            // 16.3738 and the valve at 16.3748.
            hydrant.Geometry = new PointGeometry(new Coordinate(16.3738 * Radians, 48.2082 * Radians));
            controller.StoreEntity(job, hydrant, true);
            valve = job.CreateNewEntity(project.EntityDefinitions[1]);
            valve.Geometry = new PointGeometry(new Coordinate(16.3748 * Radians, 48.2082 * Radians));
            controller.StoreEntity(job, valve, true);
            return project;
        }

        [Fact]
        public void MapIsSetUpAnswersTilesAndSelectsTheClickedFeature()
        {
            Host.Start();
            ApplicationController controller = ApplicationController.Instance;
            // Gives the controller a position source if no earlier test left one.
            if (controller.PositionSource == null)
                controller.PositionSource = new BranelorPositionSource();
            var navigation = new RecordingNavigation();
            // Replaces navigation so that an info window click can be checked by its page key.
            SimpleIoc.Default.Unregister<INavigationService>();
            SimpleIoc.Default.Register<INavigationService>(() => navigation);
            var page = new RecordingPage();
            MapModel model = new MapModel();
            using (new Disposer(model.Dispose))
            using (var map = new LeafletMap(page, model))
            {
                Entity hydrant, valve;
                OpenProject(out hydrant, out valve);

                // mapReady makes the map send its whole setup: density, strings, provider, a layer
                // per definition and a feature per stored entity.
                List<string> setup = page.Raise("callback://mapReady");
                Assert.Contains("javascript:setScreenDensity(1)", setup);
                Assert.Contains("javascript:ShowMap();", setup);
                Assert.Contains(setup, s => s.StartsWith("javascript:LocaliseStrings(", StringComparison.Ordinal));
                Assert.Contains(setup, s => s.StartsWith("javascript:UseMapProvider(", StringComparison.Ordinal));
                Assert.Contains(setup, s => s.StartsWith("javascript:addPointLayer('Hydrant'", StringComparison.Ordinal));
                Assert.Contains(setup, s => s.StartsWith("javascript:addPointFeature(", StringComparison.Ordinal) && s.Contains(hydrant.ID.ToString()));
                Assert.Contains(setup, s => s.StartsWith("javascript:addPointFeature(", StringComparison.Ordinal) && s.Contains(valve.ID.ToString()));

                // A tile the package holds comes back as data in the dequeue call. A request
                // naming no stored tile gets the call with no argument.
                Assert.Equal(new[] { "javascript:SyncCallbackDequeue('iVBORw==');" }, page.Raise("callback://requestTile/2/4/3"));
                Assert.Equal(new[] { "javascript:SyncCallbackDequeue();" }, page.Raise("callback://requestTile/4/2/3"));

                // The page shows 400 x 400 pixels around the features; a click beside the valve selects it.
                model.MapSize = new Size(400, 400);
                model.MapClickTolerance = 10;
                // Centre 48.2082, 16.3743 at zoom 18, followed by two corners. The centre is the
                // corners' midpoint, and both features lie inside.
                page.Raise("callback://mapMoveEnd/48.2082/16.3743/18/48.2072/16.3753/48.2092/16.3733");
                // About 1 m from the valve at 16.3748 and much farther from the hydrant, so only
                // the valve is within tolerance.
                List<string> click = page.Raise("callback://mapClick/48.20821/16.37481");
                Assert.Same(valve, controller.SelectedEntity);
                Assert.Contains(click, s => s.StartsWith("javascript:selectFeature", StringComparison.Ordinal) && s.Contains(valve.ID.ToString()));
                // A click far from both features clears the selection.
                page.Raise("callback://mapClick/48.2090/16.3740");
                Assert.Null(controller.SelectedEntity);

                // Clicking a feature's info window opens its inspection list.
                page.Raise("callback://infoWindowClick/" + hydrant.ID);
                Assert.Equal("FIInspectionListView", navigation.CurrentPageKey);

                // A feature edited in its form is redrawn where it now is.
                page.Scripts.Clear();
                // Moved to 48.2080, 16.3740. Storing it updates the existing feature rather than
                // adding another.
                hydrant.Geometry = new PointGeometry(new Coordinate(16.3740 * Radians, 48.2080 * Radians));
                controller.StoreEntity(controller.DataManager.CurrentJob, hydrant, false);
                Assert.Contains(page.Scripts, s => s.StartsWith("javascript:UpdateExistingFeature('" + hydrant.ID + "',true,", StringComparison.Ordinal) && s.Contains("48.208"));

                // One whose geometry the form clears keeps its feature without one: the extents
                // are those of the valve alone.
                hydrant.Geometry = null;
                // Stored without geometry, the feature stays, but the extents shrink to the
                // valve's single point, so their width is zero.
                controller.StoreEntity(controller.DataManager.CurrentJob, hydrant, false);
                // The extents are in degrees, unlike the entity's radians.
                Assert.True(model.Extents.Contains(new Coordinate(16.3748, 48.2082)));
                Assert.Equal(0.0, model.Extents.Width);
            }
        }

        [Fact]
        public void MapHidesFilteredLayersDigitizesClicksAndStopsKeepingThePositionInViewWhenMovedAway()
        {
            Host.Start();
            ApplicationController controller = ApplicationController.Instance;
            // Its positions drive the keep-in-view checks below.
            using (var puck = new Puck("puck-map"))
            {
                var page = new RecordingPage();
                MapModel model = new MapModel();
                using (new Disposer(model.Dispose))
                using (var map = new LeafletMap(page, model))
                {
                    Entity hydrant, valve;
                    Project project = OpenProject(out hydrant, out valve);
                    page.Raise("callback://mapReady");
                    var ratios = new List<string>();
                    // Records each ratio the model raises as Of/Total.
                    model.FilteredRatioChanged += ratio => ratios.Add(ratio.Of + "/" + ratio.Total);

                    // Valves hidden: the page hides exactly the valve, the hydrant stays.
                    var filters = SettingsManager.Instance.ProjectFilterList;
                    // Hides the valve's definition in this project only.
                    filters.Add(new ProjectFilter { ProjectId = project.ID, HiddenFeatureIds = { valve.DefinitionID } });
                    page.Scripts.Clear();
                    // Assigning the list back makes the map apply the filter and hide the valve's
                    // feature.
                    SettingsManager.Instance.ProjectFilterList = filters;
                    Assert.Contains("javascript:exclusivelyHideFeatures(['" + valve.ID + "']);", page.Scripts);
                    Assert.False(model.Layers["Valve"].Features.Single().Visible);
                    Assert.True(model.Layers["Hydrant"].Features.Single().Visible);
                    Assert.Equal("1/2", ratios.Last());

                    // The position kept in view: a move of the map that still shows it keeps that;
                    // one that leaves it outside ends it.
                    model.MapSize = new Size(400, 400);
                    // The view starts following the position.
                    SettingsManager.Instance.KeepMyLocationInView = true;
                    puck.Move(48.2082, 16.3738);
                    // The view spans 48.2072–48.2092 by 16.3728–16.3748 and holds the puck at
                    // 48.2082, 16.3738, so following stays on.
                    page.Raise("callback://mapMoveEnd/48.2082/16.3738/18/48.2072/16.3748/48.2092/16.3728");
                    Assert.True(SettingsManager.Instance.KeepMyLocationInView);
                    // A view about 0.1° away leaves the position outside, and that turns the
                    // setting off.
                    page.Raise("callback://mapMoveEnd/48.3082/16.4738/18/48.3072/16.4748/48.3092/16.4728");
                    Assert.False(SettingsManager.Instance.KeepMyLocationInView);

                    // Capture mode: taps on the map become the line's vertices.
                    controller.PrepareForDataCollection();
                    GeometryCollector collector = controller.GeometryCollector;
                    // A line definition puts the model in line capture mode.
                    collector.StartGeometryCollection(null, new EntityDefinition { Name = "Pipe", GeometryType = GeometryType.Line }, new EstimatedAccuracy());
                    Assert.Equal(MapMode.LineCapture, model.Mode);
                    // From here on, map clicks add vertices instead of selecting features.
                    collector.StartDigitizing();
                    page.Raise("callback://mapClick/48.2082/16.3738");
                    // The second vertex is the first that makes a line, so a polyline is drawn.
                    List<string> drawn = page.Raise("callback://mapClick/48.2092/16.3738");
                    Assert.Contains(drawn, s => s.StartsWith("javascript:addPolylineFeature(", StringComparison.Ordinal));
                    EstimatedAccuracy accuracy;
                    var line = (LineGeometry)collector.End(out accuracy);
                    // The two clicked latitudes, back in degrees and rounded to six decimals.
                    Assert.Equal(new[] { 48.2082, 48.2092 }, line.Coordinates.Select(c => Math.Round(c.Y / Radians, 6)));
                    // Clears the filters, because a reused host keeps its settings for the next
                    // test.
                    SettingsManager.Instance.ProjectFilterList = new List<ProjectFilter>();
                }
            }
        }
    }
}
