namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Identifies which field application the running binary serves.
    /// </summary>
    public enum ApplicationType
    {
        RangefinderUtility,		/**< The binary is running Rangefinder Utility. */
        TerraFlex				/**< The binary is running TerraFlex. */
    }
}
