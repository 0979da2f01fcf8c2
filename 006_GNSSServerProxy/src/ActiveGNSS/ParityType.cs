namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing parity type enum
    /// </summary>
    public enum ParityType
    {
        /// <summary>
        /// Implicit values 0 to 2; None is the default.
        /// </summary>
        ParityType_None,
        ParityType_Even,
        ParityType_Odd
    }
}
