using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.DataCapture
{
    /// <summary>
    /// Represents the callback method for a change of a captured geometry; incremental is true
    /// when only one coordinate was appended at the end.
    /// </summary>
    public delegate void CaptureGeometryChangedEventHandler(object sender, bool incremental);

    /// <summary>
    /// A geometry being captured from GNSS positions and map taps, kept as a list of
    /// constructions. Coordinates are longitude (X) and latitude (Y) in radians with the height
    /// as Z. Track positions arrive on the position source's thread, so the constructions are
    /// changed and read under a lock and Changed is raised outside it.
    /// </summary>
    public class CaptureGeometry
    {
        private readonly CaptureManager _captureManager;
        private readonly object _lock = new object();
        private List<Construction> _constructions = new List<Construction>();
        private List<Construction> _checkPoint = new List<Construction>();
        private TrackConstruction _track;

        public event CaptureGeometryChangedEventHandler Changed;

        internal CaptureGeometry(CaptureManager captureManager, GeometryType geometryType)
        {
            _captureManager = captureManager;
            GeometryType = geometryType;
        }

        public GeometryType GeometryType { get; private set; }

        public bool ChangedSinceLastCheckPoint { get; private set; }

        /// <summary>
        /// Gets a copy of the list of constructions, in the order they were made.
        /// </summary>
        public List<Construction> Constructions
        {
            get { lock (_lock) return new List<Construction>(_constructions); }
        }

        /// <summary>
        /// Gets the geometry of all the positions; a point takes the last one.
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                Geometry geometry = Geometry.Create(GeometryType);
                geometry.SetCoordinates(GeometryPositions().Select(p => new Coordinate(p.Longitude, p.Latitude, p.Height)).ToList());
                return geometry;
            }
        }

        /// <summary>
        /// Gets the average and worst accuracies of the geometry's positions that have one; null
        /// where none has.
        /// </summary>
        public EstimatedAccuracy FeatureAccuracy
        {
            get
            {
                List<Wgs84Position> positions = GeometryPositions();
                List<double> horizontal = positions.Where(p => p.HorizontalAccuracy.HasValue).Select(p => p.HorizontalAccuracy.Value).ToList();
                List<double> vertical = positions.Where(p => p.VerticalAccuracy.HasValue).Select(p => p.VerticalAccuracy.Value).ToList();
                return new EstimatedAccuracy
                {
                    AverageHorizontal = horizontal.Count > 0 ? horizontal.Average() : (double?)null,
                    WorstHorizontal = horizontal.Count > 0 ? horizontal.Max() : (double?)null,
                    AverageVertical = vertical.Count > 0 ? vertical.Average() : (double?)null,
                    WorstVertical = vertical.Count > 0 ? vertical.Max() : (double?)null
                };
            }
        }

        /// <summary>
        /// Adds the position source's current position: the point itself, or a vertex of a line
        /// or area.
        /// </summary>
        public AddPointResult AddSinglePoint()
        {
            IPositionSource positionSource = _captureManager.PositionSource;
            GnssPosition position = positionSource != null && positionSource.ReceivingPositions ? positionSource.MostRecentPosition : null;
            if (position == null)
                return AddPointResult.NoPosition;
            if (!_captureManager.MeetsRequiredAccuracy(position))
                return AddPointResult.FailedAccuracyTest;

            bool incremental = AddSingle(ToWgs84Position(position));
            _captureManager.OnPositionLogged(position);
            OnChanged(incremental);
            return AddPointResult.Success;
        }

        /// <summary>
        /// Adds a position (a map tap) as a vertex.
        /// </summary>
        public void AddGISCoordinate(Wgs84Position position)
        {
            OnChanged(AddSingle(position));
        }

        /// <summary>
        /// Makes the position the geometry's only one.
        /// </summary>
        public void SetGISCoordinate(Wgs84Position position)
        {
            var construction = new Construction(true);
            construction.Positions.Add(position);
            lock (_lock)
                _constructions = new List<Construction> { construction };
            OnChanged(false);
        }

        /// <summary>
        /// Appends the positions (an existing geometry) as one construction.
        /// </summary>
        public void InsertGISCoordinates(List<Wgs84Position> positions)
        {
            var construction = new Construction(false);
            construction.Positions.AddRange(positions);
            lock (_lock)
                _constructions.Add(construction);
            OnChanged(false);
        }

        /// <summary>
        /// Replaces the last position (a dragged map point).
        /// </summary>
        public void ReplaceLastGISCoordinate(Wgs84Position position)
        {
            lock (_lock)
            {
                Construction last = _constructions.LastOrDefault(c => c.Positions.Count > 0);
                if (last == null)
                    return;
                last.Positions[last.Positions.Count - 1] = position;
            }
            OnChanged(false);
        }

        /// <summary>
        /// Moves the last position by an offset: bearing in radians clockwise from north,
        /// distances in meters; the offset's accuracies add to the position's.
        /// </summary>
        public void SetPointOffset(double bearing, double bearingAccuracy, double horizontalDistance, double horizontalAccuracy, double verticalDistance, double verticalAccuracy)
        {
            lock (_lock)
            {
                Construction last = _constructions.LastOrDefault(c => c.Positions.Count > 0);
                if (last == null)
                    return;
                Wgs84Position from = last.Positions[last.Positions.Count - 1];
                double distance = horizontalDistance / AngleUtilities.EarthRadius;
                double latitude = Math.Asin(Math.Sin(from.Latitude) * Math.Cos(distance) + Math.Cos(from.Latitude) * Math.Sin(distance) * Math.Cos(bearing));
                double longitude = from.Longitude + Math.Atan2(Math.Sin(bearing) * Math.Sin(distance) * Math.Cos(from.Latitude),
                    Math.Cos(distance) - Math.Sin(from.Latitude) * Math.Sin(latitude));
                double bearingError = horizontalDistance * bearingAccuracy;
                last.Positions[last.Positions.Count - 1] = new Wgs84Position(latitude, AngleUtilities.NormalizeLongitude(longitude), from.Height + verticalDistance)
                {
                    HorizontalAccuracy = from.HorizontalAccuracy.HasValue
                        ? Math.Sqrt(from.HorizontalAccuracy.Value * from.HorizontalAccuracy.Value + horizontalAccuracy * horizontalAccuracy + bearingError * bearingError)
                        : (double?)null,
                    VerticalAccuracy = from.VerticalAccuracy.HasValue
                        ? Math.Sqrt(from.VerticalAccuracy.Value * from.VerticalAccuracy.Value + verticalAccuracy * verticalAccuracy)
                        : (double?)null
                };
            }
            OnChanged(false);
        }

        /// <summary>
        /// Starts logging each position the source reports (that meets the required accuracy)
        /// into a new track.
        /// </summary>
        public void StartTrack()
        {
            EndTrack();
            lock (_lock)
            {
                _track = new TrackConstruction();
                _constructions.Add(_track);
            }
            _captureManager.CurrentGnssConstruction = _track;
        }

        /// <summary>
        /// Stops the track; a track that logged nothing is dropped.
        /// </summary>
        public void EndTrack()
        {
            lock (_lock)
            {
                if (_track == null)
                    return;
                if (_track.Positions.Count == 0)
                    _constructions.Remove(_track);
                _track = null;
            }
            _captureManager.CurrentGnssConstruction = null;
        }

        internal void AddTrackPosition(GnssPosition position)
        {
            lock (_lock)
            {
                if (_track == null)
                    return;
                _track.Positions.Add(ToWgs84Position(position));
            }
            _captureManager.OnPositionLogged(position);
            OnChanged(true);
        }

        public void ClearGeometry()
        {
            lock (_lock)
                _constructions = new List<Construction>();
            OnChanged(false);
        }

        public void SetCheckPoint()
        {
            lock (_lock)
                _checkPoint = _constructions.Select(c => c.Copy()).ToList();
            ChangedSinceLastCheckPoint = false;
        }

        public void RevertToLastCheckPoint()
        {
            EndTrack();
            lock (_lock)
                _constructions = _checkPoint.Select(c => c.Copy()).ToList();
            OnChanged(false);
            ChangedSinceLastCheckPoint = false;
        }

        /// <summary>
        /// Ends the capture, keeping the geometry.
        /// </summary>
        public void End()
        {
            EndTrack();
            _captureManager.EndGeometryCapture(this);
        }

        /// <summary>
        /// Ends the capture and drops the geometry.
        /// </summary>
        public void Cancel()
        {
            EndTrack();
            lock (_lock)
                _constructions = new List<Construction>();
            _captureManager.EndGeometryCapture(this);
        }

        /// <summary>
        /// A point replaces its position; a line or area appends a vertex. Returns whether the
        /// change is incremental.
        /// </summary>
        private bool AddSingle(Wgs84Position position)
        {
            var construction = new Construction(true);
            construction.Positions.Add(position);
            lock (_lock)
            {
                if (GeometryType == GeometryType.Point)
                {
                    _constructions = new List<Construction> { construction };
                    return false;
                }
                _constructions.Add(construction);
                return true;
            }
        }

        private List<Wgs84Position> GeometryPositions()
        {
            lock (_lock)
            {
                List<Wgs84Position> positions = _constructions.SelectMany(c => c.Positions).ToList();
                return GeometryType == GeometryType.Point && positions.Count > 1 ? positions.GetRange(positions.Count - 1, 1) : positions;
            }
        }

        private static Wgs84Position ToWgs84Position(GnssPosition position)
        {
            return new Wgs84Position(position.Latitude, position.Longitude, position.AntennaAdjustedAltitude)
            {
                HorizontalAccuracy = double.IsNaN(position.HorizontalAccuracy) ? (double?)null : position.HorizontalAccuracy,
                VerticalAccuracy = double.IsNaN(position.VerticalAccuracy) ? (double?)null : position.VerticalAccuracy
            };
        }

        private void OnChanged(bool incremental)
        {
            ChangedSinceLastCheckPoint = true;
            CaptureGeometryChangedEventHandler handler = Changed;
            if (handler != null)
                handler(this, incremental);
        }
    }
}
