using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts angles in radians to/from a string representation. Base of the latitude and
    /// longitude converters.
    /// </summary>
    /// <remarks>
    /// Parsing uses the current culture unless an explicit CultureInfo is provided.
    /// </remarks>
    public abstract class AngleConverter
    {
        /// <summary>
        /// How an angle is written.
        /// </summary>
        public enum AngleFormatOption
        {
            /// <summary>Decimal degrees: 12.5°</summary>
            DecimalDegrees = 0,
            /// <summary>Degrees and decimal minutes: 12°30.5'</summary>
            Minutes = 1,
            /// <summary>Degrees, minutes and decimal seconds: 12°30'15.5"</summary>
            Seconds = 2,
            /// <summary>Decimal radians, without units.</summary>
            DecimalRadians = 3,
            /// <summary>Decimal degrees.</summary>
            Decimal = DecimalDegrees,
        }

        #region Constructors

        protected AngleConverter() : this(AngleFormatOption.DecimalDegrees) { }

        protected AngleConverter(AngleUnits units)
            : this(units == AngleUnits.Radians ? AngleFormatOption.DecimalRadians : AngleFormatOption.DecimalDegrees)
        {
            Units = units;
        }

        protected AngleConverter(AngleFormatOption formatOption)
        {
            FormatOption = formatOption;
            Units = formatOption == AngleFormatOption.DecimalRadians ? AngleUnits.Radians : AngleUnits.Degrees;
            DigitsOfPrecision = -1;
            ShowUnits = DefaultShowUnitsForFormatOption(formatOption);
            InsertSpaces = DefaultInsertSpacesForFormatOption(formatOption);
        }

        #endregion Constructors

        #region Configuration

        /// <summary>
        /// Gets or sets the units that text without symbols is read in.
        /// </summary>
        public AngleUnits Units { get; set; }

        /// <summary>
        /// Gets or sets how Format writes an angle.
        /// </summary>
        public AngleFormatOption FormatOption { get; set; }

        /// <summary>
        /// Gets or sets the number of digits after the decimal point; -1 picks it from the format option.
        /// </summary>
        public int DigitsOfPrecision { get; set; }

        /// <summary>
        /// Gets or sets whether the degree, minute and second symbols are written.
        /// </summary>
        public bool ShowUnits { get; set; }

        /// <summary>
        /// Gets or sets whether the parts of the angle are separated by a space.
        /// </summary>
        public bool InsertSpaces { get; set; }

        /// <summary>
        /// Radians are written as a plain number; every other option shows its symbols.
        /// </summary>
        public static bool DefaultShowUnitsForFormatOption(AngleFormatOption formatOption)
        {
            return formatOption != AngleFormatOption.DecimalRadians;
        }

        /// <summary>
        /// Only degrees with minutes (and seconds) are spaced out by default.
        /// </summary>
        public static bool DefaultInsertSpacesForFormatOption(AngleFormatOption formatOption)
        {
            return formatOption == AngleFormatOption.Minutes || formatOption == AngleFormatOption.Seconds;
        }

        #endregion Configuration

        #region Conversions

        /// <summary>
        /// Converts an angle in radians to the given units.
        /// </summary>
        public static double FromRadians(double angle, AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Degrees: return angle * 180.0 / Math.PI;
                case AngleUnits.Gons: return angle * 200.0 / Math.PI;
                default: return angle;
            }
        }

        /// <summary>
        /// Converts an angle in the given units to radians.
        /// </summary>
        public static double ToRadians(double angle, AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Degrees: return angle * Math.PI / 180.0;
                case AngleUnits.Gons: return angle * Math.PI / 200.0;
                default: return angle;
            }
        }

        #endregion Conversions

        #region Formatting

        /// <summary>
        /// Formats the supplied angle in radians with the instance's settings.
        /// </summary>
        public virtual string Format(double angle)
        {
            return Format(angle, FormatOption, DigitsOfPrecision, ShowUnits, InsertSpaces);
        }

        /// <summary>
        /// Formats the supplied angle in radians with the default units and spacing of the option.
        /// </summary>
        public static string Format(double angle, AngleFormatOption formatOption)
        {
            return Format(angle, formatOption, -1);
        }

        /// <summary>
        /// Formats the supplied angle in radians with the default units and spacing of the option.
        /// </summary>
        public static string Format(double angle, AngleFormatOption formatOption, int digitsOfPrecision)
        {
            return Format(angle, formatOption, digitsOfPrecision,
                DefaultShowUnitsForFormatOption(formatOption), DefaultInsertSpacesForFormatOption(formatOption));
        }

        /// <summary>
        /// Formats the supplied angle in radians.
        /// </summary>
        /// <param name="angle">The angle in radians; NaN gives the unknown symbol.</param>
        /// <param name="formatOption">The angle format option.</param>
        /// <param name="digitsOfPrecision">Digits after the decimal point of the last part; -1 picks a default.</param>
        /// <param name="showUnits">Whether to write the degree, minute and second symbols.</param>
        /// <param name="insertSpaces">Whether to put a space between the parts.</param>
        public static string Format(double angle, AngleFormatOption formatOption, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            if (double.IsNaN(angle))
                return Punctuation.UnknownSymbol;

            if (formatOption == AngleFormatOption.DecimalRadians)
                return angle.ToString("F" + (digitsOfPrecision < 0 ? 9 : digitsOfPrecision));

            bool negate = angle < 0;
            double degrees = FromRadians(Math.Abs(angle), AngleUnits.Degrees);
            string space = insertSpaces ? " " : "";
            StringBuilder text = new StringBuilder();

            if (formatOption == AngleFormatOption.DecimalDegrees)
            {
                int decimals = digitsOfPrecision < 0 ? 8 : digitsOfPrecision;
                text.Append(degrees.ToString("F" + decimals));
                if (showUnits) text.Append(Punctuation.DegreesSymbol);
            }
            else
            {
                // The last part is rounded first and carried upwards, so 59.9999' never shows as 60'.
                int decimals = digitsOfPrecision < 0 ? (formatOption == AngleFormatOption.Minutes ? 6 : 4) : digitsOfPrecision;
                double scale = formatOption == AngleFormatOption.Minutes ? Constants.MinutesPerDegree : Constants.SecondsPerDegree;
                double last = Math.Round(degrees * scale, decimals, MidpointRounding.AwayFromZero);
                double wholeDegrees = Math.Floor(last / scale);
                last -= wholeDegrees * scale;

                text.Append(wholeDegrees.ToString("F0"));
                if (showUnits) text.Append(Punctuation.DegreesSymbol);
                text.Append(space);
                if (formatOption == AngleFormatOption.Seconds)
                {
                    double minutes = Math.Floor(last / 60);
                    last -= minutes * 60;
                    text.Append(minutes.ToString("F0"));
                    if (showUnits) text.Append(Punctuation.MinutesSymbol);
                    text.Append(space);
                    text.Append(last.ToString("F" + decimals));
                    if (showUnits) text.Append(Punctuation.SecondsSymbol);
                }
                else
                {
                    text.Append(last.ToString("F" + decimals));
                    if (showUnits) text.Append(Punctuation.MinutesSymbol);
                }
            }

            if (negate)
                text.Insert(0, "-");
            return text.ToString();
        }

        #endregion Formatting

        #region Parsing

        /// <summary>
        /// Parses the specified string to an angle in radians, reading plain numbers in the instance's units.
        /// </summary>
        public virtual double Parse(string text)
        {
            return Parse(text, Units);
        }

        /// <summary>
        /// Parses the specified string to an angle in radians.
        /// </summary>
        public static double Parse(string text, AngleUnits defaultUnits)
        {
            return Parse(text, defaultUnits, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Parses the specified string to an angle in radians. The text is a signed number, or
        /// degrees with the degree symbol followed by optional minutes and seconds with their
        /// symbols. A plain number is read in defaultUnits. Text that does not match gives NaN.
        /// </summary>
        public static double Parse(string text, AngleUnits defaultUnits, CultureInfo cultureToUse)
        {
            Match match = GetAngleRegex(cultureToUse).Match(text.Trim());
            if (!match.Success)
                return double.NaN;

            double value;
            try
            {
                value = double.Parse(match.Groups["value"].Value, cultureToUse);
                bool sexagesimal = match.Groups["degrees"].Success || match.Groups["minutes"].Success || match.Groups["seconds"].Success;
                if (sexagesimal)
                {
                    if (match.Groups["minutes"].Success)
                        value += double.Parse(match.Groups["minutes"].Value, cultureToUse) / Constants.MinutesPerDegree;
                    if (match.Groups["seconds"].Success)
                        value += double.Parse(match.Groups["seconds"].Value, cultureToUse) / Constants.SecondsPerDegree;
                    defaultUnits = AngleUnits.Degrees;
                }
            }
            catch (FormatException)
            {
                return double.NaN;
            }

            if (match.Groups["sign"].Value == "-")
                value = -value;
            return ToRadians(value, defaultUnits);
        }

        private static Regex _angleRegex = null;
        private static CultureInfo _regexCulture = null;

        private static Regex GetAngleRegex(CultureInfo culture)
        {
            if (_angleRegex == null || !_regexCulture.Equals(culture))
            {
                string number = @"\d+(" + Regex.Escape(culture.NumberFormat.NumberDecimalSeparator) + @"\d*)?";
                string format = @"^(?<sign>[\+\-]?)\s*(?<value>" + number + @")\s*" +
                    @"(?<degrees>" + Regex.Escape(Punctuation.DegreesSymbol) + @")?\s*" +
                    @"((?<minutes>" + number + @")\s*" + Regex.Escape(Punctuation.MinutesSymbol) + @")?\s*" +
                    @"((?<seconds>" + number + @")\s*" + Regex.Escape(Punctuation.SecondsSymbol) + @")?$";
                _angleRegex = new Regex(format);
                _regexCulture = culture;
            }
            return _angleRegex;
        }

        #endregion Parsing
    }
}
