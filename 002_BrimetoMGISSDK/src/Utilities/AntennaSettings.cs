using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The antenna in use: its type, measurement method and height, and the height of the
    /// antenna phase centre worked out from them with the definitions of an AntennaStore.
    /// </summary>
    public class AntennaSettings
    {
        private readonly AntennaStore _store;
        private string _antennaType = string.Empty;
        private string _measurementMethod = string.Empty;

        public AntennaSettings(AntennaStore store)
        {
            _store = store;
        }

        /// <summary>
        /// Raised when the antenna type or the measurement method changes.
        /// </summary>
        public event EventHandler AntennaSettingsChanged;

        /// <summary>
        /// Gets or sets the measured antenna height; null when none was entered.
        /// </summary>
        public double? AntennaHeight { get; set; }

        /// <summary>
        /// Gets or sets whether the settings apply whatever the receiver reports about its antenna.
        /// </summary>
        public bool IgnoreAntennaConnectionState { get; set; }

        /// <summary>
        /// Gets or sets the code of the antenna type (CharCode in antenna.ini).
        /// </summary>
        public string AntennaType
        {
            get { return _antennaType; }
            set { SetAndNotify(ref _antennaType, value); }
        }

        /// <summary>
        /// Gets or sets the index of the antenna's measurement method.
        /// </summary>
        public string MeasurementMethod
        {
            get { return _measurementMethod; }
            set { SetAndNotify(ref _measurementMethod, value); }
        }

        /// <summary>
        /// The vertical height of the antenna for the measured height: the slant measurement
        /// (height plus tape) less the radial offset, plus the vertical offset of the method, as
        /// AntennaHeightHandler works it out. Without a known method the measured height is used.
        /// </summary>
        public double GetActualAntennaHeight()
        {
            double height = AntennaHeight ?? 0;
            if (string.IsNullOrEmpty(AntennaType) || string.IsNullOrEmpty(MeasurementMethod))
                return height;

            MeasurementMethod? method = _store.GetMeasurementMethod(AntennaType, MeasurementMethod);
            if (!method.HasValue)
                return height;

            double verticalSquared = Math.Pow(height + method.Value.Tape, 2) - Math.Pow(method.Value.Radial, 2);
            return verticalSquared > 0 ? Math.Sqrt(verticalSquared) + method.Value.Vertical : height;
        }

        private void SetAndNotify(ref string field, string value)
        {
            value = value ?? string.Empty;
            if (field == value)
                return;
            field = value;
            EventHandler handler = AntennaSettingsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
