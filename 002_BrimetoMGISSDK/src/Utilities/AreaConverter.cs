using System.Collections.Generic;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Converts areas in square meters to a string representation.
    /// </summary>
    public static class AreaConverter
    {
        /// <summary>
        /// Units per square meter.
        /// </summary>
        private static readonly Dictionary<AreaUnits, double> _areaUnitsPerSquareMeterMap = new Dictionary<AreaUnits, double>()
        {
            {AreaUnits.SquareMeters, 1},
            {AreaUnits.SquareKilometers, Constants.SquareKilometersPerSquareMeter},
            {AreaUnits.SquareMiles, Constants.MilesPerMeter * Constants.MilesPerMeter},
        };

        /// <summary>
        /// Converts an area in square meters to the given units.
        /// </summary>
        public static double FromSquareMeters(double area, AreaUnits units)
        {
            return area * _areaUnitsPerSquareMeterMap[units];
        }

        /// <summary>
        /// Formats an area in square meters in the given units with a fixed number of decimals
        /// (3 when digitsOfPrecision is negative).
        /// </summary>
        public static string Format(double area, AreaUnits units, int digitsOfPrecision, bool showUnits, bool insertSpaces)
        {
            string text = FromSquareMeters(area, units).ToString("F" + (digitsOfPrecision < 0 ? 3 : digitsOfPrecision));
            if (showUnits)
                text += (insertSpaces ? " " : "") + FormatUnits(units);
            return text;
        }

        /// <summary>
        /// Gets the symbol of the given area units.
        /// </summary>
        public static string FormatUnits(AreaUnits units)
        {
            switch (units)
            {
                case AreaUnits.SquareKilometers: return Properties.Resources.SquareKilometersSymbol;
                case AreaUnits.SquareMiles: return Properties.Resources.SquareMilesSymbol;
                default: return Properties.Resources.SquareMetersSymbol;
            }
        }
    }
}
