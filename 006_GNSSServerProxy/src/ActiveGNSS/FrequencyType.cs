namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing frequency enum
    /// </summary>
    public enum FrequencyType
    {
        /// <summary>
        /// Bit values, so an int mask can hold several frequencies; for example L1 and L5 together
        /// give 5.
        /// </summary>
        FrequencyType_L1 = 1,
        FrequencyType_L2 = 2,
        FrequencyType_L5 = 4
    }
}
