namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Defines Units of Measure supported for distances.
    /// </summary>
    public enum DistanceUnits
    {
        /// <summary>
        /// Meter.
        /// </summary>
        Meters = 0,

        /// <summary>
        /// Foot.
        /// </summary>
        Feet = 1,

        /// <summary>
        /// Inch.
        /// </summary>
        Inches = 2,

        /// <summary>
        /// Yard.
        /// </summary>
        Yards = 3,

        /// <summary>
        /// Kilometer.
        /// </summary>
        Kilometers = 4,

        /// <summary>
        /// Mile.
        /// </summary>
        Miles = 5,

        /// <summary>
        /// Nautical Miles.
        /// </summary>
        NauticalMiles = 6,

        /// <summary>
		/// US SurveyFeet.
        /// </summary>
		USSurveyFeet = 7,

        Millimeters = 8,

        NamibianMeters = 9,

        Chains = 10,

        Links = 11,

        Centimeters = 12,

        USFeet = Feet,

        USFoot = Feet,

        USSurveyFoot = USSurveyFeet,

        MillimetersUS = Millimeters
    }
}
