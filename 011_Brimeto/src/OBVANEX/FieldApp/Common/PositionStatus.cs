using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Class used to communicate GPS status between the GPS status bar and pages which share its status bar.
    /// </summary>
    public class PositionStatus
    {
        #region DATA MEMBERS
        private static Brimeto.MGISSDK.Utilities.DistanceConverter _positionAccuracyConverter;
        /// <summary>
        /// Static so the last known provider type can still be shown while no positions are
        /// arriving; it is shared by all callers.
        /// </summary>
        private static ProviderType _previousProviderType = default(ProviderType);
        #endregion // DATA MEMBERS

        #region CONSTRUCTORS
        public PositionStatus()
        {
            AccuracyValue = "";
            AccuracyUnits = "";
        }
        #endregion // CONSTRUCTORS

        #region PROPERTIES
        public bool NoPosition { get; set; }
        public bool NoRealTime { get; set; }
        public bool AccuracyIsBad { get; set; }
        public bool RealTimeConfigured { get; set; }
        public string AccuracyValue { get; set; }
        public string AccuracyUnits { get; set; }
        public ProviderType ProviderType { get; set; }
        #endregion // PROPERTIES

        #region PUBLIC STATIC METHODS
        /// <summary>
        /// Create a <see cref="PositionStatus"/> object
        /// </summary>
        /// <param name="positionSource">The object to pull the position from</param>
        /// <param name="requiredAccuracy">The most accurate position required.</param>
        /// <param name="unitSystem">The unit system to use to measure the accuracy</param>
        /// <param name="realTimeConfigured">Indicates if real-time is configured</param>
        /// <returns></returns>
        public static PositionStatus GetPositionStatus(IPositionSource positionSource, double? requiredAccuracy, UnitSystem unitSystem, bool realTimeConfigured)
        {
            PositionStatus positionStatus = new PositionStatus();

            // Real-time is reported as configured only when the source can also apply corrections.
            positionStatus.RealTimeConfigured = (positionSource.SupportsRealTimeCorrections && realTimeConfigured);

            // we need the most recent position
            GnssPosition position = positionSource.MostRecentPosition;

            if (positionStatus.RealTimeConfigured)
            {
                // Missing real-time is flagged only while positions are arriving but uncorrected,
                // not when there is no position at all.
                positionStatus.NoRealTime = (positionSource.ReceivingPositions && position != null && !position.IsCorrected);
            }

            if (position == null || !positionSource.ReceivingPositions)
            {
                positionStatus.ProviderType = _previousProviderType;
                positionStatus.NoPosition = true;
                positionStatus.AccuracyValue = "--";
            }
            else
            {
                positionStatus.ProviderType = position.ProviderType;
                _previousProviderType = positionStatus.ProviderType;

                // get the horizontal accuracy
                double horizontalAccuracy = position.HorizontalAccuracy;

                // if the required accuracy is unspecified, assume 50m.
                double requiredAccuracyValue = requiredAccuracy == null ? 50.0 : requiredAccuracy.Value;

                positionStatus.AccuracyIsBad = (horizontalAccuracy > requiredAccuracyValue);
                // Above 50 m the value is shown as "!" whatever the required accuracy, and the
                // units stay empty.
                if (horizontalAccuracy > 50)
                {
                    positionStatus.AccuracyValue = "!";
                }
                else
                {
                    DistanceConverter converter = GetAccuracyConverter(unitSystem);

                    string accuracy = converter.Format(horizontalAccuracy);
                    // The converter formats the value with a space before the units, so for
                    // example "1.2 m" splits into the value "1.2" and the units "m".
                    string[] valueParts = accuracy.Split(' ');

                    positionStatus.AccuracyValue = valueParts.Length > 0 ? valueParts[0] : "";
                    positionStatus.AccuracyUnits = valueParts.Length > 1 ? valueParts[1] : "";
                }
            }

            return positionStatus;
        }

        #region PRIVATE STATIC METHODS
        /// <summary>
        /// A cached <see cref="DistanceConverter"/> object to display accuracy
        /// </summary>
        private static DistanceConverter GetAccuracyConverter(UnitSystem unitSystem)
        {
            // The cached converter is rebuilt only when the unit system changes; it is static and
            // shared across calls.
            if (_positionAccuracyConverter == null || _positionAccuracyConverter.System.Value != unitSystem)
            {
                // DigitsOfPrecision of -1 is passed to the converter unchanged.
                _positionAccuracyConverter = new DistanceConverter(unitSystem)
                {
                    DigitsOfPrecision = -1,
                    ShowUnits = true,
                    InsertSpaces = true
                };
            }

            return _positionAccuracyConverter;
        }
        #endregion // PRIVATE STATIC METHODS
        #endregion // PUBLIC STATIC METHODS
    }
}
