using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing correction type enum.
    /// </summary>
    public enum CorrectionType
    {
        /// <summary>
        /// Implicit values from 0; Uncorrected is the default, and reordering changes the meaning
        /// of stored values.
        /// </summary>
        CorrectionType_Uncorrected,
        CorrectionType_PYCode,
        CorrectionType_Code,
        CorrectionType_SingleFreqCarrier,
        CorrectionType_DualFreqCarrier
    }
}
