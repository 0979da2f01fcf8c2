using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTK Radio application type enum
    /// </summary>
    public enum RTKRadioApplicationType
    {
        /// <summary>
        /// Implicit values 0 to 2; RTK1 is the default.
        /// </summary>
        RTKRadioApplicationType_RTK1,
        RTKRadioApplicationType_RTK15_175_L1,
        RTKRadioApplicationType_RTK15_175_Wide
    }
}
