using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts longitudes to/from a string representation.
    /// </summary>
    /// <remarks>
    /// Parsing uses the current culture unless an explicit CultureInfo is provided.
    /// </remarks>
    public class LongitudeConverter : AngleConverter
    {
        public LongitudeConverter() : base() { }
        public LongitudeConverter(AngleUnits units): base(units) {}
        public LongitudeConverter(AngleFormatOption formatOption): base(formatOption) { }

        #region Formatting

        #region Format angle to the instance's configuted display units

        /// <summary>
        /// Formats the supplied longitude in radians to an display string of the instance's configured units.
        /// </summary>
        /// <param name="angle">The longitude in radians.</param>
        /// <returns>The formatted angle string.</returns>
        public override string Format(double angle)
        {
            return Format(angle, FormatOption, DigitsOfPrecision, ShowUnits, InsertSpaces);
        }

        #endregion Format angle to the instance's configuted display units

        #region Format angle to a selected unit system

        /// <summary>
        /// Formats the supplied longitude in radians to a angle string of the specified format option.
        /// </summary>
        /// <remarks>
        /// The primary use of this type of formatting is to format a coordinate for display in a non-designated area such as a status bar.
        /// The entire range of the available domain of the value (this method will adjust for values in excess of the domain range
        /// and recognize NaN as an unknown angle). This method makes some decisions about defaulting precision and showing units
        /// and to simplify usage. Depending on your specific requirements, consider using the alternative 'Format' methods offered.
        /// Incorrect usage of this method may result in unexpected output.
        /// </remarks>
        /// <param name="angle">The longitude in radians.</param>
        /// <param name="formatOption">The longitude format option.</param>
        /// <returns>The formatted angle string.</returns>
        public static new string Format(double angle, AngleFormatOption formatOption)
        {
            return Format(angle, formatOption, -1,
                AngleConverter.DefaultShowUnitsForFormatOption(formatOption), AngleConverter.DefaultInsertSpacesForFormatOption(formatOption));
        }

        /// <summary>
        /// Formats the supplied longitude in radians to a angle string of the specified format option.
        /// </summary>
        /// <remarks>
        /// The primary use of this type of formatting is to format a coordinate for display in a non-designated area such as a status bar.
        /// The entire range of the available domain of the value (this method will adjust for values in excess of the domain range
        /// and recognize NaN as an unknown angle). This method makes some decisions about defaulting precision and showing units
        /// and to simplify usage. Depending on your specific requirements, consider using the alternative 'Format' methods offered.
        /// Incorrect usage of this method may result in unexpected output.
        /// </remarks>
        /// <param name="angle">The longitude in radians.</param>
        /// <param name="formatOption">The longitude format option.</param>
        /// <param name="digitsOfPrecision">The maximum number of digits after the decimal point.</param>
        /// <param name="showUnits">Whether to show the units in the string.</param>
        /// <param name="insertSpaces">Whether to include a space between the distance value and the units label.</param>
        /// <returns>The formatted angle string.</returns>
        public static new string Format(double angle, AngleFormatOption formatOption, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            // Use NaN to display an unknown position.
            if (double.IsNaN(angle))
                return Punctuation.UnknownSymbol;

            // The longitude is normalized first so values outside the longitude range are wrapped
            // before the sign picks East or West.
            double displayAngle = AngleUtilities.NormalizeLongitude(angle);
            if (formatOption == AngleFormatOption.DecimalRadians)
            {
                // Radians don't need a hemisphere indicator - they're negative as needed.
                return AngleConverter.Format(displayAngle, formatOption, digitsOfPrecision, showUnits, insertSpaces);
            }
            else
            {
                // The magnitude is printed and a hemisphere letter added: negative values are
                // West, and zero is East.
                string longitudeString = AngleConverter.Format(Math.Abs(displayAngle), formatOption, digitsOfPrecision, showUnits, insertSpaces);
                // The letter is taken from the invariant Punctuation symbols. Parsing compares
                // against the culture-specific West symbol.
                longitudeString += displayAngle >= 0 ? Punctuation.EastSymbol : Punctuation.WestSymbol;
                return longitudeString;
            }
        }

        #endregion Format angle to a selected unit system

        #endregion Formatting

        #region Parsing

        #region Instance Methods

        /// <summary>
        /// Parses the specified string to an longitude in radians.
        /// </summary>
        /// <param name="text">The longitude string to parse.</param>
        /// <returns>The longitude value in radians.</returns>
        public override double Parse(string text)
        {
            return Parse(text, Units);
        }

        #endregion Instance Methods

        #region Static Methods

        /// <summary>
        /// Parses the specified string to a longitude in radians.
        /// </summary>
        /// <param name="text">The longitude string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <returns>The longitude value in radians.</returns>
        // Note: The text may not have a hemisphere indicator.
        public new static double Parse(string text, AngleUnits defaultUnits)
        {
            return Parse(text, defaultUnits, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses the specified string to a longitude in radians.
        /// </summary>
        /// <param name="text">The longitude string to parse.</param>
        /// <param name="defaultUnits">The unit to use if none is supplied in the string.</param>
        /// <param name="cultureToUse">The language.</param>
        /// <returns>The longitude value in radians.</returns>
        // Note: The text may not have a hemisphere indicator.
        public new static double Parse(string text, AngleUnits defaultUnits, CultureInfo cultureToUse)
        {
            double angle = 0;

            Regex longitudeRegex = GetLongitudeRegex(cultureToUse);
            // Matching runs on trimmed, upper-cased text, so a null text throws here rather than
            // returning NaN.
            Match longitudeMatch = longitudeRegex.Match(text.Trim().ToUpper());
            if (!longitudeMatch.Success)
                return Double.NaN;

            string resultAngle = longitudeMatch.Groups["angle"].Value;
            if (string.IsNullOrEmpty(resultAngle))
                return Double.NaN;

            angle = AngleConverter.Parse(resultAngle, defaultUnits, cultureToUse);
            // A comparison with NaN is always false, so this line never returns. A NaN angle is
            // passed on, and negation keeps it NaN.
            if (angle == Double.NaN)
                return Double.NaN;

            string resultCardinalPoint = longitudeMatch.Groups["hemisphere"].Value;
            // Only the West symbol negates the angle. An East letter or no letter leaves the
            // parsed sign unchanged, so "-10W" parses as +10.
            if (resultCardinalPoint == Punctuation.GetWestSymbol(cultureToUse))
                angle = -angle;

            return angle;
        }
        #endregion Static Methods

        #endregion Parsing

        #region Regular Expressions

        private static Regex _longitudeRegex = null;
        /// <summary>
        /// This cache is separate from the latitude cache. It is rebuilt whenever the culture
        /// passed in differs from the last one.
        /// </summary>
        static CultureInfo _regexCulture = null;

        private static Regex GetLongitudeRegex(CultureInfo culture)
        {
            if (_longitudeRegex == null || !_regexCulture.Equals(culture))
            {
                _regexCulture = culture;

                string hemisphereSymbols = Regex.Escape(Punctuation.GetEastSymbol(culture)) + Regex.Escape(Punctuation.GetWestSymbol(culture));

                // Same shape as the latitude pattern: the angle text cannot contain either
                // hemisphere letter, and at most one letter may follow it at the end.
                string format = @"^(?<angle>[^" + hemisphereSymbols + @"]*)\s*(?<hemisphere>[" + hemisphereSymbols + @"]?)$";

                _longitudeRegex = new Regex(format);
            }
            return _longitudeRegex;
        }

        #endregion Regular Expressions
    }
}
