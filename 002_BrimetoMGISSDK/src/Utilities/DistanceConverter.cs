using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using Brimeto.MGISSDK.Utilities.Properties;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts distances to/from a string representation.
    /// </summary>
    /// <remarks>
    /// Parsing uses the current culture unless an explicit CultureInfo is provided.
    /// </remarks>
    public class DistanceConverter
    {
        #region Statics

        /// <summary>
        /// Factors are units per one meter, so FromMeters multiplies and ToMeters divides by them.
        /// For example, 2 m in feet is 2 * 3.2808398950131235 = 6.56168 ft, and 6.56168 ft back to
        /// meters is 6.56168 / 3.2808398950131235 = 2 m. Every DistanceUnits value used by a caller
        /// needs an entry here, or the lookup throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<DistanceUnits, double> _distanceUnitsPerMeterMap = new Dictionary<DistanceUnits, double>()
        {
            {DistanceUnits.Centimeters, Constants.CentimetersPerMeter},
            {DistanceUnits.Chains, Constants.ChainsPerMeter},
            {DistanceUnits.Feet, Constants.FeetPerMeter},
            {DistanceUnits.Inches, Constants.InchesPerMeter},
            {DistanceUnits.Kilometers, Constants.KilometersPerMeter},
            {DistanceUnits.Links, Constants.LinksPerMeter},
            {DistanceUnits.Meters, 1},
            {DistanceUnits.Miles, Constants.MilesPerMeter},
            {DistanceUnits.Millimeters, Constants.MillimetersPerMeter},
            {DistanceUnits.NamibianMeters, Constants.NamibianMetersPerMeter},
            {DistanceUnits.NauticalMiles, Constants.NauticalMilesPerMeter},
            {DistanceUnits.USSurveyFeet, Constants.USSurveyFeetPerMeter},
            {DistanceUnits.Yards, Constants.YardsPerMeter},
        };

        /// <summary>
        /// Built on first use rather than in a static initializer, so the Punctuation symbols are
        /// read only when formatting or parsing first needs them. The build is not locked, so two
        /// threads can each build the dictionary; the last assignment wins and both copies hold the
        /// same contents.
        /// </summary>
        private static Dictionary<DistanceUnits, string> _distanceUnitsFormatMap = null;
        private static Dictionary<DistanceUnits, string> DistanceUnitsFormatMap
        {
            get
            {
                // The map is filled in a local dictionary and published only after every entry is
                // added. Another thread never sees a half-built map through the field.
                if (_distanceUnitsFormatMap == null)
                {
                    Dictionary<DistanceUnits, string> dict = new Dictionary<DistanceUnits, string>();
                    // The symbols in this map serve both output and input: Format appends them,
                    // and Parse matches typed unit text against them without regard to case. Two
                    // units with the same symbol would make Parse pick whichever key it enumerates
                    // first.
                    dict.Add(DistanceUnits.Centimeters, Punctuation.CentimetersSymbol);
                    dict.Add(DistanceUnits.Chains, Punctuation.ChainsSymbol);
                    dict.Add(DistanceUnits.Feet, Punctuation.FeetSymbol);
                    dict.Add(DistanceUnits.Inches, Punctuation.InchesSymbol);
                    dict.Add(DistanceUnits.Kilometers, Punctuation.KilometersSymbol);
                    dict.Add(DistanceUnits.Links, Punctuation.LinksSymbol);
                    dict.Add(DistanceUnits.Meters, Punctuation.MetersSymbol);
                    dict.Add(DistanceUnits.Miles, Punctuation.MilesSymbol);
                    dict.Add(DistanceUnits.Millimeters, Punctuation.MillimetersSymbol);
                    dict.Add(DistanceUnits.NamibianMeters, Punctuation.NamibianMetersSymbol);
                    dict.Add(DistanceUnits.NauticalMiles, Punctuation.NauticalMilesSymbol);
                    dict.Add(DistanceUnits.USSurveyFeet, Punctuation.USSurveyFeetSymbol);
                    dict.Add(DistanceUnits.Yards, Punctuation.YardsSymbol);
                    _distanceUnitsFormatMap = dict;
                }
                return _distanceUnitsFormatMap;
            }
        }

        private static Dictionary<DistanceUnits, string> _distanceUnitsDescriptionMap = null;
        private static Dictionary<DistanceUnits, string> DistanceUnitsDescriptionMap
        {
            get
            {
                // Same lazy, publish-when-complete pattern as the format map. This map holds the
                // longer resource descriptions and is used only by FormatUnitsDescription.
                if (_distanceUnitsDescriptionMap == null)
                {
                    Dictionary<DistanceUnits, string> dict = new Dictionary<DistanceUnits, string>();
                    dict.Add(DistanceUnits.Centimeters, Resources.Centimeters);
                    dict.Add(DistanceUnits.Chains, Resources.Chains);
                    dict.Add(DistanceUnits.Feet, Resources.Feet);
                    dict.Add(DistanceUnits.Inches, Resources.Inches);
                    dict.Add(DistanceUnits.Kilometers, Resources.Kilometers);
                    dict.Add(DistanceUnits.Links, Resources.Links);
                    dict.Add(DistanceUnits.Meters, Resources.Meters);
                    dict.Add(DistanceUnits.Miles, Resources.Miles);
                    dict.Add(DistanceUnits.Millimeters, Resources.Millimeters);
                    dict.Add(DistanceUnits.NamibianMeters, Resources.NamibianMeters);
                    dict.Add(DistanceUnits.NauticalMiles, Resources.NauticalMiles);
                    dict.Add(DistanceUnits.USSurveyFeet, Resources.USSurveyFeet);
                    dict.Add(DistanceUnits.Yards, Resources.Yards);
                    _distanceUnitsDescriptionMap = dict;
                }
                return _distanceUnitsDescriptionMap;
            }
        }

        /// <summary>
        /// One cached regex is shared by all instances, together with the culture it was built for.
        /// Parsing with a different culture rebuilds it and replaces the cache, so alternating
        /// cultures rebuilds it on every call.
        /// </summary>
        private static Regex _distanceRegex = null;
        private static CultureInfo _regexCulture = null;
        #endregion Statics

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceConverter"/> class.
        /// </summary>
        /// <remarks>
        /// The default display units are meters.
        /// </remarks>
        public DistanceConverter() 
        { 
            // Defaults are meters with the Metric system set. Because System has a value, Format
            // picks its own unit by size instead of always using Units.
            SetDefaults(); 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceConverter"/> class.
        /// </summary>
        /// <param name="units">The default distance units to display or parse.</param>
        public DistanceConverter(DistanceUnits units) 
        {
            // Setting Units already clears System. The explicit null that follows keeps formatting
            // fixed to the chosen unit.
            SetDefaults();
            Units = units;
            System = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceConverter"/> class.
        /// </summary>
        /// <param name="system">The default unit system to display or parse.</param>
        public DistanceConverter(UnitSystem system) 
        {
            // Units must be assigned before System, because the Units setter clears System.
            // Reversing the two lines would lose the system.
            SetDefaults();
            Units = DistanceUnits.Meters;
            System = system;
        }

        #endregion Constructors

        #region Configuration

        private void SetDefaults()
        {
            // This assignment goes through the Units setter, which clears System; System is
            // therefore set on the next line, after it.
            Units = DistanceUnits.Meters;
            System = UnitSystem.Metric;
            ShowUnits = true;
            InsertSpaces = true;
            // A value of -1 means "choose automatically": Format picks the precision from the unit
            // and the size of the value. Any non-negative value is used as given.
            DigitsOfPrecision = -1;
        }

        /// <summary>
        /// Gets or sets the distance units.
        /// </summary>
        public DistanceUnits Units
        {
            get
            {
                return _units;
            }
            set
            {
                _units = value;
                // Choosing a specific unit turns off automatic unit selection by system. Format
                // and Parse then use Units until System is assigned again.
                System = null;
            }
        }

        /// <summary>
        /// Gets or sets the distance unit system.
        /// </summary>
        public UnitSystem? System
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of digits of precision after the decimal point.
        /// </summary>
        public int DigitsOfPrecision
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the conversion includes units labels.
        /// </summary>
        public bool ShowUnits
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the conversion separates value and units with a space.
        /// </summary>
        public bool InsertSpaces
        {
            get;
            set;
        }

        private DistanceUnits _units = DistanceUnits.Meters;

        #endregion Configuration

        #region Units

        /// <summary>
        /// Returns the unit system for the specified units.
        /// </summary>
        /// <param name="distanceInUnits">The distance units.</param>
        /// <returns>The matching unit system.</returns>
        public static UnitSystem ToUnitSystem(DistanceUnits distanceInUnits)
        {
            switch (distanceInUnits)
            {
                case DistanceUnits.Centimeters: return UnitSystem.Metric;
                case DistanceUnits.Kilometers: return UnitSystem.Metric;
                case DistanceUnits.Meters: return UnitSystem.Metric;
                case DistanceUnits.Millimeters: return UnitSystem.Metric;
                case DistanceUnits.NamibianMeters: return UnitSystem.Metric;
                case DistanceUnits.Chains: return UnitSystem.US;
                case DistanceUnits.Feet: return UnitSystem.US;
                case DistanceUnits.Inches: return UnitSystem.US;
                case DistanceUnits.Links: return UnitSystem.US;
                case DistanceUnits.Miles: return UnitSystem.US;
                case DistanceUnits.NauticalMiles: return UnitSystem.US;
                case DistanceUnits.USSurveyFeet: return UnitSystem.US;
                case DistanceUnits.Yards: return UnitSystem.US;
                // Any enum value not listed falls back to Metric rather than throwing.
                default: return UnitSystem.Metric;
            }
        }

        #endregion Units

        #region Conversions

        /// <summary>
        /// Converts a distance in meters to the instance's configured display units.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <returns>The converted distance in instance's configured display units.</returns>
        public double FromMeters(double distance)
        {
            return FromMeters(distance, Units);
        }

        /// <summary>
        /// Converts a distance in meters to a given unit.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="units">The units to convert to.</param>
        /// <returns>The converted distance in the specified units.</returns>
        public static double FromMeters(double distance, DistanceUnits units)
        {
            return distance * _distanceUnitsPerMeterMap[units];
        }

        /// <summary>
        /// Converts a distance in the instance's configured display units to meters.
        /// </summary>
        /// <param name="distanceInUnits">The distance in instance's configured display units.</param>
        /// <returns>The converted distance in meters.</returns>
        public double ToMeters(double distanceInUnits)
        {
            return ToMeters(distanceInUnits, Units);
        }

        /// <summary>
        /// Converts a distance in a given unit to meters.
        /// </summary>
        /// <param name="distanceInUnits">The distance in the specified units.</param>
        /// <param name="units">The units to convert from.</param>
        /// <returns>The converted distance in meters.</returns>
        public static double ToMeters(double distanceInUnits, DistanceUnits units)
        {
            return distanceInUnits / _distanceUnitsPerMeterMap[units];
        }

        #endregion Conversions

        #region Formatting

        #region Format

        #region Format distance to the instance's default units

        /// <summary>
        /// Formats the supplied distance in meters to a display string of the instance's default units.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <returns>The formatted distance string.</returns>
        public string Format(double distance)
        {
            // When System has a value, the system-based overload picks km, m, cm, mi, ft or in
            // from the magnitude. Otherwise the value is always shown in Units.
            return System.HasValue ? Format(distance, System.Value, DigitsOfPrecision, ShowUnits, InsertSpaces) :
                Format(distance, Units, DigitsOfPrecision, ShowUnits, InsertSpaces);
        }

        #endregion Format distance to the instance's default units

        #region Format distance to a selected unit system

        /// <summary>
        /// Formats the supplied distance in meters to a distance string of the specified unit system.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="units">The unit system to format to.</param>
        /// <returns>The formatted distance string.</returns>
        public static string Format(double distance, UnitSystem units)
        {
            return Format(distance, units, -1, true, true);
        }

        /// <summary>
        /// Formats the supplied distance in meters to a distance string of the specified unit system.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="system">The unit system to format to.</param>
        /// <param name="digitsOfPrecision">The maximum number of digits after the decimal point.</param>
        /// <param name="showUnits">Whether to show the units in the string.</param>
        /// <param name="insertSpaces">Whether to include a space between the distance value and the units label.</param>
        /// <returns>The formatted distance string.</returns>
        public static string Format(double distance, UnitSystem system, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            // Use NaN to display an unknown position.
            if (double.IsNaN(distance))
                return Punctuation.UnknownSymbol;

            string distanceString;
            DistanceUnits distanceUnits;

            // The whole code below assumes a positive value, so let's change the sign back when we're done.
            bool negate = distance < 0;
            if (negate)
            {
                distance = -distance;
            }

            double displayDistance;

            int significantFigures;

            // Calculate distance
            if (system == UnitSystem.Metric)
            {
                displayDistance = distance;
                double displayCentimeters = displayDistance * Constants.CentimetersPerMeter;

                // Zero has its own branch because Log10(0) is negative infinity. With default
                // precision it prints as "0 m".
                if (displayDistance == 0)
                {
                    distanceUnits = DistanceUnits.Meters;
                    significantFigures = (digitsOfPrecision == -1) ? 0 : digitsOfPrecision;
                    distanceString = FormatNumber(displayDistance, significantFigures);

                }
                // Kilometers for any distance >= 1000
                else if (Round(displayDistance) >= Constants.MetersPerKilometer)
                {
                    distanceUnits = DistanceUnits.Kilometers;

                    // Distance in kilometers
                    double kilometers = (distance / Constants.MetersPerKilometer);
                    significantFigures = (digitsOfPrecision == -1) ? 2 : digitsOfPrecision;
                    distanceString = FormatNumber(kilometers, significantFigures);
                    
                }
                // Distance in meters if the value is at least 1.00 meters
                else if (Round(displayCentimeters) >= Constants.CentimetersPerMeter)
                {                    
                    distanceUnits = DistanceUnits.Meters;

                    significantFigures = (digitsOfPrecision == -1) ? 2 : digitsOfPrecision;
                    distanceString = FormatNumber(displayDistance, significantFigures);
                }
                // Distance in centimeters if value is less than 1.00 meters
                else
                {
                    // Distance in cm
                    distanceUnits = DistanceUnits.Centimeters;

                    // We have to jump through lots of hoops to determine the precision since we're going to mutate the value
                    if (digitsOfPrecision == -1)
                    {
                        // With default precision the centimeter value is rounded here, before
                        // FormatNumber, so the chosen figures match the displayed value. For
                        // example, 0.345 m = 34.5 cm rounds to 34 (Math.Round uses banker's
                        // rounding) and prints as "34 cm". A value of 0.0153 m = 1.53 cm falls to
                        // the last branch and prints as "1.5 cm".
                        if (Round(displayCentimeters) >= 10)
                        {
                            displayCentimeters = Round(displayCentimeters);
                            significantFigures = 2;
                        }
                        else if (Round(displayCentimeters, 1) >= 2)
                        {
                            displayCentimeters = Round(displayCentimeters, 0);
                            significantFigures = 1;
                        }
                        else
                        {
                            displayCentimeters = Round(displayCentimeters, 1);
                            significantFigures = 2;
                        }
                    }
                    else
                    {
                        significantFigures = digitsOfPrecision;
                    }
                    distanceString = FormatNumber(displayCentimeters, significantFigures);
                }
            }
            // U.S. or other Unit System
            else
            {
                // The system path converts with the international foot, not the US survey foot.
                // Every non-Metric value of UnitSystem lands in this branch.
                double displayFeet = distance * Constants.FeetPerMeter;
                double displayInches = displayFeet * Constants.InchesPerFoot;

                if (displayFeet == 0)
                {
                    distanceUnits = DistanceUnits.Feet;
                    significantFigures = (digitsOfPrecision == -1) ? 0 : digitsOfPrecision;
                    distanceString = FormatNumber(displayFeet, significantFigures);
                }
                // Miles for any distance >= 5280 feet (1 mile)
                else if (Round(displayFeet) >= Constants.FeetPerMile)
                {
                    distanceUnits = DistanceUnits.Miles;
                    double miles = distance * Constants.MilesPerMeter;
                    significantFigures = (digitsOfPrecision == -1) ? 2 : digitsOfPrecision;
                    distanceString = FormatNumber(miles, significantFigures);
                }
                // Distance in feet if the value is at least 36 inches
                else if (Round(displayInches) >= 36)
                {
                    distanceUnits = DistanceUnits.Feet;

                    significantFigures = (digitsOfPrecision == -1) ? 2 : digitsOfPrecision;
                    distanceString = FormatNumber(displayFeet, significantFigures);
                }
                // Distance in inches otherwise
                else
                {
                    // Distance in inches
                    distanceUnits = DistanceUnits.Inches;

                    // We have to jump through lots of hoops to determine the precision since we're going to mutate the value
                    if (digitsOfPrecision == -1)
                    {
                        // This line rounds with Math.Round directly, where the metric branch calls
                        // Round. Both give the same result for zero decimals.
                        if (Math.Round(displayInches) >= 10)
                        {
                            displayInches = Round(displayInches);
                            significantFigures = 2;
                        }
                        else if (Round(displayInches, 1) >= 2)
                        {
                            displayInches = Round(displayInches, 0);
                            significantFigures = 1;
                        }
                        else
                        {
                            displayInches = Round(displayInches, 1);
                            significantFigures = 2;
                        }
                    }
                    else
                    {
                        significantFigures = digitsOfPrecision;
                    }

                    distanceString = FormatNumber(displayInches, significantFigures);
                }
            }

            // Now that we're done, let's add the negative sign back if the value was negative.
            if (negate)
            {
                // The sign is added after the number is built, so the unit selection and
                // significant figures are the same for -x and x.
                distanceString = "-" + distanceString;
            }

            // Add the distance units to the string if desired
            if (showUnits)
            {
                // The symbol is looked up from the unit chosen by magnitude, not from the
                // instance's Units.
                string unitsString = DistanceUnitsFormatMap[distanceUnits];
                if(insertSpaces) distanceString += " ";
                distanceString += unitsString;
            }

            return distanceString;
        }

        #endregion Format distance to a selected unit system

        #region Format distance to a selected unit

        /// <summary>
        /// Formats the supplied distance in meters to a distance string of the specified unit.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="units">The distance unit to format to.</param>
        /// <returns>The formatted distance string.</returns>
        public static string Format(double distance, DistanceUnits units)
        {
            return Format(distance, units, -1, true, true);
        }

        /// <summary>
        /// Formats the supplied distance in meters to a distance string of the specified unit, with units.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="units">The distance unit to format to.</param>
        /// <param name="digitsOfPrecision">The maximum number of digits after the decimal point.</param>
        /// <returns>The formatted distance string.</returns>
        public static string Format(double distance, DistanceUnits units, int digitsOfPrecision)
        {
            return Format(distance, units, digitsOfPrecision, true, true);
        }

        /// <summary>
        /// Formats the supplied distance in meters to a distance string of the specified unit.
        /// </summary>
        /// <param name="distance">The distance in meters.</param>
        /// <param name="units">The distance unit to format to.</param>
        /// <param name="digitsOfPrecision">The maximum number of digits after the decimal point.</param>
        /// <param name="showUnits">Whether to show the units in the string.</param>
        /// <param name="insertSpaces">Whether to include a space between the distance value and the units label.</param>
        /// <returns>The formatted distance string.</returns>
        public static string Format(double distance, DistanceUnits units, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            // Unlike the system overload, this one never switches unit and never applies
            // significant figures. It prints a fixed number of decimals: 3 when digitsOfPrecision
            // is negative. NaN is not turned into the unknown symbol here; double formatting is
            // used as is.
            double displayDistance = FromMeters(distance, units);

            // Round to decimal place
            int decimals = (digitsOfPrecision < 0 ? 3 : digitsOfPrecision);
            string distanceFormat = "F" + decimals;
            // ToString uses the current culture, while Parse can be given a different culture.
            // Text produced here may not parse back under another culture.
            string distanceString = displayDistance.ToString(distanceFormat);

            // Append units
            if (showUnits == true)
            {
                string unitsString = FormatUnits(units);
                if (insertSpaces) distanceString = distanceString + " " + unitsString;
                else distanceString += unitsString;
            }

            return distanceString;
        }

        /// <summary>
        /// Formats the supplied DistanceUnits to its matching abbreviation string.
        /// </summary>
        /// <param name="units">The distance unit to format.</param>
        /// <returns>The formatted distance string.</returns>
        public static string FormatUnits(DistanceUnits units)
        {
            return DistanceUnitsFormatMap[units];
        }

        /// <summary>
        /// Formats the supplied DistanceUnits to its matching description string.
        /// </summary>
        /// <param name="units">The distance unit to format.</param>
        /// <returns>The formatted distance string.</returns>
        public static string FormatUnitsDescription(DistanceUnits units)
        {
            return DistanceUnitsDescriptionMap[units];
        }

        #endregion Format distance to a selected unit

        #region Utilities

        static private string FormatNumber(double value, int significantFigures)
        {
            // significantDigits counts the integer digits, with a minimum of 1. For example,
            // 1234.5 gives floor(log10)=3, so 4 digits, and 0.05 gives 1. Values below 1 therefore
            // get at most significantFigures-1 decimals.
            int significantDigits = 1 + Math.Max(0, (int)Math.Floor(Math.Log10(value)));
            // This is the number of decimals needed to reach the requested significant figures; it
            // is never negative. For example, 1.234 km with 2 figures gives 2-1 = 1 decimal.
            int decimals = Math.Max(0, significantFigures - significantDigits);
            double displayValue = DistanceConverter.Round(value, decimals);

            // If rounding the value would add another significant digit, we should round it too to avoid having one too many significant digits.
            int roundedSignificantDigits = 1 + Math.Max(0, (int)(Math.Floor(Math.Log10(displayValue))));
            // If rounding carries into a new integer digit, one decimal is dropped. For example,
            // 9.96 with 2 figures rounds to 10.0, which becomes "10" instead of showing three
            // figures.
            if (roundedSignificantDigits > significantDigits)
                decimals--;
            if (decimals < 0)
                decimals = 0;

            string format = "F" + decimals.ToString();
            // The value was already rounded with Math.Round (banker's rounding). The "F" format
            // then only pads or trims to the chosen decimals.
            return displayValue.ToString(format);
        }

        static private double Round(double value)
        {
            return Round(value, 0);
        }

        static private double Round(double value, int decimals)
        {
            // Math.Round defaults to MidpointRounding.ToEven, so 2.5 rounds to 2. All display
            // thresholds in Format inherit this behavior.
            return Math.Round(value, decimals);
        }

        #endregion Utilities
        #endregion Format
        #endregion Formatting

        #region Parsing    
    
        #region Instance Methods

        /// <summary>
        /// Parses the specified string to a distance in meters.
        /// </summary>
        /// <param name="text">The distance string to parse.</param>
        /// <returns>The distance value in meters.</returns>
        // Note: The text may not contain units.
        public double Parse(string text)
        {
            // With a unit system set, text without units is read as meters or international feet.
            // A unit written in the text always overrides this default.
            return System.HasValue ? Parse(text, System.Value == UnitSystem.Metric ? DistanceUnits.Meters : DistanceUnits.Feet) 
                : Parse(text, Units);
        }

        #endregion Instance Methods
        #region Statics Methods

        /// <summary>
        /// Parses the specified string to a distance in meters.
        /// </summary>
        /// <param name="text">The distance string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <returns>The distance value in meters.</returns>
        // Note: The text may not contain units.
        public static double Parse(string text, DistanceUnits defaultUnits)
        {
            return Parse(text, defaultUnits, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses the specified string to a distance in meters.
        /// </summary>
        /// <param name="text">The distance string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <param name="cultureToUse">The language.</param>
        /// <returns>The distance value in meters.</returns>
        // Note: The text may not contain units.
        public static double Parse(string text, DistanceUnits defaultUnits, CultureInfo cultureToUse)
        {
            double distanceValue = 0;            
            
            // Trimming before the match lets surrounding whitespace pass the anchored pattern. A
            // null text throws NullReferenceException here instead of returning NaN.
            Regex distanceRegex = GetDistanceValueAndUnitsRegex(cultureToUse);
            Match distanceMatch = distanceRegex.Match(text.Trim());

            // Any failure to parse is reported as NaN rather than an exception, so callers must
            // check with double.IsNaN; an == comparison with NaN is always false.
            if (!distanceMatch.Success)
                return Double.NaN;

            string resultValue;
            try
            {
                resultValue = distanceMatch.Groups["value"].Value;
                // The value group requires at least one digit, so it is always non-empty on a
                // successful match. Double.Parse uses the same culture that built the pattern.
                if (!string.IsNullOrEmpty(resultValue))
                    distanceValue = Double.Parse(resultValue, cultureToUse);
            }
            catch (FormatException)
            {
                return Double.NaN;
            }

            string resultUnits = distanceMatch.Groups["units"].Value;
            if (!string.IsNullOrEmpty(resultUnits))
            {
                // Unit text is compared to each symbol without regard to case, and the first match
                // in key enumeration order wins. Unrecognized unit text gives NaN; it does not
                // fall back to the default unit.
                foreach (DistanceUnits units in DistanceUnitsFormatMap.Keys)
                {
                    if (string.Compare(resultUnits, DistanceUnitsFormatMap[units], true) == 0)
                    {
                        return ToMeters(distanceValue, units);
                    }
                }
                return Double.NaN;
            }
            // Otherwise, assume default unit
            else
            {
                return ToMeters(distanceValue, defaultUnits);
            }
        }

        #endregion Statics Methods

        #region Regular Expressions

        static private Regex GetDistanceValueAndUnitsRegex(CultureInfo culture)
        {
            // Rebuild when the culture changes. _regexCulture is non-null whenever _distanceRegex
            // is, so the Equals call is reached only after the first build.
            if (_distanceRegex == null || !_regexCulture.Equals(culture))
            {
                _regexCulture = culture;

                NumberFormatInfo numberFormat = culture.NumberFormat;
                // The number decimal separator, as Double.Parse later uses for the value.
                string decimalSeparatorString = numberFormat.NumberDecimalSeparator;

                // 12345              or      123.45
                string valuePattern = @"(?<value>[\+\-]?\d+(" + Regex.Escape(decimalSeparatorString) + @"\d*)?)";

                // The units group takes any run of non-whitespace characters and may be empty.
                // Validation is left to the symbol lookup in Parse.
                string unitsPattern = @"(?<units>\S*)"; // Allow any characters for the units - the conversion will either succeed or not succeed
                string format = @"^" + valuePattern + @"\s*" + unitsPattern + @"$";

                _distanceRegex = new Regex(format);
            }
            return _distanceRegex;
        }

        #endregion Regular Expressions

        #endregion Parsing
    }
}
