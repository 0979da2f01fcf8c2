namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Provides access to the Microsoft and Brimeto guidelines for punctuation or symbols that are used after items such as currency, angles.
    /// </summary>
    public class Punctuation
    {
        /// <summary>
        /// Every getter reads its resource on each call and caches nothing, so the text follows
        /// whatever culture the resource lookup is using at that moment.
        /// </summary>
        public static string UnknownSymbol
        { get { return Properties.Resources.UnknownSymbol; } }
        public static string DegreesSymbol
        { get { return Properties.Resources.DegreesSymbol; } }
        public static string MinutesSymbol
        { get { return Properties.Resources.MinutesSymbol; } }
        public static string SecondsSymbol
        { get { return Properties.Resources.SecondsSymbol; } }
        public static string NorthSymbol
        { get { return Properties.Resources.NorthSymbol; } }
        public static string SouthSymbol
        { get { return Properties.Resources.SouthSymbol; } }
        public static string EastSymbol
        { get { return Properties.Resources.EastSymbol; } }
        public static string WestSymbol
        { get { return Properties.Resources.WestSymbol; } }
        public static string CentimetersSymbol
        { get { return Properties.Resources.CentimetersSymbol; } }
        public static string ChainsSymbol
        { get { return Properties.Resources.ChainsSymbol; } }
        public static string FeetSymbol
        { get { return Properties.Resources.FeetSymbol; } }
        public static string InchesSymbol
        { get { return Properties.Resources.InchesSymbol; } }
        public static string KilometersSymbol
        { get { return Properties.Resources.KilometersSymbol; } }
        public static string LinksSymbol
        { get { return Properties.Resources.LinksSymbol; } }
        public static string MetersSymbol
        { get { return Properties.Resources.MetersSymbol; } }
        public static string MilesSymbol
        { get { return Properties.Resources.MilesSymbol; } }
        public static string MillimetersSymbol
        { get { return Properties.Resources.MillimetersSymbol; } }
        public static string NamibianMetersSymbol
        { get { return Properties.Resources.NamibianMetersSymbol; } }
        public static string NauticalMilesSymbol
        { get { return Properties.Resources.NauticalMilesSymbol; } }
        public static string USSurveyFeetSymbol
        { get { return Properties.Resources.USSurveyFeetSymbol; } }
        public static string YardsSymbol
        { get { return Properties.Resources.YardsSymbol; } }

        /// <summary>
        /// Gets the West symbol, except for when the cultureToUse is invariant in which case it returns a "W" no matter which culture is used.
        /// </summary>
        /// <param name="cultureToUse">Culture that could altar the symbol being used.</param>
        /// <returns></returns>
        public static string GetWestSymbol(System.Globalization.CultureInfo cultureToUse)
        {
            // A culture with an empty name, such as the invariant culture, always gets the fixed
            // letter, so output stays the same on every device. Any other culture gets the
            // localized resource, which is not looked up in cultureToUse itself. A null
            // cultureToUse throws.
            if (cultureToUse.Name == "") return "W"; else return WestSymbol;
        }
        /// <summary>
        /// Gets the East symbol, except for when the cultureToUse is invariant in which case it returns a "E" no matter which culture is used.
        /// </summary>
        /// <param name="cultureToUse">Culture that could altar the symbol being used.</param>
        /// <returns></returns>
        public static string GetEastSymbol(System.Globalization.CultureInfo cultureToUse)
        {
            // Same rule as GetWestSymbol: an empty culture name gives the fixed letter, and
            // anything else gives the localized resource.
            if (cultureToUse.Name == "") return "E"; else return EastSymbol;
        }
        /// <summary>
        /// Gets the North symbol, except for when the cultureToUse is invariant in which case it returns a "N" no matter which culture is used.
        /// </summary>
        /// <param name="cultureToUse">Culture that could altar the symbol being used.</param>
        /// <returns></returns>
        public static string GetNorthSymbol(System.Globalization.CultureInfo cultureToUse)
        {
            // Same rule as GetWestSymbol: an empty culture name gives the fixed letter, and
            // anything else gives the localized resource.
            if (cultureToUse.Name == "") return "N"; else return NorthSymbol;
        }
        /// <summary>
        /// Gets the South symbol, except for when the cultureToUse is invariant in which case it returns a "S" no matter which culture is used.
        /// </summary>
        /// <param name="cultureToUse">Culture that could altar the symbol being used.</param>
        /// <returns></returns>
        public static string GetSouthSymbol(System.Globalization.CultureInfo cultureToUse)
        {
            // Same rule as GetWestSymbol: an empty culture name gives the fixed letter, and
            // anything else gives the localized resource.
            if (cultureToUse.Name == "") return "S"; else return SouthSymbol;
        }
    }
}
