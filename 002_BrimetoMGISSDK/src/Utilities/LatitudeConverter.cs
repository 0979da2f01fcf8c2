using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts latitudes to/from a string representation.
    /// </summary>
    /// <remarks>
    /// Parsing uses the current culture unless an explicit CultureInfo is provided.
    /// </remarks>
    public class LatitudeConverter : AngleConverter
    {
        public LatitudeConverter() : base() { }
        public LatitudeConverter(AngleUnits units): base(units) {}
        public LatitudeConverter(AngleFormatOption formatOption): base(formatOption) { }

        #region Formatting

        #region Format angle to the instance's configuted display units

        /// <summary>
        /// Formats the supplied angle in radians to a display string of the instance's configured units.
        /// </summary>
        /// <remarks>
        /// Uses the instance's configured format option. See AngleConverter.FormatOption.
        /// </remarks>
        /// <param name="angle">The instance's canonical angle.</param>
        /// <returns>The formatted angle string.</returns>
        public override string Format(double angle)
        {
            return Format(angle, FormatOption, DigitsOfPrecision, ShowUnits, InsertSpaces);
        }

        #endregion Format angle to the instance's configuted display units

        #region Format angle to a selected unit system

        /// <summary>
        /// Formats the supplied latitude in radians to a angle string of the specified format option.
        /// </summary>
        /// <remarks>
        /// The primary use of this type of formatting is to format a coordinate for display in a non-designated area such as a status bar.
        /// The entire range of the available domain of the value (this method will adjust for values in excess of the domain range
        /// and recognize NaN as an unknown angle). This method makes some decisions about defaulting precision and showing units
        /// and to simplify usage. Depending on your specific requirements, consider using the alternative 'Format' methods offered.
        /// Incorrect usage of this method may result in unexpected output.
        /// </remarks>
        /// <param name="angle">The a angle in radians.</param>
        /// <param name="formatOption">The angle format option.</param>
        /// <returns>The formatted angle string.</returns>
        public static new string Format(double angle, AngleFormatOption formatOption)
        {
            return Format(angle, formatOption, -1, 
                AngleConverter.DefaultShowUnitsForFormatOption(formatOption), AngleConverter.DefaultInsertSpacesForFormatOption(formatOption));
        }

        /// <summary>
        /// Formats the supplied latitude in radians to a angle string of the specified format option.
        /// </summary>
        /// <remarks>
        /// The primary use of this type of formatting is to format a coordinate for display in a non-designated area such as a status bar.
        /// The entire range of the available domain of the value (this method will adjust for values in excess of the domain range
        /// and recognize NaN as an unknown angle). This method makes some decisions about defaulting precision and showing units
        /// and to simplify usage. Depending on your specific requirements, consider using the alternative 'Format' methods offered.
        /// Incorrect usage of this method may result in unexpected output.
        /// </remarks>
        /// <param name="angle">The angle in radians.</param>
        /// <param name="formatOption">The angle format option.</param>
        /// <param name="digitsOfPrecision">The maximum number of digits after the decimal point.</param>
        /// <param name="showUnits">Whether to show the units in the string.</param>
        /// <param name="insertSpaces">Whether to include a space between the distance value and the units label.</param>
        /// <returns>The formatted angle string.</returns>
        public static new string Format(double angle, AngleFormatOption formatOption, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            // Use NaN to display an unknown position.
            if (double.IsNaN(angle))
                return Punctuation.UnknownSymbol;

            // The latitude is normalized before formatting so that out-of-range input is mapped
            // into the latitude domain. The sign is taken from the normalized value.
            double displayAngle = AngleUtilities.NormalizeLatitude(angle);
            if (formatOption == AngleFormatOption.DecimalRadians)
            {
                // Radians don't need a hemisphere indicator - they're negative as needed.
                return AngleConverter.Format(displayAngle, formatOption, digitsOfPrecision, showUnits, insertSpaces);
            }
            else
            {
                // Non-radian formats print the magnitude and add a hemisphere letter, so -0.5
                // becomes the formatted 0.5 followed by the South symbol. Zero is shown as North.
                string latitudeString = AngleConverter.Format(Math.Abs(displayAngle), formatOption, digitsOfPrecision, showUnits, insertSpaces);
                // The letter is taken from the invariant Punctuation symbols. Parsing instead
                // compares against Punctuation.GetSouthSymbol(culture), so round-tripping depends
                // on the two agreeing.
                latitudeString += displayAngle >= 0 ? Punctuation.NorthSymbol : Punctuation.SouthSymbol;
                return latitudeString;
            }
        }

        #endregion Format angle to a selected unit system

        #endregion Formatting

        #region Parsing

        #region Instance Methods

        /// <summary>
        /// Parses the specified string to a latitude in radians.
        /// </summary>
        /// <param name="text">The latitude string to parse.</param>
        /// <returns>The latitude value in radians.</returns>
        public override double Parse(string text)
        {
            return Parse(text, Units);
        }

        #endregion Instance Methods

        #region Static Methods

        /// <summary>
        /// Parses the specified string to a latitude in radians.
        /// </summary>
        /// <param name="text">The latitude string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <returns>The latitude value in radians.</returns>
        // Note: The text may not have a hemisphere indicator.
        public new static double Parse(string text, AngleUnits defaultUnits)
        {
            return Parse(text, defaultUnits, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses the specified string to a latitude in radians.
        /// </summary>
        /// <param name="text">The latitude string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <param name="cultureToUse">The language.</param>
        /// <returns>The latitude value in radians.</returns>
        // Note: The text may not have a hemisphere indicator.
        public new static double Parse(string text, AngleUnits defaultUnits, CultureInfo cultureToUse)
        {
            double angle = 0;

            Regex latitudeRegex = GetLatitudeRegex(cultureToUse);
            // The input is upper-cased before matching, so a lower-case hemisphere letter is
            // accepted only if its culture symbol is upper case. The angle text is upper-cased too
            // before it reaches AngleConverter.Parse.
            Match latitudeMatch = latitudeRegex.Match(text.Trim().ToUpper());
            if (!latitudeMatch.Success)
                return Double.NaN;

            string resultAngle = latitudeMatch.Groups["angle"].Value;
            if (string.IsNullOrEmpty(resultAngle))
                return Double.NaN;

            angle = AngleConverter.Parse(resultAngle, defaultUnits, cultureToUse);
            // A comparison with NaN is always false, so this check never returns. A NaN from
            // AngleConverter.Parse passes through, and negating it still gives NaN.
            if (angle == Double.NaN)
                return Double.NaN;

            string resultCardinalPoint = latitudeMatch.Groups["hemisphere"].Value;
            // Any text other than the South symbol, including none at all, leaves the angle
            // positive. Input with no letter therefore keeps the sign written in its number.
            if (resultCardinalPoint == Punctuation.GetSouthSymbol(cultureToUse)) 
                angle = -angle;
            return angle;
        }
        #endregion Static Methods

        #endregion Parsing

        #region Regular Expressions

        private static Regex _latitudeRegex = null;
        /// <summary>
        /// This cache is separate from the longitude and distance caches, so switching culture in
        /// one converter does not force the others to rebuild.
        /// </summary>
        static CultureInfo _regexCulture = null;

        private static Regex GetLatitudeRegex(CultureInfo culture)
        {
            if (_latitudeRegex == null || !_regexCulture.Equals(culture))
            {
                _regexCulture = culture;

                // The symbols are escaped and placed inside a character class. This works for
                // one-character symbols; each character of a longer symbol would be matched on its
                // own.
                string hemisphereSymbols = Regex.Escape(Punctuation.GetNorthSymbol(culture)) + Regex.Escape(Punctuation.GetSouthSymbol(culture));

                // The angle is everything up to an optional trailing hemisphere letter, and the
                // letter can appear only at the end. Text with a letter in the middle does not
                // match and gives NaN.
                string format = @"^(?<angle>[^" + hemisphereSymbols + @"]*)\s*(?<hemisphere>[" + hemisphereSymbols + @"]?)$";

                _latitudeRegex = new Regex(format);
            }
            return _latitudeRegex;
        }
        #endregion Regular Expressions
    }
}
