using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;

namespace Brimeto.MGISSDK.DataCapture
{
    /// <summary>
    /// Represents the callback method for a GNSS position logged into a captured geometry.
    /// </summary>
    public delegate void PositionLoggedPositionEventHandler(GnssPosition position);

    /// <summary>
    /// Starts geometry captures and feeds them the positions of its position source: a running
    /// track logs each new position that meets the required accuracy.
    /// </summary>
    public class CaptureManager
    {
        private IPositionSource _positionSource;
        private CaptureGeometry _currentCapture;

        /// <summary>
        /// Raised for each GNSS position added to a geometry, a single point or a track position.
        /// </summary>
        public event PositionLoggedPositionEventHandler PositionLoggedPosition;

        /// <summary>
        /// Gets or sets the source of the positions that captures take.
        /// </summary>
        public IPositionSource PositionSource
        {
            get { return _positionSource; }
            set
            {
                if (_positionSource != null)
                    _positionSource.NewPosition -= positionSource_NewPosition;
                _positionSource = value;
                if (_positionSource != null)
                    _positionSource.NewPosition += positionSource_NewPosition;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal accuracy in meters a position must meet to be added; null
        /// for none. A position whose accuracy is unknown does not meet it.
        /// </summary>
        public double? RequiredAccuracy { get; set; }

        /// <summary>
        /// Gets or sets the kind of accuracy that RequiredAccuracy names.
        /// </summary>
        public AccuracyType AccuracyType { get; set; }

        /// <summary>
        /// Gets the construction that takes GNSS positions as they come (a running track), or null.
        /// </summary>
        public Construction CurrentGnssConstruction { get; internal set; }

        /// <summary>
        /// Starts capturing a new geometry of the type; a capture still running is cancelled.
        /// </summary>
        public CaptureGeometry StartGeometryCapture(GeometryType geometryType)
        {
            if (_currentCapture != null)
                _currentCapture.Cancel();
            _currentCapture = new CaptureGeometry(this, geometryType);
            return _currentCapture;
        }

        internal void EndGeometryCapture(CaptureGeometry captureGeometry)
        {
            if (_currentCapture == captureGeometry)
                _currentCapture = null;
        }

        internal bool MeetsRequiredAccuracy(GnssPosition position)
        {
            return !RequiredAccuracy.HasValue || position.HorizontalAccuracy <= RequiredAccuracy.Value;
        }

        internal void OnPositionLogged(GnssPosition position)
        {
            PositionLoggedPositionEventHandler handler = PositionLoggedPosition;
            if (handler != null)
                handler(position);
        }

        private void positionSource_NewPosition(GnssPosition position)
        {
            CaptureGeometry capture = _currentCapture;
            if (capture != null && CurrentGnssConstruction != null && MeetsRequiredAccuracy(position))
                capture.AddTrackPosition(position);
        }
    }
}
