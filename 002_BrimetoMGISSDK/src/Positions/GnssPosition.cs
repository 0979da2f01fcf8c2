namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// A position reported by a GNSS receiver. Latitude and longitude are in radians, heights and
    /// accuracies in meters; a value the receiver did not report is NaN.
    /// </summary>
    public class GnssPosition
    {
        public GnssPosition(double latitude, double longitude, double altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
            AntennaAdjustedAltitude = altitude;
            Heading = double.NaN;
            Speed = double.NaN;
            HorizontalAccuracy = double.NaN;
            VerticalAccuracy = double.NaN;
            HDOP = float.NaN;
            PDOP = float.NaN;
            GPSTime = double.NaN;
            CorrectionStatus = new CorrectionStatus(CorrectionStatus.Time.None);
            CorrectionEngine = CorrectionEngine.None;
            ProviderType = ProviderType.GNSS;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public bool HasAltitude { get { return !double.IsNaN(Altitude); } }

        /// <summary>
        /// Gets or sets the altitude of the ground point, the antenna height taken off.
        /// </summary>
        public double AntennaAdjustedAltitude { get; set; }
        public double AntennaHeight { get; set; }

        /// <summary>
        /// Gets or sets the heading in radians clockwise from north.
        /// </summary>
        public double Heading { get; set; }
        public bool HasHeading { get { return !double.IsNaN(Heading); } }
        public bool IsHeadingLocked { get; set; }
        public double Speed { get; set; }

        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public float HDOP { get; set; }
        public float PDOP { get; set; }

        /// <summary>
        /// Gets or sets the GPS time of the position in seconds.
        /// </summary>
        public double GPSTime { get; set; }

        public CorrectionStatus CorrectionStatus { get; set; }
        public CorrectionEngine CorrectionEngine { get; set; }
        public ProviderType ProviderType { get; set; }

        /// <summary>
        /// Gets whether the position was corrected by a differential or realtime service.
        /// </summary>
        public bool IsCorrected
        {
            get
            {
                return CorrectionStatus != null && CorrectionStatus.TypeFlag != CorrectionStatus.Type.None &&
                    CorrectionStatus.TypeFlag != CorrectionStatus.Type.Autonomous;
            }
        }
    }
}
