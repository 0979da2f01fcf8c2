namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The supported area units.
    /// </summary>
    public enum AreaUnits
    {
        SquareMeters = 0,
        SquareKilometers = 1,
        SquareMiles = 2,
        /// <summary>
        /// The metric default, square meters.
        /// </summary>
        Default = SquareMeters,
    }
}
