namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The supported angle units.
    /// </summary>
    public enum AngleUnits
    {
        /// <summary>
        /// Radians.
        /// </summary>
        Radians = 0,
        /// <summary>
        /// Degrees.
        /// </summary>
        Degrees = 1,
        /// <summary>
        /// Grads.
        /// </summary>
        Gons = 2
    }
}
