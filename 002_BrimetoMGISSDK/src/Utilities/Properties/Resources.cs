/*
 * Holds the SDK's display text as compile-time string constants rather than lookups in a resource
 * table, so every value is fixed at build time and is the same under every culture. Groups cover
 * angle and compass symbols, distance unit symbols and names, area unit symbols, geometry names
 * and coordinate system names.
 */
namespace Brimeto.MGISSDK.Utilities.Properties
{
    /// <summary>
    /// The SDK's display strings: unit, angle and compass symbols, unit names and geometry names.
    /// </summary>
    internal static class Resources
    {
        // Angle and compass symbols
        internal const string UnknownSymbol = "?";
        /// <summary>
        /// The degree sign, written as the Unicode escape U+00B0 so the source file stays plain
        /// ASCII.
        /// </summary>
        internal const string DegreesSymbol = "\u00B0";
        /// <summary>
        /// Minutes and seconds of arc use the ASCII apostrophe and double quote, not the prime and
        /// double prime characters.
        /// </summary>
        internal const string MinutesSymbol = "'";
        internal const string SecondsSymbol = "\"";
        internal const string NorthSymbol = "N";
        internal const string SouthSymbol = "S";
        internal const string EastSymbol = "E";
        internal const string WestSymbol = "W";

        // Distance unit symbols: Format writes them and Parse reads them back, so each is unique.
        internal const string CentimetersSymbol = "cm";
        /// <summary>
        /// Several symbols share leading letters, for example "m", "mm" and "mi", or "Nm" and
        /// "nmi", so text can only be told apart by matching a whole symbol, not a prefix.
        /// </summary>
        internal const string ChainsSymbol = "ch";
        internal const string FeetSymbol = "ft";
        internal const string InchesSymbol = "in";
        internal const string KilometersSymbol = "km";
        internal const string LinksSymbol = "lk";
        internal const string MetersSymbol = "m";
        internal const string MilesSymbol = "mi";
        internal const string MillimetersSymbol = "mm";
        /// <summary>
        /// "Nm" differs from "nmi" and "m" in both case and letters, so a comparison that ignores
        /// case still separates it from them.
        /// </summary>
        internal const string NamibianMetersSymbol = "Nm";
        internal const string NauticalMilesSymbol = "nmi";
        internal const string USSurveyFeetSymbol = "sft";
        internal const string YardsSymbol = "yd";

        // Distance unit names
        internal const string Centimeters = "Centimeters";
        internal const string Chains = "Chains";
        internal const string Feet = "Feet";
        internal const string Inches = "Inches";
        internal const string Kilometers = "Kilometers";
        internal const string Links = "Links";
        internal const string Meters = "Meters";
        internal const string Miles = "Miles";
        internal const string Millimeters = "Millimeters";
        /// <summary>
        /// Names of more than one word capitalize only their first word, except for the "US"
        /// abbreviation.
        /// </summary>
        internal const string NamibianMeters = "Namibian meters";
        internal const string NauticalMiles = "Nautical miles";
        internal const string USSurveyFeet = "US survey feet";
        internal const string Yards = "Yards";

        // Area unit symbols
        internal const string SquareMetersSymbol = "m\u00B2";
        /// <summary>
        /// Area symbols append the superscript two, U+00B2, to the matching distance symbol.
        /// </summary>
        internal const string SquareKilometersSymbol = "km\u00B2";
        internal const string SquareMilesSymbol = "mi\u00B2";

        // Geometry names
        internal const string Unknown = "Unknown";
        /// <summary>
        /// Display names of geometry kinds. The spelling can differ from the constant name, as
        /// "Multipoint" does from MultiPoint.
        /// </summary>
        internal const string Point = "Point";
        internal const string Line = "Line";
        internal const string Polygon = "Polygon";
        internal const string MultiPoint = "Multipoint";
        /// <summary>
        /// This is the four-letter text "Null" shown to the user, not a null reference.
        /// </summary>
        internal const string Null = "Null";

        // Coordinate system names
        internal const string LatitudeLongitude = "Latitude/Longitude";
        /// <summary>
        /// Names of the geographic coordinate system, its datum and a global geoid model, shown as
        /// written.
        /// </summary>
        internal const string WGS1984 = "WGS 1984";
        internal const string EGM96Global = "EGM96 (Global)";
    }
}
