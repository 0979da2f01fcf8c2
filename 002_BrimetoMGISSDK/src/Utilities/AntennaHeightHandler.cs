/*
 * Works out an antenna height adjusted by a measurement method that it looks up through
 * AntennaStore, and caches the result. Every setter, and SetDefaultAntennaType, clears
 * _adjustedHeight, so the next GetActualAntennaHeight call computes the height again. The method's
 * radial, tape and vertical offsets are kept under a key made of the antenna type plus the method.
 * The store is searched again only when that pair changes. AntennaType and MeasurementMethod pick
 * between the configured pair and the default pair, and give empty text when adjustment is off.
 */
using System;

namespace Brimeto.MGISSDK.Utilities
{
    public class AntennaHeightHandler
    {
        /// <summary>
        /// A null height is treated as 0 by GetActualAntennaHeight.
        /// </summary>
        private double? _antennaHeight = null;
        private bool _applyAntennaAdjustment = true;
        /// <summary>
        /// Cached adjusted height, where null means it must be computed again.
        /// </summary>
        private double? _adjustedHeight = null;
        /// <summary>
        /// While null, both the AntennaType and MeasurementMethod getters give empty text, so
        /// GetActualAntennaHeight returns the raw height.
        /// </summary>
        private bool? _useConfiguredAntennaType = null;
        private string _defaultAntennaType = string.Empty;
        /// <summary>
        /// The configured type starts as "E" but the configured method starts empty, so choosing
        /// the configured pair gives no adjustment until a method is set.
        /// </summary>
        private string _configuredAntennaType = "E";
        private string _defaultMeasurementMethod = string.Empty;
        private string _configuredMeasurementMethod = string.Empty;
        private string _cachedMethodKey = string.Empty;
        /// <summary>
        /// These offsets come from the last method found and are used while _cachedMethodKey
        /// matches the current pair.
        /// </summary>
        private double _tape = 0;
        private double _radial = 0;
        private double _vertical = 0;

        public double? AntennaHeight
        {
            get { return _antennaHeight; }
            set 
            { 
                _antennaHeight = value; 
                _adjustedHeight = null;
            }
        }

        public bool ApplyAntennaAdjustment
        {
            get { return _applyAntennaAdjustment; }
            set 
            { 
                _applyAntennaAdjustment = value; 
                _adjustedHeight = null;
            }
        }

        public bool? UseConfiguredAntennaType
        {
            get { return _useConfiguredAntennaType; }
            set 
            { 
                _useConfiguredAntennaType = value;
                _adjustedHeight = null;
            }
        }

        public void SetDefaultAntennaType(string antennaType, string measurementMethod)
        {
            _defaultAntennaType = antennaType;
            _defaultMeasurementMethod = measurementMethod;
            _adjustedHeight = null;
        }

        public string AntennaType
        {
            get
            {
                // ApplyAntennaAdjustment is checked first, then whether a choice has been made,
                // then which pair it picks.
                if (!_applyAntennaAdjustment)
                    return string.Empty;
                else if (!_useConfiguredAntennaType.HasValue)
                    return string.Empty;
                else if (_useConfiguredAntennaType.Value)
                    return _configuredAntennaType;
                else
                    return _defaultAntennaType;
            }

            set
            {
                // A null value is stored as empty text, which makes GetActualAntennaHeight skip
                // the adjustment.
                _configuredAntennaType = value;
                // enforce not null
                if (_configuredAntennaType == null)
                    _configuredAntennaType = string.Empty;
                _adjustedHeight = null;
            }
        }

        public string MeasurementMethod
        {
            get
            {
                if (!_applyAntennaAdjustment)
                    return string.Empty;
                else if (!_useConfiguredAntennaType.HasValue)
                    return string.Empty;
                else if(_useConfiguredAntennaType.Value)
                    return _configuredMeasurementMethod;
                else
                    return _defaultMeasurementMethod;
            }

            set
            {
                _configuredMeasurementMethod = value;
                // enforce not null
                if (_configuredMeasurementMethod == null)
                    _configuredMeasurementMethod = string.Empty;
                _adjustedHeight = null;
            }
        }

        /// <summary>
        /// The early returns for no adjustment, missing data or a failed lookup do not set
        /// _adjustedHeight. Only a full computation is cached.
        /// </summary>
        public double GetActualAntennaHeight()
        {
            // Have we cached a value
            if (_adjustedHeight != null)
                return _adjustedHeight.Value;

            // If not calc
            double height = 0;
            if (_antennaHeight.HasValue)
                height = _antennaHeight.Value;

            // If there is no antenna adjustment return
            if (!_applyAntennaAdjustment)
                return height;

            // Not sure what information we have, fail safe
            if (string.IsNullOrEmpty(AntennaType) || string.IsNullOrEmpty(MeasurementMethod))
                return height;

            // See if we need to find the method (cache check)
            if(_cachedMethodKey != AntennaType + MeasurementMethod)
            {
                // Find the data
                AntennaStore store = new AntennaStore();
                // The store lookup only runs when the type and method pair differ from the last
                // one found. A failed lookup leaves _cachedMethodKey alone, so the next call searches
                // again.
                MeasurementMethod? method = store.GetMeasurementMethod(AntennaType, MeasurementMethod);

                // If not found then return as is
                if (!method.HasValue)
                    return height;

                // Store this method
                _cachedMethodKey = AntennaType + MeasurementMethod;
                _radial = method.Value.Radial;
                _tape = method.Value.Tape;
                _vertical = method.Value.Vertical;
            }
            
            // Calc the height, A² = C² - B²
            double adjustedHeight = Math.Pow((height + _tape), 2) - Math.Pow(_radial, 2);
            // For height 2.0, tape 0.1, radial 0.3 and vertical 0.05, the value is 2.1² − 0.3² =
            // 4.32, and √4.32 + 0.05 ≈ 2.128. When the value is zero or below, the raw height is
            // used and vertical is not added.
            if (adjustedHeight > 0)
                adjustedHeight = Math.Sqrt(adjustedHeight) + _vertical;
            else
                adjustedHeight = height;

            _adjustedHeight = adjustedHeight;
            return adjustedHeight;
        }
    }
}
