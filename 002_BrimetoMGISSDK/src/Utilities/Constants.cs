namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Defined system constants to define key conversion and other mathematical operations.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Inch per Foot.
        /// </summary>
        public const double InchesPerFoot = 12;

        /// <summary>
        /// Alias for <see cref="Brimeto.MGISSDK.Utilities.Constants.InchesPerFoot"/>.
        /// </summary>
        public const double InchesPerFeet = InchesPerFoot;

        /// <summary>
        /// Foot per Yard.
        /// </summary>
        public const double FeetPerYard = 3.0;

        /// <summary>
        /// Yards per Mile.
        /// </summary>
        public const double YardsPerMile = 1760;

        /// <summary>
        /// Feet per Mile.
        /// </summary>
        public const double FeetPerMile = YardsPerMile * FeetPerYard;

		/// <summary>
		/// Meters Per Inch.
		/// </summary>
		public const double MetersPerInch = 0.0254;

        /// <summary>
        /// Centimeter per Meter.
        /// </summary>
        public const double CentimetersPerMeter = 100d;
			
        /// <summary>
        /// Meters per Kilometer.
        /// </summary>
        public const double MetersPerKilometer = 1000;

        /// <summary>
        /// Feet per Meter.
        /// </summary>
        public const double FeetPerMeter = 3.2808398950131235;

		/// <summary>
		/// US feet per Meter.
		/// </summary>
		public const double USSurveyFeetPerMeter = 3.28083333333;

        /// <summary>
        /// Conversion factor from meters to nautical miles
        /// </summary>
        public const double NauticalMilesPerMeter = 0.0005399568034557236;

        public const double KilometersPerMeter = 0.001;

        public const double MillimetersPerMeter = 1000;

		/// <summary>
		/// Namibian Meters Per Meter
		/// </summary>
		public const double NamibianMetersPerMeter = 0.999986403685;

		/// <summary>
		/// Feet per Chain.
		/// </summary>
		public const double FeetPerChain = 66.0;

		/// <summary>
		/// Links per Chain.
		/// </summary>
		public const double LinksPerChain = 100.0;

		/// <summary>
		/// Chains per Meter.
		/// </summary>
		public const double ChainsPerMeter = 0.04970969537898672;

		/// <summary>
		/// Links per Meter.
		/// </summary>
		public const double LinksPerMeter = 4.9709695378986725;

        public const double InchesPerMeter = 39.37007874015748;

        public const double YardsPerMeter = 1.0936132983377078;

        public const double MilesPerMeter = 0.000621371192237334;

        public const double AcresPerSquareMeter = 0.000247105;

        public const double SquareFeetPerSquareMeter = 10.763910416709724;

        public const double HectaresPerSquareMeter = 0.0001;

        public const double SquareKilometersPerSquareMeter = 0.000001;

        public const double SquareMilesPerSquareMeter = 3.861021585424459e-07;

        /// <summary>
        /// Radians per Gon.
        /// </summary>
        public const double RadiansPerGon = 0.015707963267948967;

        /// <summary>
        /// Gons per Radian.
        /// </summary>
        public const double GonsPerRadian = 63.66197723675813;

	    /// <summary>
        /// Radians per Degree.
        /// </summary>
        public const double RadiansPerDegree = 0.017453292519943295;

        /// <summary>
        /// Degrees per Radian.
        /// </summary>
        public const double DegreesPerRadian = 57.29577951308232;

        /// <summary>
        /// Radians per Mil.
        /// </summary>
        public const double RadiansPerMil = 0.0009817477042468104;

        /// <summary>
        /// Mils per Radian.
        /// </summary>
        public const double MilsPerRadian = 1018.5916357881301;

        /// <summary>
        /// Seconds per Minute.
        /// </summary>
        public const double SecondsPerMinute = 60.0;

        /// <summary>
        /// Minutes per Hour.
        /// </summary>
        public const double MinutesPerHour = 60.0;

        /// <summary>
        /// Seconds per Hour.
        /// </summary>
        public const double SecondsPerHour = 3600.0;

        /// <summary>
        /// Milliseconds per Second.
        /// </summary>
        public const double MilliSecondsPerSecond = 1000.0;

        /// <summary>
        /// Hours per Day.
        /// </summary>
        public const double HoursPerDay = 24;

        /// <summary>
        /// Days per Week.
        /// </summary>
        public const double DaysPerWeek = 7.0;

		/// <summary>
		/// Minutes per Degree.
		/// </summary>
		public const double MinutesPerDegree = 60.0;

		/// <summary>
		/// Seconds per Degree..
		/// </summary>
		public const double SecondsPerDegree = 3600.0;

        /// <summary>
        /// Hours per Week.
        /// </summary>
        public const double HoursPerWeek = HoursPerDay * DaysPerWeek;

        /// <summary>
        /// Minutes per Week.
        /// </summary>
        public const double MinutesPerWeek = MinutesPerDay * DaysPerWeek;

        /// <summary>
        /// Minutes per Day.
        /// </summary>
        public const double MinutesPerDay = HoursPerDay * MinutesPerHour;

        /// <summary>
        /// Seconds per Week.
        /// </summary>
        public const double SecondsPerWeek = SecondsPerDay * DaysPerWeek;

        /// <summary>
        /// Seconds per Day.
        /// </summary>
        public const double SecondsPerDay = HoursPerDay * MinutesPerHour * SecondsPerMinute;

        /// <summary>
        /// Milliseconds per Week.
        /// </summary>
        public const double MilliSecondsPerWeek = MilliSecondsPerSecond * SecondsPerWeek;

        /// <summary>
        /// Milliseconds per Day.
        /// </summary>
        public const double MilliSecondsPerDay = MilliSecondsPerSecond * SecondsPerDay;

        /// <summary>
        /// Milliseconds per Hour.
        /// </summary>
        public const double MilliSecondsPerHour = MilliSecondsPerSecond * SecondsPerHour;

        /// <summary>
        /// Milliseconds per Minute.
        /// </summary>
        public const double MilliSecondsPerMinute = MilliSecondsPerSecond * SecondsPerMinute;

        /// <summary>
        /// Approximate Earth radius at the equator.
        /// </summary>
        public const double ApproxWorldRadius = 6378388.0;

        /// <summary>
        /// Meters per Radian At Equator.
        /// </summary>
        public const double MetersPerRadianAtEquator = ApproxWorldRadius;

        /// <summary>
        /// Radians per Meter At Equator.
        /// </summary>
        public const double RadiansPerMeterAtEquator = 1 / MetersPerRadianAtEquator;

        /// <summary>
        /// 3.6 for converting from meters / second to kilometers / hour
        /// </summary>
        public const double MetersPerSecondToKilometersPerHour = 3.6;

		/// <summary>
		/// Defines the degree symbol
		/// </summary>
		public const string DegreeSymbol =  "\u00B0";
    }
}
