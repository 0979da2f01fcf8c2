/*
 * Checks that CaptureManager builds line and area geometries from GNSS positions.
 * ReplayPositionSource raises the receiving-positions change on its first report, then a new
 * position with height 100 and the given horizontal accuracy, so each test controls exactly which
 * positions the manager sees. The constructor links a fresh source and manager for every test,
 * with a required accuracy of 1.0 of the real-time type, and collects each position the manager
 * logs.
 */
using System.Collections.Generic;
using Brimeto.MGISSDK.DataCapture;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class CaptureTests
    {
        private class ReplayPositionSource : PositionSourceBase
        {
            public override void Connect() { OnConnectionStateChanged(ConnectionState.Connected); }
            public override void Disconnect() { OnConnectionStateChanged(ConnectionState.Disconnected); }

            public void Report(double latitude, double longitude, double horizontalAccuracy)
            {
                if (!ReceivingPositions)
                    OnReceivingPositionsChanged(true);
                OnNewPosition(new GnssPosition(latitude, longitude, 100) { HorizontalAccuracy = horizontalAccuracy });
            }
        }

        private readonly ReplayPositionSource _source = new ReplayPositionSource();
        private readonly CaptureManager _manager = new CaptureManager();
        private readonly List<GnssPosition> _logged = new List<GnssPosition>();

        public CaptureTests()
        {
            _manager.PositionSource = _source;
            _manager.RequiredAccuracy = 1.0;
            _manager.AccuracyType = AccuracyType.RealTime;
            _manager.PositionLoggedPosition += _logged.Add;
        }

        [Fact]
        public void TrackLogsALineFromPositionsThatMeetTheRequiredAccuracy()
        {
            CaptureGeometry capture = _manager.StartGeometryCapture(GeometryType.Line);
            var changes = new List<bool>();
            capture.Changed += (sender, incremental) => changes.Add(incremental);
            capture.StartTrack();
            Assert.IsType<TrackConstruction>(_manager.CurrentGnssConstruction);

            // Accuracies 0.5 and 0.8 meet the 1.0 requirement and 3.0 does not; the report after
            // EndTrack arrives once the track has stopped.
            _source.Report(0.1, 0.2, 0.5);
            _source.Report(0.1001, 0.2, 3.0);
            _source.Report(0.1002, 0.2, 0.8);
            capture.EndTrack();
            _source.Report(0.1003, 0.2, 0.5);

            Assert.Null(_manager.CurrentGnssConstruction);
            Geometry line = capture.Geometry;
            Assert.IsType<LineGeometry>(line);
            // Coordinates hold longitude as X and latitude as Y, so the first and third reports
            // become the two line vertices.
            Assert.Equal(new[] { new Coordinate(0.2, 0.1, 100), new Coordinate(0.2, 0.1002, 100) }, line.GetCoordinates());
            // One incremental change is expected per accepted position.
            Assert.Equal(new[] { true, true }, changes);
            Assert.Equal(2, _logged.Count);
            // The worst of the two accepted accuracies, 0.5 and 0.8.
            Assert.Equal(0.8, capture.FeatureAccuracy.WorstHorizontal);
            Assert.False(Assert.Single(capture.Constructions).IsSinglePosition);
        }

        [Fact]
        public void AreaVerticesComeFromTheCurrentPositionAndRevertToTheCheckPoint()
        {
            CaptureGeometry capture = _manager.StartGeometryCapture(GeometryType.Area);
            // Before any report there is no current position to add.
            Assert.Equal(AddPointResult.NoPosition, capture.AddSinglePoint());

            _source.Report(0.1, 0.2, 0.4);
            Assert.Equal(AddPointResult.Success, capture.AddSinglePoint());
            _source.Report(0.1, 0.2001, 0.6);
            Assert.Equal(AddPointResult.Success, capture.AddSinglePoint());
            _source.Report(0.1001, 0.2001, 2.0);
            // 2.0 exceeds the required 1.0, so the vertex is refused, and two vertices leave the
            // area invalid.
            Assert.Equal(AddPointResult.FailedAccuracyTest, capture.AddSinglePoint());
            Assert.False(capture.Geometry.IsValid);

            // A coordinate added directly completes the area with three vertices and is not
            // logged.
            capture.AddGISCoordinate(new Wgs84Position(0.1001, 0.2, 0));
            capture.SetCheckPoint();
            Geometry area = capture.Geometry;
            Assert.IsType<PolygonGeometry>(area);
            Assert.True(area.IsValid);
            Assert.Equal(3, area.GetCoordinates().Count);
            // The average of the two GNSS vertices, (0.4 + 0.6) / 2 = 0.5; the directly added
            // coordinate does not enter it.
            Assert.Equal(0.5, capture.FeatureAccuracy.AverageHorizontal.Value, 9);
            Assert.Equal(2, _logged.Count);

            capture.ClearGeometry();
            Assert.True(capture.ChangedSinceLastCheckPoint);
            capture.RevertToLastCheckPoint();
            Assert.Equal(area.GetCoordinates(), capture.Geometry.GetCoordinates());
            // After the revert, the third vertex's construction still counts as a single position.
            Assert.True(capture.Constructions[2].IsSinglePosition);
        }
    }
}
