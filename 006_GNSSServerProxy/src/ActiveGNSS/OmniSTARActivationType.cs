using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing OmniSTAR Activation Type
    /// </summary>
    public enum OmniSTARActivationType
    {
        /// <summary>
        /// Deactivated is 0, so an unset value reads as deactivated.
        /// </summary>
        OmniSTARActivationType_Deactivated,
        OmniSTARActivationType_Date,
        OmniSTARActivationType_ElapsedTime
    }
}
